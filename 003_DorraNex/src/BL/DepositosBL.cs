using System.Collections.Generic;
using System.Threading.Tasks;
using DorraNex.Database;
using DorraNex.Sof;
using DorraNex.ViewModel;
using MobileDataModel.CallContracts;
using MobileDataModel.DTO;
using Ninject;

namespace DorraNex.BL
{
    public class DepositosBL
    {
        /// <summary>
        /// Sends the deposit; the server answers its number in Data. A refusal is thrown as a
        /// BusinessException.
        /// </summary>
        public static async Task<CallResult> EnviarDeposito(DepositoBancoVM dep)
        {
            var s = App.Container.Get<ISof>();
            var req = new NuevoDepositoRequestData()
            {
                Credenciales = AutenticacionBL.Credentials,
                EncabezadoDeposito = s.Encode<DepositoBancoDTO>(new List<DepositoBancoDTO>() { dep.Deposito }, false),
            };
            var res = await App.Srv.EnviarDeposito(req);
            if (!res.Ok)
                throw new BusinessException(res.Message);
            return res;
        }

        /// <summary>
        /// Deletes the deposits already sent (state "E") and returns how many were deleted.
        /// </summary>
        public static int EliminarDepositosEnviados()
        {
            return App.Db.Table<SccDepositoBanco>().Delete(x => x.Estado == "E");
        }
    }
}
