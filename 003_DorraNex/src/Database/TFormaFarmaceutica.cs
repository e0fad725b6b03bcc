/*
 * Subclass of FormaFarmaceutica that declares no members of its own.
 */
namespace DorraNex.Database
{
    public class TFormaFarmaceutica : FormaFarmaceutica
    {

    }
}
