/*
 * Shows the seller's sales for a chosen period with a count and a total. A menu choice sets _tipo
 * ("D", "S", "M" or "F") and calls RefrescarLista. RefrescarLista sends the type and any chosen
 * dates (as yyyyMMdd integers) to the service, swaps the result into the adapter, and sets the
 * title, count and total. "F" first opens a date panel whose boxes use DatePickerFragment, and the
 * refresh button starts the query once both dates exist. OnCreateView loads the week by default.
 * fechaDesde and fechaHasta live on the fragment, so they survive view recreation until
 * Inicializar clears them.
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
using BraviRia.Helpers;
using BraviRia.Activities;
using DorraNex.Service;
using DorraNex;

namespace BraviRia.Fragments {
    public class ConsultaVentas : Fragment, ISelridorFragment {
        private View view;
        private List<CVenta> _lista;
        /// <summary>
        /// Period code sent to the service. It also picks the title in RefrescarLista and is passed
        /// to the printer.
        /// </summary>
        private string _tipo;
        private TextView tvTitulo;
        private TextView tvInfo;
        private TextView tvTotal;
        private ConsultaVentaAdapter _adapter;
        private ListView lvVentas;
        private LinearLayout layInfoConsulta;

        private LinearLayout layFiltroFechas;
        private LinearLayout layFechaDesde;
        private LinearLayout layFechaHasta;
        private TextView tvFechaDesde;
        private TextView tvFechaHasta;
        private ImageButton imgRefrescar;

        /// <summary>
        /// Null means not chosen. Once set, a date is also sent with "D", "S" and "M" queries,
        /// because RefrescarLista converts whichever of the two has a value.
        /// </summary>
        private DateTime? fechaDesde;
        private DateTime? fechaHasta;

        private IMenu _menu;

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
            get { return Resource.String.HistorialVentas; }
        }

        public async Task<bool> Inicializar() {
            await Task.Run(() => { Thread.Sleep(1); });                

            // Clears both dates so each new visit starts without a range.
            fechaDesde = null;
            fechaHasta = null;

            return true;
        }

        public bool OnBackPressed() {
            return true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
            inflater.Inflate(Resource.Menu.consulta_ventas_menu, menu);
            _menu = menu;
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch(item.ItemId) {
                case Resource.Id.action_hoy:
                    // Period choices hide the range panel and query at once.
                    layFiltroFechas.Visibility = ViewStates.Gone;
                    _tipo = "D";
                    RefrescarLista();
                    return true;

                case Resource.Id.action_semana:
                    layFiltroFechas.Visibility = ViewStates.Gone;
                    _tipo = "S";
                    RefrescarLista();
                    return true;

                case Resource.Id.action_mes:
                    layFiltroFechas.Visibility = ViewStates.Gone;
                    _tipo = "M";
                    RefrescarLista();
                    return true;

                case Resource.Id.action_print:
                    Imprimir();
                    return true;

                case Resource.Id.action_rangofechas:
                    // Does not query yet. The user picks dates and presses the refresh button.
                    _tipo = "F";
                    MostrarFiltrosAvanzados();
                    return true;
            }

            return false;
        }

        private void MostrarFiltrosAvanzados() {
            // Empties the shown list so results of the previous period are not shown while a range
            // is being chosen. SetLista needs the adapter built in OnCreateView.
            _lista = new List<CVenta>();
            _adapter.SetLista(_lista);

            layFiltroFechas.Visibility = ViewStates.Visible;


            if (!fechaDesde.HasValue) {
                // A missing start date gets a highlight color and the placeholder text "DESDE"
                // until one is picked.
                layFechaDesde.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FFFFA500"));
                tvFechaDesde.Text = "DESDE";
            }
            
            if (!fechaHasta.HasValue) {
                // The end date defaults to now, so only the start must be picked. The time part is
                // dropped when it is sent as yyyyMMdd.
                fechaHasta = DateTime.Now;
                tvFechaHasta.Text = fechaHasta.Value.ToString("dd/MM/yyyy");
                layFechaHasta.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));
            }
            // The results summary stays hidden until the range query succeeds.
            layInfoConsulta.Visibility = ViewStates.Gone;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            
            view = inflater.Inflate(Resource.Layout.fragment_consulta_ventas, null);
            layInfoConsulta = view.FindViewById<LinearLayout>(Resource.Id.layInfoConsulta);
            tvTitulo = view.FindViewById<TextView>(Resource.Id.tvTitle);
            tvInfo = view.FindViewById<TextView>(Resource.Id.tvInfo);
            tvTotal = view.FindViewById<TextView>(Resource.Id.tvTotal);

            // Both panels start hidden. RefrescarLista reveals the summary after a successful
            // query.
            layInfoConsulta.Visibility = ViewStates.Gone;

            layFiltroFechas = view.FindViewById<LinearLayout>(Resource.Id.layFiltroFechas);
            layFechaDesde = view.FindViewById<LinearLayout>(Resource.Id.layFechaDesde);
            layFechaHasta = view.FindViewById<LinearLayout>(Resource.Id.layFechaHasta);
            tvFechaDesde = view.FindViewById<TextView>(Resource.Id.tvFechaDesde);
            tvFechaHasta = view.FindViewById<TextView>(Resource.Id.tvFechaHasta);
            imgRefrescar = view.FindViewById<ImageButton>(Resource.Id.imgRefrescar);

            layFiltroFechas.Visibility = ViewStates.Gone;
            tvFechaDesde.Text = "";
            tvFechaHasta.Text = "";

            // Restores dates chosen before the view was recreated.
            if (fechaDesde.HasValue) {
                tvFechaDesde.Text = fechaDesde.Value.ToString("dd/MM/yyyy");
            }
            if (fechaHasta.HasValue) {
                tvFechaHasta.Text = fechaHasta.Value.ToString("dd/MM/yyyy");
            }

            // The picker opens on the current start date, or today if none is set. Picking a date
            // stores it, shows it and resets the box background to the primary color.
            layFechaDesde.Click += (sender, e) => {
                DatePickerFragment.NewInstance(fechaDesde, (t) => {
                    fechaDesde = t;
                    tvFechaDesde.Text = t.ToString("dd/MM/yyyy");
                    layFechaDesde.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));
                }).Show(Activity.SupportFragmentManager, DatePickerFragment.TAG);
            };

            layFechaHasta.Click += (sender, e) => {
                DatePickerFragment.NewInstance(fechaHasta, (t) => {
                    fechaHasta = t;
                    tvFechaHasta.Text = t.ToString("dd/MM/yyyy");
                    layFechaHasta.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));
                }).Show(Activity.SupportFragmentManager, DatePickerFragment.TAG);
            };

            imgRefrescar.Click += ImgRefrescar_Click;

            // An empty list and adapter exist before any query, because RefrescarLista and
            // MostrarFiltrosAvanzados both call _adapter.SetLista.
            _lista = new List<CVenta>();
            tvInfo.Text = "";

            _adapter = new ConsultaVentaAdapter(inflater, _lista);
            lvVentas = view.FindViewById<ListView>(Resource.Id.lvVentas);
            lvVentas.Adapter = _adapter;

            // The first load shows the current week.
            _tipo = "S";
            RefrescarLista();

            return view;
        }

        private void ImgRefrescar_Click(object sender, EventArgs e) {
            // Both dates must be set. fechaHasta is normally filled by MostrarFiltrosAvanzados
            // already.
            if (!fechaDesde.HasValue) {
                MainActivity.Main.Alert("Aviso", "Seleccione la fecha inicial.");
                return;
            }
            if (!fechaHasta.HasValue) {
                MainActivity.Main.Alert("Aviso", "Seleccione la fecha final.");
                return;
            }
            RefrescarLista();

        }

        /// <summary>
        /// async void, so callers cannot await it. Overlapping calls each show their own wait
        /// dialog, and whichever finishes last sets the list.
        /// </summary>
        private async void RefrescarLista() {
            WaitDialog pd = new WaitDialog(Activity, "Refrescando", "Por favor espere...");
            pd.Show();

            GenericListCallResult<CVenta> result = null;
            try {
                // 0 is sent for a date that is not set. A set date becomes its yyyyMMdd digits as
                // an integer, so a later date is always a larger number.
                int desde = 0;
                int hasta = 0;
                if(fechaDesde.HasValue) {
                    desde = Convert.ToInt32(fechaDesde.Value.ToString("yyyyMMdd"));
                }
                if (fechaHasta.HasValue) {
                    hasta = Convert.ToInt32(fechaHasta.Value.ToString("yyyyMMdd"));
                }

                result = await App.Srv.GetVentasVendedor(_tipo, desde, hasta);
            }
            catch (BusinessException ex) {
                MainActivity.Main.Alert("Aviso", ex.Message);
                return;
            }
            catch (Exception ex) {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
                return;
            }
            finally {
                // The catch blocks run first, so their alert is raised while the wait dialog is
                // still up. It is hidden on every path.
                pd.Hide();
            }

            // Only a successful result replaces _lista and the adapter's data.
            if (result.Ok) {
                _lista = result.Lista;
                _adapter.SetLista(_lista);

            }
            else {
                // On failure the previous list, title, count and total stay as they were.
                MainActivity.Main.Alert("Aviso", result.Message);
                return;
            }

            if (_tipo == "D") {
                tvTitulo.Text = "Ventas del Día";
            }
            if (_tipo == "S") {
                tvTitulo.Text = "Ventas de la Semana";
            }
            if (_tipo == "M") {
                tvTitulo.Text = "Ventas del Mes";
            }
            if (_tipo == "F") {
                // Both dates are formatted with the current culture's short date pattern, not the
                // fixed dd/MM/yyyy used in the date boxes.
                tvTitulo.Text = $"Ventas del {fechaDesde:d} al {fechaHasta:d}";
            }

            if (_lista.Count == 0) {
                tvInfo.Text = "No hay ventas registradas.";
            } else {
                // For example, 12 sales read "12 pedidos facturados."
                tvInfo.Text = $"{_lista.Count:N0} pedidos facturados.";
            }

            // Sum of an empty list is 0, which N2 shows as zero with two decimals.
            decimal total = _lista.Sum(x => x.Total);
            tvTotal.Text = total.ToString("N2");

            layInfoConsulta.Visibility = ViewStates.Visible;
            // Hides the range panel after a successful query, including a range query started from
            // the refresh button.
            layFiltroFechas.Visibility = ViewStates.Gone;
        }

        private async void Imprimir() {
            // Checks the list currently shown. It is empty right after choosing "F", until the
            // range query returns.
            if (_lista.Count == 0) {
                MainActivity.Main.Alert("Aviso", "No hay registros para imprimir");
                return;
            }

            try {
                // Prints on a pool thread. Exceptions from ImprimirVentasRAW come back through the
                // await to the catch blocks below.
                await Task.Run(() => {
                    Helpers.Utils.ImprimirVentasRAW(_tipo, _lista);
                });

                MainActivity.Main.Alert("Aviso", "El listado ha sido enviado a la impresora.");
            }
            catch (BusinessException ex) {
                MainActivity.Main.Alert("Advertencia", ex.Message);
            }
            catch (Exception ex) {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
            }
        }
    }
}
