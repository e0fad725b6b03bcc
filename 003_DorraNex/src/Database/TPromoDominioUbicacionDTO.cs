/*
 * Subclass of PromoDominioUbicacionDTO that declares no members of its own.
 */
namespace DorraNex.Database
{
	using MobileDataModel.DTO;


	public class TPromoDominioUbicacionDTO : PromoDominioUbicacionDTO
	{

	}
}
