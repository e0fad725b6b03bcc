/*
 * Subclass of PromoDominioCatClienteDTO that declares no members of its own.
 */
namespace DorraNex.Database
{
	using DorraNex;
	using MobileDataModel.DTO;

	public class TPromoDominioCatClienteDTO : PromoDominioCatClienteDTO
	{

	}
}
