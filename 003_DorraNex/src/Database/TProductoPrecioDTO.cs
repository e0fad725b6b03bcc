/*
 * Subclass of ProductoPrecioDTO; every member comes from that base type.
 */
namespace DorraNex.Database
{
	using MobileDataModel.DTO;

	public class TProductoPrecioDTO : ProductoPrecioDTO
	{

	}
}
