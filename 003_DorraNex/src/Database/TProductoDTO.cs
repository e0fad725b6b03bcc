/*
 * Subclass of ProductoDTO that declares no members of its own.
 */
namespace DorraNex.Database
{
	using MobileDataModel.DTO;

	public class TProductoDTO : ProductoDTO
	{

	}
}
