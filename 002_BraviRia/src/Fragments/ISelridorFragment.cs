/*
 * Contract MainActivity relies on: a title id, gate flags checked before first display, an async
 * Inicializar, and OnBackPressed returning false to consume back.
 */
using Android.Views.InputMethods;
using Android.Widget;
using BraviRia.Activities;
using System.Threading.Tasks;

namespace BraviRia.Fragments
{
    public interface ISelridorFragment
    {
        int TitleId { get; }

        bool RequiereConfig { get; }

        bool RequiereSyncro { get; }
        
        bool RequiereAutenticacion { get; }
        
        Task<bool> Inicializar();

        bool OnBackPressed();
    }
}
