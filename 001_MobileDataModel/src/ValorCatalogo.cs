/*
 * Stores an Int64 Id with a Codigo and a Descripcion string through pass-through properties. The
 * strings start null and are not checked for uniqueness or content.
 */
using System;

namespace MobileDataModel
{
    public class ValorCatalogo
    {
        private Int64 id;
        private String codigo;
        private String descripcion;

        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }

        public String Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }

        public String Descripcion
        {
            get { return descripcion; }
            set { descripcion = value; }
        }
    }
}
