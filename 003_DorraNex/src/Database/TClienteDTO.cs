/*
 * Subclass of ClienteDTO with an empty body, adding no members.
 */
namespace DorraNex.Database
{
	using MobileDataModel.DTO;

	public class TClienteDTO : ClienteDTO
	{

	}
}
