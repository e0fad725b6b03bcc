/*
 * Holds the full client list loaded by Cargar and a filtered copy for display. The filtered copy
 * is rebuilt whenever TextoBusqueda changes, and the displayed record count is recomputed each
 * time. Cargar must run before the search has any effect.
 */
using MobileDataModel.DTO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DorraNex.ViewModel
{
    public class ClienteListadoVM : ViewModelBase
    {
        public ClienteVM ClienteSeleccionado { get; set; }

        private ObservableCollection<ClienteVM> listaClientesOriginal;
        private ObservableCollection<ClienteVM> listaClientes;

        public ObservableCollection<ClienteVM> ListaClientes
        {
            get { return listaClientes; }
            set { listaClientes = value; OnPropertyChanged("ListaClientes"); }
        }

        private string cuentaRegistros;

        public string CuentaRegistros
        {
            get { return cuentaRegistros; }
            set { cuentaRegistros = value; OnPropertyChanged("CuentaRegistros"); }
        }



        private string textoBusqueda;

        public string TextoBusqueda
        {
            get { return textoBusqueda; }
            // Each assignment re-filters the list immediately, before the change notification is
            // raised.
            set { textoBusqueda = value; CargarClientes(); OnPropertyChanged("TextoBusqueda"); }
        }

        /// <summary>
        /// Sorting by Codigo happens in memory after ToList. Each row is wrapped in a ClienteVM
        /// with its type name and category code resolved from Globals.
        /// </summary>
        public void Cargar()
        {
            List<ClienteVM> list =
                    (from obj in App.Db.Table<ClienteDTO>().ToList()
                     orderby obj.Codigo
                     select new ClienteVM
                     {
                         Cliente = obj,
                         TipoCliente = Globals.TiposClientes[obj.objTipoClienteID].Nombre,
                         CategCliente = Globals.CategoriasClientes[obj.objCategoriaClienteID].Codigo
                     }).ToList();

            this.listaClientesOriginal = new ObservableCollection<ClienteVM>(list);
            CargarClientes();
        }

        private void CargarClientes()
        {
            // Search text set before Cargar has run is ignored here.
            if (this.listaClientesOriginal == null)
                return;

            ObservableCollection<ClienteVM> list = new ObservableCollection<ClienteVM>(this.listaClientesOriginal);

            if (!string.IsNullOrEmpty(this.TextoBusqueda))
            {
                // Upper-casing both sides makes the substring match case-insensitive, so "ana"
                // matches a NombreCliente of "Banana SA".
                var txt = this.TextoBusqueda.ToUpper();
                list = new ObservableCollection<ClienteVM>(
                    this.listaClientesOriginal.Where(x =>
                    (x.Codigo.ToUpper().Contains(txt)
                      || x.NombreCliente.ToUpper().Contains(txt)
                      || x.Ubicacion.ToUpper().Contains(txt)))
                      .ToList());
            }
            this.ListaClientes = list;
            // The N0 format shows 1234 as "1,234" under a culture that groups with commas.
            this.CuentaRegistros = this.ListaClientes.Count.ToString("N0");
        }
    }
}
