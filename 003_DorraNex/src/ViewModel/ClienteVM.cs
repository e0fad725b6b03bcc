/*
 * Wraps a ClienteDTO for binding. Identity and name properties read and write straight through to
 * the DTO and raise change notifications. Type and category are display strings kept on the view
 * model and filled by its users.
 */
using MobileDataModel.DTO;

namespace DorraNex.ViewModel
{
    public class ClienteVM : ViewModelBase
    {
        public ClienteDTO Cliente { get; set; }

        /// <summary>
        /// Cliente must be assigned before any pass-through property is used. Id exposes the DTO's
        /// IdSucursal.
        /// </summary>
        public long Id { get { return Cliente.IdSucursal; } set { Cliente.IdSucursal = value; OnPropertyChanged("Id"); } }
        public string Codigo { get { return Cliente.Codigo; } set { Cliente.Codigo = value; OnPropertyChanged("Codigo"); } }
        public string NombreCliente { get { return Cliente.NombreCliente; } set { Cliente.NombreCliente = value; OnPropertyChanged("NombreCliente"); } }
        public string Ubicacion { get { return Cliente.Ubicacion; } set { Cliente.Ubicacion = value; OnPropertyChanged("Ubicacion"); } }

        private string tipoCliente;

        public string TipoCliente
        {
            get { return tipoCliente; }
            set { tipoCliente = value; OnPropertyChanged("TipoCliente"); }
        }

        private string categCliente;

        public string CategCliente
        {
            get { return categCliente; }
            set { categCliente = value; OnPropertyChanged("CategCliente"); }
        }
    }
}
