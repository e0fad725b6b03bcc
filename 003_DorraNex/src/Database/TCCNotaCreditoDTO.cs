/*
 * Subclass of CCNotaCreditoDTO; every member comes from that base type.
 */
namespace DorraNex.Database
{
    using MobileDataModel.DTO;

    public class TCCNotaCreditoDTO : CCNotaCreditoDTO
	{

	}
}
