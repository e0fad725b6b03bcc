/*
 * Fragment for the expired-returns menu entry. It only inflates its layout and has no view model,
 * adapter or event handlers. Its configuration, sync and authentication flags are all true.
 */
using System;
using System.Threading.Tasks;

using AndroidX.Fragment.App;
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.App;
using DorraNex.Database;
using DorraNex.ViewModel;
using DorraNex.BL;
using DorraNex;
using Android.Content;
using BraviRia.Activities;
using BraviRia.Adapters;
using Android.Text;
using BraviRia.Helpers;
using MobileDataModel.DTO;

namespace BraviRia.Fragments
{
    public class DevolucionesVen : Fragment, ISelridorFragment
    {
        /// <summary>
        /// Declared async without any await, so it runs synchronously and returns an already
        /// completed task holding true.
        /// </summary>
        public async Task<bool> Inicializar()
        {
           
            return true;
        }

        public int TitleId => Resource.String.TitleMenuDevolucionesVencidas;

        public bool RequiereConfig => true;

        public bool RequiereSyncro => true;

        public bool RequiereAutenticacion => true;

        public bool OnBackPressed()
        {
            return true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.devoluciones_ven_grid_view, null);

            return view;
        }



    }
}
