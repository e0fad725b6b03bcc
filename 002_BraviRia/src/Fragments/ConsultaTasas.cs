/*
 * Shows exchange rates already held in Globals.TasasCambio. It makes no service call, and
 * Inicializar only waits about a millisecond. The rates must be in place before the view is
 * created.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using BraviRia.Adapters;
using MobileDataModel;
using Android.Content;
using DorraNex;
using BraviRia.Helpers;
using BraviRia.Activities;
using Android.Hardware;
using Android.Util;
using Android.Hardware.Display;
using DorraNex.ViewModel;
using DorraNex.Service;

namespace BraviRia.Fragments {
    public class ConsultaTasas : Fragment, ISelridorFragment {
        private TasaCambioAdapter adapterTasas;
        private List<TasaCambio> _lista;

        public bool RequiereAutenticacion {
            get { return false; }
        }

        public bool RequiereConfig {
            get { return true; }
        }

        public bool RequiereSyncro {
            get { return true; }
        }

        public int TitleId {
            get { return Resource.String.TasasCambioBCR; }
        }

        /// <summary>
        /// Returns true after a brief pool-thread wait. There is nothing to load here.
        /// </summary>
        public async Task<bool> Inicializar() {
            await Task.Run(() => { Thread.Sleep(1); });                

            return true;
        }

        public bool OnBackPressed() {
            return true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            View view;
            view = inflater.Inflate(Resource.Layout.fragment_consulta_tasas_cambio, null);
            
            // ToList takes a snapshot of Globals.TasasCambio.Values when the view is built. Later
            // changes to that collection do not reach this adapter until the view is recreated.
            adapterTasas = new TasaCambioAdapter(inflater, Globals.TasasCambio.Values.ToList());
            ListView lvProd = view.FindViewById<ListView>(Resource.Id.lvDetalle);
            lvProd.Adapter = adapterTasas;

            return view;
        }
    }
}
