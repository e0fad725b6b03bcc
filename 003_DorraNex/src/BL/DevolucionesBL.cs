using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorraNex.Database;
using DorraNex.Sof;
using DorraNex.Utils;
using DorraNex.ViewModel;
using MobileDataModel.CallContracts;
using MobileDataModel.DTO;
using Ninject;

namespace DorraNex.BL
{
    public class DevolucionesBL
    {
        /// <summary>
        /// Condition of a lot against the product's expiry policy (DiasAntesVen, DiasDespuesVen).
        /// </summary>
        public const int PROD_BUENO = 0;
        public const int PROD_PROXIMO_VENCERSE = 1;
        public const int PROD_VENCIDO_CUMPLE_POLITICA = 2;
        public const int PROD_VENCIDO_FUERA_POLITICA = 3;

        public static string GetNumeroDev(long numero)
        {
            return numero > 0 ? numero.ToString() : "";
        }

        /// <summary>
        /// A lot is good until DiasAntesVen days before it expires, then about to expire until its
        /// expiry, then expired within the policy for DiasDespuesVen days, and out of it after.
        /// </summary>
        public static int GetPoliticaVencido(ProductoDTO prod, SivDevolucionProductoLote lote)
        {
            var hoy = DateTime.Now.Date;
            var vence = DateHelper.ToDate(lote.FechaVencimiento);
            if (vence > hoy.AddDays(prod.DiasAntesVen))
                return PROD_BUENO;
            if (vence >= hoy)
                return PROD_PROXIMO_VENCERSE;
            if (vence >= hoy.AddDays(-prod.DiasDespuesVen))
                return PROD_VENCIDO_CUMPLE_POLITICA;
            return PROD_VENCIDO_FUERA_POLITICA;
        }

        /// <summary>
        /// The branch's invoices held on the device, newest first: Codigo is the order number and
        /// Descripcion the invoice number.
        /// </summary>
        public static List<ValorCatalogoVM> TraerPedidosRecientes(long idSucursal)
        {
            return App.Db.Table<FacturaDTO>().Where(x => x.SucursalId == idSucursal).ToList()
                .OrderByDescending(x => x.Fecha)
                .Select(x => new ValorCatalogoVM { Id = x.Id, Codigo = x.NoPedido, Descripcion = x.NoFactura }).ToList();
        }

        /// <summary>
        /// The server's remarks on the return, lines separated by ".LF."; a refusal is thrown as a
        /// BusinessException.
        /// </summary>
        public static async Task<string> GetObservacionesDevol(DevolucionVM dev)
        {
            var res = await App.Srv.GetObservacionesDevolucion(CrearRequest(dev));
            if (!res.Ok)
                throw new BusinessException(res.Message);
            return res.Data;
        }

        /// <summary>
        /// Annuls the return's pre-registration on the server; a refusal is thrown as a
        /// BusinessException, so the caller keeps its local copy.
        /// </summary>
        public static async Task<bool> AnularPrerregistro(DevolucionVM dev)
        {
            var res = await App.Srv.AnularPrerregistroDevolucion(CrearRequest(dev));
            if (!res.Ok)
                throw new BusinessException(res.Message);
            return res.Ok;
        }

        /// <summary>
        /// The header, lines and lots as uncompressed lists, with deleted lines and lots included
        /// and marked.
        /// </summary>
        internal static DevolucionRequestData CrearRequest(DevolucionVM dev)
        {
            var s = App.Container.Get<ISof>();
            return new DevolucionRequestData()
            {
                Credentials = AutenticacionBL.Credentials,
                Encabezado = s.Encode<DevolucionDTO>(new List<DevolucionDTO>() { dev.Devolucion }, false),
                DetalleProductos = s.Encode<DevolucionProductoDTO>(dev.Detalles.Select(x => x.Detalle).ToList(), false),
                DetalleProductoLotes = s.Encode<DevolucionProductoLoteDTO>(dev.Detalles.SelectMany(x => x.Lotes).Select(x => x.Lote).ToList(), false),
            };
        }
    }
}
