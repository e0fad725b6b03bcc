/*
 * Builds the detail view of one client from the local SQLite database. The constructor resolves
 * the type, category and price-type labels from Globals, formats the client's supplier discounts,
 * and loads documents and notes filtered by the client's IdSucursal. RefrescarDocumentos reloads
 * invoices, debit notes and credit notes, their totals and Disponible, and can be called again
 * after the data changes. Notes are loaded only once, in the constructor.
 */
using MobileDataModel.DTO;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace DorraNex.ViewModel
{
    public class ClienteFichaVM : ClienteVM
    {
        public decimal SaldoFacturas { get; set; }
        public List<FacturaDTO> FacturasConSaldo;

        public decimal SaldoNDs { get; set; }
        public List<CCNotaDebitoDTO> NDsConSaldo;

        public decimal SaldoNCs { get; set; }
        public List<CCNotaCreditoDTO> NCsConSaldo;

        public decimal Disponible { get; set; }
        public List<NotaClienteDTO> Notas;

        private string tipoPrecio;

        public string TipoPrecio
        {
            get { return tipoPrecio; }
            set { tipoPrecio = value; OnPropertyChanged("TipoPrecio"); }
        }

        private string listaDescuentos;

        public string ListaDescuentos
        {
            get { return listaDescuentos; }
            set { listaDescuentos = value; OnPropertyChanged("listaDescuentos"); }
        }


        /// <summary>
        /// Cliente is assigned first because RefrescarDocumentos and the inherited pass-through
        /// properties read it.
        /// </summary>
        public ClienteFichaVM(ClienteDTO cli)
        {
            this.Cliente = cli;
            this.TipoCliente = Globals.TiposClientes[cli.objTipoClienteID].Nombre;
            this.CategCliente = Globals.CategoriasClientes[cli.objCategoriaClienteID].Codigo;
            this.TipoPrecio = Globals.TiposPrecio[cli.objPrecioVentaID].Descripcion;

            var listaDesc = (from ds in App.Db.Table<ClienteDescuentoProveedorDTO>()
                            where ds.SucursalId == cli.IdSucursal
                            select ds).ToList();

            // When no discount rows match, ListaDescuentos stays null. Each entry reads like "ABC:
            // 5.00%", using the supplier code from Globals.Proveedores, and entries are joined
            // with ", ".
            if (listaDesc.Count > 0)
                this.ListaDescuentos = 
                    string.Join(", ", listaDesc.Select(x => 
                    string.Format("{0}: {1:N2}%", Globals.Proveedores[x.ObjProveedorID].Codigo, x.PrcDescuento)).ToArray());

            RefrescarDocumentos();

            this.Notas = 
                (from n in App.Db.Table<NotaClienteDTO>()
                where n.objSucursalID == cli.IdSucursal
                select n).ToList();
        }

        /// <summary>
        /// Loads every invoice, debit note and credit note row whose SucursalId equals the
        /// client's, with no filter on balance. Invoices are summed by Saldo, while both kinds of
        /// note are summed by Monto.
        /// </summary>
        public void RefrescarDocumentos()
        {
            //FACTURAS
            this.FacturasConSaldo =
                (from f in App.Db.Table<FacturaDTO>()
                 where f.SucursalId == this.Cliente.IdSucursal
                 select f).ToList();
            this.SaldoFacturas = FacturasConSaldo.Sum(x => x.Saldo);
            //NDS
            this.NDsConSaldo =
                (from f in App.Db.Table<CCNotaDebitoDTO>()
                 where f.SucursalId == this.Cliente.IdSucursal
                 select f).ToList();
            this.SaldoNDs = NDsConSaldo.Sum(x => x.Monto);

            //NCS
            this.NCsConSaldo =
                (from f in App.Db.Table<CCNotaCreditoDTO>()
                 where f.SucursalId == this.Cliente.IdSucursal
                 select f).ToList();
            this.SaldoNCs = NCsConSaldo.Sum(x => x.Monto);

            // Only invoice balances reduce the limit. A limit of 10,000 with invoice balances of
            // 2,500 and 1,500 gives 6,000, and the result goes negative once the balances exceed
            // the limit.
            this.Disponible = this.Cliente.LimiteCredito - SaldoFacturas;
        }
    }
}
