/*
 * Subclass of AccionFarmacologica that declares no members of its own.
 */
namespace DorraNex.Database
{
    public class TAccionFarmacologica : AccionFarmacologica
    {

    }
}
