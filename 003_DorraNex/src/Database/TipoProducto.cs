/*
 * Plain class with a long Id, a code and a description.
 */
namespace DorraNex.Database {
	public class TipoProducto {
		public long Id { get; set; }
		public string Codigo { get; set; }
		public string Descripcion { get; set; }
	}
}
