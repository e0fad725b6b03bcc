/*
 * Wraps a ProductoDTO for binding. Id, Codigo, NombreProducto and Existencia read and write
 * straight through to that object and raise change notifications, while Proveedor is display text
 * held only in the view model.
 */
using MobileDataModel.DTO;

namespace DorraNex.ViewModel
{
    public class ProductoVM: ViewModelBase
    {
        /// <summary>
        /// Must be set before any pass-through property is used. Writes through those properties
        /// change this object, and every other holder of the same DTO sees the change.
        /// </summary>
        public ProductoDTO Producto { get; set; }

        public long Id { 
            get
            {
                return this.Producto.Id;
            }
            set
            {
                this.Producto.Id = value;
                OnPropertyChanged("Id");
            }
        }
        public string Codigo { 
            get
            {
                return this.Producto.Codigo;
            }
            set
            {
                this.Producto.Codigo = value;
                OnPropertyChanged("Codigo");
            }
        }
        public string NombreProducto { 
            get
            {
                return this.Producto.Nombre;
            }
            set
            {
                this.Producto.Nombre = value;
                OnPropertyChanged("NombreProducto");
            }
        }
        string proveedor;
        public string Proveedor {
            get
            {
                return this.proveedor;
            }
            set
            {
                this.proveedor = value;
                OnPropertyChanged("Proveedor");
            }
        }

        /// <summary>
        /// Stock is stored in the DTO's Disponible field.
        /// </summary>
        public int Existencia
        {
            get
            {
                return this.Producto.Disponible;
            }
            set
            {
                this.Producto.Disponible = value;
                OnPropertyChanged("Existencia");
            }
        }
    }
}
