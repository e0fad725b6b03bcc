/*
 * Subclass of PromocionDTO with an empty body, adding no members.
 */
namespace DorraNex.Database
{
	using MobileDataModel.DTO;


	public class TPromocionDTO : PromocionDTO
	{

	}
}
