/*
 * Subclass of PromoDominioTipoClienteDTO; every member comes from that base type.
 */
namespace DorraNex.Database
{
	using MobileDataModel.DTO;


	public class TPromoDominioTipoClienteDTO : PromoDominioTipoClienteDTO
	{

	}
}
