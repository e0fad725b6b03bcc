/*
 * Subclass of EspecialidadMedica with an empty body, adding no members.
 */
namespace DorraNex.Database
{
    public class TEspecialidadMedica : EspecialidadMedica
    {
        
    }
}
