/*
 * Wraps an invoice for display. It looks up the branch name from the invoice's SucursalId,
 * computes a late charge from the due date and balance, and adds that charge to the balance to
 * give SaldoTotal.
 */
using DorraNex.Utils;
using MobileDataModel.DTO;

namespace DorraNex.ViewModel
{
    public class FacturaVM : ViewModelBase
    {
        private decimal? _mora;

        public FacturaDTO Factura
        {
            get;
            set;
        }

        public string NombreSucursal
        {
            get
            {
                return Globals.NombresSucursales[Factura.SucursalId];
            }
        }

        public decimal MtoMora
        {
            get
            {
                // The charge is computed on first read and then cached, so later changes to
                // Factura or its dates do not refresh it.
                if(_mora == null)
                {
                    _mora = BL.CobroBL.GetInteresMoratorio(Factura.FechaVencimiento.ToDate(),
                        Factura.Saldo);
                }
                return _mora.Value;
            }
        }

        public decimal SaldoTotal
        {
            get
            {
                return Factura.Saldo + MtoMora;
            }
        }
    }
}
