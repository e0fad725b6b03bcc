/*
 * Extends ProductoDTO with three text fields, ListaPrecios, ListaBonificaciones and CatPrecios,
 * plus a Lote array. Each list is kept as a single string that this class never parses, and all
 * four fields stay null until set.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class Producto : ProductoDTO{
        private string listaPrecios;
        private string listaBonificaciones;
        private string catPrecios;

        private Lote[] listaLotes;

        public string ListaPrecios
        {
            get { return listaPrecios; }
            set { listaPrecios = value; }
        }

        public string ListaBonificaciones
        {
            get { return listaBonificaciones; }
            set { listaBonificaciones = value; }
        }

        public Lote[] ListaLotes
        {
            get { return listaLotes; }
            set { listaLotes = value; }
        }

        public string CatPrecios {
            get { return catPrecios; }
            set { catPrecios = value; }
        }
    }
}
