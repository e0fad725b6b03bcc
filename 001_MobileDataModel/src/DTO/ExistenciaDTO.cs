/*
 * Pairs an Int64 product id with an int Disponible count through plain properties. Disponible
 * accepts any int, including negatives, and starts at 0.
 */
using System;
namespace MobileDataModel.DTO
{
    public class ExistenciaDTO
    {
        private Int64 idProducto;
        private int disponible;
        public Int64 IdProducto
        {
            get { return idProducto; }
            set { idProducto = value; }
        }
        public int Disponible
        {
            get { return disponible; }
            set { disponible = value; }
        }
    }
}
