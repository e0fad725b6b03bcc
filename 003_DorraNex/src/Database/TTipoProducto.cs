/*
 * Subclass of TipoProducto below, inheriting its Id, Codigo and Descripcion.
 */
namespace DorraNex.Database {
	public class TTipoProducto : TipoProducto {

	}
}
