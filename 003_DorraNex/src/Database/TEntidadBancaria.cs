/*
 * Subclass of EntidadBancaria that declares no members of its own.
 */
namespace DorraNex.Database
{
	using MobileDataModel.DTO;

	public class TEntidadBancaria : EntidadBancaria
	{
	}
}
