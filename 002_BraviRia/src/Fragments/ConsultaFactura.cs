/*
 * Shows one invoice taken from Globals.FacturaConsulta. OnCreateView fills the header (customer,
 * number, date, total) at once from that global and the local customer table. It then starts
 * CargarDetalles without awaiting it, and the line items arrive later from the service.
 * Inicializar loads nothing, so Globals.FacturaConsulta must be set before the view is created.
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
using DorraNex.Utils;
using BraviRia.Helpers;
using BraviRia.Activities;
using Android.Hardware;
using Android.Util;
using Android.Hardware.Display;
using DorraNex.ViewModel;
using DorraNex.Service;
using MobileDataModel.DTO;

namespace BraviRia.Fragments {
    public class ConsultaFactura : Fragment, ISelridorFragment {
        /// <summary>
        /// Holds a copy of the service's detail list, made on each successful load. It stays null
        /// until CargarDetalles succeeds.
        /// </summary>
        private List<CDetalleFactura> _detalles = null;
        private FacturaDetalleAdapter _adapter = null;

        /// <summary>
        /// Kept as fields rather than locals because CargarDetalles writes to these views after its
        /// await, once OnCreateView has already returned.
        /// </summary>
        private TextView tvDetalles;
        private ListView lvDetallesFac;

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
            get { return Resource.String.ConsultarFactura; }
        }

        /// <summary>
        /// Does no loading. It waits about a millisecond on a pool thread and always reports
        /// success.
        /// </summary>
        public async Task<bool> Inicializar() {
            await Task.Run(() => { Thread.Sleep(1); });                

            return true;
        }

        public bool OnBackPressed() {
            return true;
        }

        /// <summary>
        /// async void, so OnCreateView cannot await it. There is no catch block: an exception from
        /// the service call skips the assignments below, and the finally still closes the wait
        /// dialog.
        /// </summary>
        private async void CargarDetalles(LayoutInflater inflater) {
            WaitDialog pd = new WaitDialog(Activity, "Cargando", "Por favor espere...");
            pd.Show();
            try {
                var result = await App.Srv.GetDetalleFactura(Globals.FacturaConsulta.Factura.Id);

                // The dialog is hidden before the alert so the message is not shown under it. The
                // early return still runs the finally, which checks IsShowing.
                if (!result.Ok) {
                    pd.Hide();
                    MainActivity.Main.Alert("Aviso", result.Message);
                    return;
                }

                _detalles = new List<CDetalleFactura>(result.Lista);

                // The header shows the item count, e.g. three detail rows give "DETALLES DE LA
                // FACTURA (3)".
                tvDetalles.Text = $"DETALLES DE LA FACTURA ({_detalles.Count})";
                _adapter = new FacturaDetalleAdapter(inflater, _detalles);
                lvDetallesFac.Adapter = _adapter;                
            } finally {                
                // Needed because the failure branch may already have hidden the dialog.
                if (pd.IsShowing) {
                    pd.Hide();
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            View view;
            view = inflater.Inflate(Resource.Layout.fragment_consulta_factura, null);

            TextView tvCliente = view.FindViewById<TextView>(Resource.Id.tvCliente);
            TextView tvFactura = view.FindViewById<TextView>(Resource.Id.tvFactura);
            TextView tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha);            
            TextView tvTotal = view.FindViewById<TextView>(Resource.Id.tvTotal);

            // Matches the customer by branch id against the local database; if no row matches, c
            // is null and the customer name is left empty.
            ClienteDTO c = App.Db.Table<ClienteDTO>().Where(x => x.IdSucursal == Globals.FacturaConsulta.Factura.SucursalId).FirstOrDefault();

            tvCliente.Text = c?.NombreCliente ?? string.Empty;
            tvFactura.Text = Globals.FacturaConsulta.Factura.NoFactura;
            // Fecha goes through DateHelper.ToDate before it is formatted as day/month/year.
            tvFecha.Text = DateHelper.ToDate(Globals.FacturaConsulta.Factura.Fecha).ToString("dd/MM/yyyy");
            // N2 prints two decimals with the current culture's group separators.
            tvTotal.Text = Globals.FacturaConsulta.Factura.TotalFacturado.ToString("N2");

            // These two lookups must come before CargarDetalles, which uses both fields.
            tvDetalles = view.FindViewById<TextView>(Resource.Id.tvDetalles);
            lvDetallesFac = view.FindViewById<ListView>(Resource.Id.lvDetallesFac);            
            
            // Not awaited. The view is returned with an empty list, and the adapter is attached
            // when the call completes.
            CargarDetalles(inflater);

            return view;
        }
    }
}
