/*
 * Models a bank deposit captured on the device. A new SccDepositoBanco starts pending ("P"), can
 * be saved locally with a generated reference, and after sending is marked "E". Editable and
 * PuedeSerEnviado both test for the pending state, so a sent deposit is neither editable nor
 * sendable. Salvar and EnviarDeposito each wrap their writes in one App.Db transaction, rolling
 * back and rethrowing on any exception.
 */
using Ninject;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.Service;
using DorraNex.Sof;
using MobileDataModel.CallContracts;
using System;
using System.Threading.Tasks;

namespace DorraNex.ViewModel
{
    public class DepositoBancoVM : ViewModelBase
    {
        public SccDepositoBanco Deposito { get; set; }
        public EntidadBancaria Banco { get; set; }
        public Moneda Moneda { get; set; }

        public DepositoBancoVM()
        {
            InicializarNuevoDeposito();
        }

        public bool Editable()
        {
            return Deposito.Estado == "P";
        }

        /// <summary>
        /// Sets the current date and time, the pending state and the collector from the
        /// authenticated user. Local currency with an exchange rate of 1.0 is applied only when
        /// Globals.ModedaLocal is not null.
        /// </summary>
        private void InicializarNuevoDeposito()
        {
            this.Deposito = new SccDepositoBanco();

            Deposito.Fecha = DateTime.Now;
            Deposito.Estado = "P";

            Moneda m = Globals.ModedaLocal;
            if (m != null)
            {
                this.Deposito.objMonedaID = m.Id;
                this.Deposito.TasaCambio = 1.0m;
                this.Moneda = m;
            }

            this.Deposito.objColectorID = AutenticacionBL.Usuario.Id;
        }

        public int Numero { get { return Deposito.Numero; } set { Deposito.Numero = value; OnPropertyChanged("Numero"); } }
        public int Referencia { get { return Deposito.Referencia; } set { Deposito.Referencia = value; OnPropertyChanged("Referencia"); } }
        public System.DateTime Fecha { get { return Deposito.Fecha; } set { Deposito.Fecha = value; OnPropertyChanged("Fecha"); } }
        public string Estado { get { return Deposito.Estado; } set { Deposito.Estado = value; OnPropertyChanged("Estado"); } }
        public string NumeroMinuta { get { return Deposito.NumeroMinuta; } set { Deposito.NumeroMinuta = value; OnPropertyChanged("NumeroMinuta"); } }
        public decimal Monto { get { return Deposito.Monto; } set { Deposito.Monto = value; OnPropertyChanged("Total"); } }
        public decimal MontoNacional { get { return Deposito.MontoNacional; } set { Deposito.MontoNacional = value; OnPropertyChanged("MontoNacional"); } }

        private string _nombreBanco;

        public string NombreBanco
        {
            // Prefers the selected Banco's description. The stored name is used only when no Banco
            // is set, and setting it raises no change notification.
            get
            {
                if (this.Banco != null)
                    return this.Banco.Descripcion;
                else
                    return this._nombreBanco;
            }
            set
            {
                this._nombreBanco = value;
            }
        }

        public void SetBanco(EntidadBancaria banco)
        {
            // banco must be non-null, since its Id is copied into objEntidadID.
            this.Banco = banco;
            this.Deposito.objEntidadID = banco.Id;
        }

        public bool PuedeSerEnviado()
        {
            return this.Deposito.Estado == "P";
        }

        public void Salvar()
        {
            App.Db.BeginTransaction();
            try
            {
                // A reference is generated only on the first save. The prefix and the incremented
                // counter are concatenated and parsed: prefix "12" with counter 40 gives 41 and
                // reference 1241. A non-numeric or out-of-range result makes int.Parse throw,
                // which rolls back.
                if (this.Deposito.Referencia == 0)
                {
                    var settings = SettingsBL.GetSettings();
                    settings.MaxIdDeposito++;
                    int id = int.Parse(string.Format("{0}{1}",settings.PrefijoIds, settings.MaxIdDeposito));
                    this.Deposito.Referencia = id;
                    SettingsBL.GuardarSettings(settings);
                }

                // An IdLocal of 0 marks a deposit never inserted locally.
                if (this.Deposito.IdLocal == 0)
                    App.Db.Insert(this.Deposito);
                else
                    App.Db.Update(this.Deposito);

                App.Db.Commit();
            }
            catch (Exception)
            {
                App.Db.Rollback();
                throw;
            }
        }

        public async Task EnviarDeposito()
        {
            // Availability is checked before the transaction opens, so an unreachable server fails
            // without touching the database.
            if (!await App.Srv.IsServiceAvailable())
                throw new BusinessException("La operación no puede ser realizada ya que está fuera de cobertura o el servidor Selridor no está disponible.");

            App.Db.BeginTransaction();
            try
            {
                CallResult res = await DepositosBL.EnviarDeposito(this);
                ISof sof = App.Container.Get<ISof>();
                // The returned Data becomes the deposit number. Convert.ToInt32 throws if Data
                // cannot be converted, which rolls the transaction back.
                this.Numero = Convert.ToInt32(res.Data);
                this.Estado = "E";
                App.Db.Update(this.Deposito);
                App.Db.Commit();
            }
            catch (Exception)
            {
                App.Db.Rollback();
                throw;
            }
        }
    }
}
