using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorraNex.Sof;
using DorraNex.ViewModel;
using MobileDataModel.CallContracts;
using MobileDataModel.DTO;
using Ninject;

namespace DorraNex.BL
{
    public class DevolucionesBL
    {
        /// <summary>
        /// Annuls the return's pre-registration on the server; a refusal is thrown as a
        /// BusinessException, so the caller keeps its local copy.
        /// </summary>
        public static async Task<bool> AnularPrerregistro(DevolucionVM dev)
        {
            var s = App.Container.Get<ISof>();
            var req = new DevolucionRequestData()
            {
                Credentials = AutenticacionBL.Credentials,
                Encabezado = s.Encode<DevolucionDTO>(new List<DevolucionDTO>() { dev.Devolucion }, false),
                DetalleProductos = s.Encode<DevolucionProductoDTO>(dev.Detalles.Select(x => x.Detalle).ToList(), false),
                DetalleProductoLotes = s.Encode<DevolucionProductoLoteDTO>(dev.Detalles.SelectMany(x => x.Lotes).Select(x => x.Lote).ToList(), false),
            };
            var res = await App.Srv.AnularPrerregistroDevolucion(req);
            if (!res.Ok)
                throw new BusinessException(res.Message);
            return res.Ok;
        }
    }
}
