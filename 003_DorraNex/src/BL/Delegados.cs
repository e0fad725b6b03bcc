/*
 * Declares a parameterless async step that returns a SincroMethodResult, and a callback that
 * receives that result.
 */
using System.Threading.Tasks;

namespace DorraNex.BL
{
    public delegate Task<SincroMethodResult> SincroMethod();
    public delegate void PasoEjecutadoHandler(SincroMethodResult result);
}
