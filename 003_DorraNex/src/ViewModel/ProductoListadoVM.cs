/*
 * Builds the product picker list and filters it on screen. Cargar selects products from
 * Globals.Productos, drops those already in the current order or return, and attaches supplier
 * text and server stock. It stores the result as the unfiltered list. CargarLista then derives the
 * visible Lista from it whenever the search text or the stock-only flag changes, and updates the
 * record count. EliminarProducto removes an entry from both lists, so it stays gone after the next
 * refilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using MobileDataModel.DTO;

namespace DorraNex.ViewModel
{
    public class ProductoListadoVM : ViewModelBase
    {
        /// <summary>
        /// Unfiltered result of the last Cargar; it is null until Cargar runs, and until then
        /// CargarLista does nothing.
        /// </summary>
        ObservableCollection<ProductoVM> listaOriginal;
        ObservableCollection<ProductoVM> lista;
        
        string cuentaRegistros;
        string textoBusqueda;

        public ProductoVM ObjetoSeleccionado { get; set; }

        public ObservableCollection<ProductoVM> Lista
        {
            get
            {
                return lista;
            }
            set
            {
                this.lista = value;
                OnPropertyChanged("Lista");
            }
        }

        public string CuentaRegistros { 
            get 
            {
                return this.cuentaRegistros;
            }
            set
            {
                this.cuentaRegistros = value;
                OnPropertyChanged("CuentaRegistros");
            }
        }
        public string TextoBusqueda { 
            get
            {
                return this.textoBusqueda;
            }
            set
            {
                this.textoBusqueda = value;
                // The list is refiltered before the change is announced, so listeners see the new
                // Lista and CuentaRegistros first.
                CargarLista();
                OnPropertyChanged("TextoBusqueda");
            }
        }

        bool soloConExistencia;
        public bool SoloConExistencia { 
            get
            {
                return this.soloConExistencia;
            }
            set
            {
                this.soloConExistencia = value;
                CargarLista();
                OnPropertyChanged("SoloConExistencia");
            }
        }

        
        public void Cargar()
        {
            Cargar(null);
        }

        /// <summary>
        /// Origen "PED" excludes products already in the current order's details, and "DEV"
        /// excludes those in non-deleted lines of the current return. Any other value, including
        /// null, excludes nothing.
        /// </summary>
        public void Cargar(string Origen)
        {
            List<long> idsExcluir = new List<long>();
            if (Origen == "PED" && Globals.PedidoActual != null)
            {
                //excluir los que estan en el detalle del pedido
                idsExcluir = (from x in Globals.PedidoActual.Detalles
                              select x.Detalle.objProductoID).ToList<long>();
            }
            if (Origen == "DEV" && Globals.DevolucionActual != null)
            {
                idsExcluir = (from x in Globals.DevolucionActual.Detalles
                              where x.Detalle.Deleted == false
                              select x.Detalle.ObjProductoID).ToList<long>();
            }

            var q1 = (from x in Globals.Productos
                      where !idsExcluir.Contains(x.Id)
                      select x).ToList();

            // Entries are ordered by Codigo, and Proveedor shows the supplier as code and name
            // joined by " - ", e.g. "P01 - Name".
            var q2 = (from obj in q1.OrderBy(obj => obj.Codigo)
                      select new ProductoVM()
                      {
                          Producto = obj,
                          Proveedor = string.Format("{0} - {1}",
                              Globals.Proveedores[obj.ObjProveedorID].Codigo,
                              Globals.Proveedores[obj.ObjProveedorID].Nombre)
                      }).ToList();

            //con la existencia que viene del servidor
            var corte = Globals.Existencias;
            foreach (var prod in q2)
            {


                // Existencia writes into the shared ProductoDTO, so products without an entry in
                // Globals.Existencias end up with 0 stock rather than keeping an earlier value.
                prod.Existencia = 0;
                if (corte.ContainsKey(prod.Id))
                {
                    prod.Existencia = corte[prod.Id].Disponible;
                }
            }

            // For an expiry return, only products with LoteRequerido are offered.
            if (Origen == "DEV" && Globals.DevolucionActual != null && Globals.DevolucionActual.Devolucion.DeVencido == true)
            {
                //en las devoluciones de vencimiento solo mostrar productos que se lotifiquen
                listaOriginal = new ObservableCollection<ProductoVM>(q2.Where(x => x.Producto.LoteRequerido == true).ToList());
            }
            else
            {
                listaOriginal = new ObservableCollection<ProductoVM>(q2);
            }
            CargarLista();            
        }

        /// <summary>
        /// Applies the stock filter first, then the search text. The text is upper-cased and
        /// matched as a substring of the code, product name or supplier text; an empty or null text
        /// skips that step.
        /// </summary>
        void CargarLista()
        {
            if (listaOriginal == null)
            {
                return;
            }

            ObservableCollection<ProductoVM> dat = null;
            if (SoloConExistencia)
            {
                dat = new ObservableCollection<ProductoVM>(
                        listaOriginal.Where(x => x.Existencia > 0).ToList()
                        );
            }
            else
            {
                dat = new ObservableCollection<ProductoVM>(listaOriginal);
            }

            if (!string.IsNullOrEmpty(TextoBusqueda))
            {
                var txt = TextoBusqueda.ToUpper();
                dat = new ObservableCollection<ProductoVM>(
                        dat.Where(x => x.Codigo.ToUpper().Contains(txt) || x.NombreProducto.ToUpper().Contains(txt) || x.Proveedor.ToUpper().Contains(txt)).ToList()
                        );
            }

            Lista = dat;
            // The count uses N0 formatting with the current culture's group separator, e.g. 1234
            // items give "1,234" under an English culture.
            CuentaRegistros = Lista.Count.ToString("N0");
        }

        public void EliminarProducto(ProductoVM prod)
        {
            if (this.Lista.Contains(prod))
            {
                this.Lista.Remove(prod);
            }
            if (this.listaOriginal.Contains(prod))
            {
                this.listaOriginal.Remove(prod);
            }
        }
    }
}
