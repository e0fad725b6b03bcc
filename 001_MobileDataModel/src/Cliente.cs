/*
 * Extends ClienteDTO with a price-type code and description and the customer's pending documents:
 * invoices as Factura, credit notes as CCNotaCredito, debit notes as CCNotaDebito, and
 * DescuentoProveedor entries. The arrays are exposed by reference.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class Cliente : ClienteDTO{

        private string codTipoPrecio;
        private string desTipoPrecio;

        /// <summary>
        /// Each array is null until set. Code that iterates without a check will fail on null but
        /// not on an empty array, so callers see the two cases differently.
        /// </summary>
        private Factura[] facturasPendientes;
        private CCNotaCredito[] notasCreditoPendientes;
        private CCNotaDebito[] notasDebitoPendientes;

        private DescuentoProveedor[] descuentosProveedor;

        public string CodTipoPrecio
        {
            get { return codTipoPrecio; }
            set { codTipoPrecio = value; }
        }

        public string DesTipoPrecio
        {
            get { return desTipoPrecio; }
            set { desTipoPrecio = value; }
        }

        public Factura[] FacturasPendientes {
            get { return facturasPendientes; }
            set { facturasPendientes = value; }
        }

        public CCNotaCredito[] NotasCreditoPendientes {
            get { return notasCreditoPendientes; }
            set { notasCreditoPendientes = value; }
        }

        public CCNotaDebito[] NotasDebitoPendientes {
            get { return notasDebitoPendientes; }
            set { notasDebitoPendientes = value; }
        }

        public DescuentoProveedor[] DescuentosProveedor
        {
            get { return descuentosProveedor; }
            set { descuentosProveedor = value; }
        }
    }
}
