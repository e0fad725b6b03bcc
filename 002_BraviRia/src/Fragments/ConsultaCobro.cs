/*
 * Shows the collector's receipts and payments in two tabs. Each tab has its own list, count label
 * and total. The options menu chooses a period of day, week or month, which refreshes at once, or
 * a custom date range, which refreshes only when the refresh image is pressed. RefrescarLista asks
 * App.Srv for both lists with the period flags and the dates, then updates the adapters, labels,
 * title and totals. Imprimir sends the current title and both lists for printing. The period code,
 * the date range, the lists and the active tab are fields shared by these handlers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using MobileDataModel;
using BraviRia.Activities;
using BraviRia.Adapters;
using DorraNex;
using DorraNex.Service;

namespace BraviRia.Fragments
{
    public class ConsultaCobro : Fragment, ISelridorFragment
    {
        View view;
        private List<CCobro> _listaCobro;
        private List<CFormaPago> _listaPagos;
        /// <summary>
        /// Holds one of "D", "S", "M" or "F". It is set to "S" when the view is created and changed
        /// by the options menu.
        /// </summary>
        private string _tipo;
        /// <summary>
        /// Holds "COBRO" or "PAGOS". It guards the tab switch methods and drives getCurrentColor.
        /// </summary>
        private string currentTab = "COBRO";
        private TextView tvTitulo;

        //Recibos
        private ConsultaCobroReciboAdapter _adapterRecibos;
        private ListView listViewRecibos;
        private TextView tvTotalRecibos;

        //Pagos
        private ConsultaCobroPagoAdapter _adapterPagos;
        private ListView listViewPagos;
        private TextView tvTotalPagos;

        private LinearLayout layInfoConsulta, layFiltroFechas, layFechaDesde, layFechaHasta;
        private TextView tvFechaDesde, tvFechaHasta;
        private ImageButton imgRefrescar;
        /// <summary>
        /// The dates are kept in fields, so they survive view recreation; only Inicializar clears
        /// them.
        /// </summary>
        private DateTime? fechaDesde = null;
        private DateTime? fechaHasta = null;
        private IMenu _menu;

        //fields nuevos
        private LinearLayout tabRecibos;
        private LinearLayout tabPagos;
        private TextView txtLabelRecibos;
        private TextView txtLabelPagos;
        private LinearLayout indicadorRecibos;
        private LinearLayout indicadorPagos;
        private LinearLayout layPanelRecibos;
        private LinearLayout layPanelPagos;

        /// <summary>
        /// Taken from the receipts indicator's initial background and moved to whichever indicator
        /// belongs to the active tab.
        /// </summary>
        private Drawable colorActivo;

        public bool RequiereAutenticacion => false;
        /// <summary>
        /// This screen declares that configuration and synchronisation must be complete before it
        /// is shown.
        /// </summary>
        public bool RequiereConfig => true;
        public bool RequiereSyncro => true;

        public int TitleId => Resource.String.title_consultaCobro;

        public async Task<bool> Inicializar()
        {
            // One awaited background step runs before the stored date range is cleared.
            await Task.Run(() => Thread.Sleep(1));

            fechaDesde = null;
            fechaHasta = null;

            return true;
        }

        public bool OnBackPressed()
        {
            return true;
        }

        private void TabPagos_Click(object sender, EventArgs e)
        {
            MostrarTabPagos();
        }

        private void TabCobros_Click(object sender, EventArgs e)
        {
            MostrarTabCobros();
        }

        /// <summary>
        /// Returns the active tab label's colours, or null for an unknown tab. Both switch methods
        /// call it before updating currentTab, so it always returns the colour of the tab being
        /// left.
        /// </summary>
        private ColorStateList getCurrentColor()
        {
            switch (currentTab)
            {
                case "COBRO":
                    return txtLabelRecibos.TextColors;
                case "PAGOS":
                    return txtLabelPagos.TextColors;
            }
            return null;
        }

        private void MostrarTabCobros()
        {
            if (currentTab == "COBRO") return;

            // The indicator background moves to the receipts tab.
            indicadorRecibos.Background = colorActivo;
            indicadorPagos.Background = null;


            // The active tab's colour is read before the labels change, and the two colours are
            // swapped. Nothing changes if the receipts tab is already active.
            var currentColor = txtLabelRecibos.TextColors;

            txtLabelRecibos.SetTextColor(getCurrentColor());
            txtLabelRecibos.SetTypeface(null, TypefaceStyle.Bold);
            txtLabelPagos.SetTextColor(currentColor);
            txtLabelPagos.SetTypeface(null, TypefaceStyle.Normal);

            layPanelRecibos.Visibility = ViewStates.Visible;
            layPanelPagos.Visibility = ViewStates.Gone;

            // currentTab is updated last, because getCurrentColor must still see the previous tab
            // during the swap.
            currentTab = "COBRO";
        }

        /// <summary>
        /// Mirrors MostrarTabCobros. For example, if receipts are active with colour A and payments
        /// show colour B, payments become A and receipts become B.
        /// </summary>
        private void MostrarTabPagos()
        {
            if (currentTab == "PAGOS") return;

            // The indicator background moves to the payments tab.
            indicadorPagos.Background = colorActivo;
            indicadorRecibos.Background = null;

            var currentColor = txtLabelPagos.TextColors;

            txtLabelPagos.SetTextColor(getCurrentColor());
            txtLabelPagos.SetTypeface(null, TypefaceStyle.Bold);
            txtLabelRecibos.SetTextColor(currentColor);
            txtLabelRecibos.SetTypeface(null, TypefaceStyle.Normal);

            layPanelPagos.Visibility = ViewStates.Visible;
            layPanelRecibos.Visibility = ViewStates.Gone;

            currentTab = "PAGOS";
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.consulta_cobro_menu, menu);
            _menu = menu;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Each period option hides the date filter and reloads at once.
                case Resource.Id.action_cobro_dia:
                    layFiltroFechas.Visibility = ViewStates.Gone;

                    _tipo = "D";
                    RefrescarLista();
                    return true;
                case Resource.Id.action_cobro_semana:
                    layFiltroFechas.Visibility = ViewStates.Gone;

                    _tipo = "S";
                    RefrescarLista();
                    return true;
                case Resource.Id.action_cobro_mes:
                    layFiltroFechas.Visibility = ViewStates.Gone;

                    _tipo = "M";
                    RefrescarLista();
                    return true;
                case Resource.Id.action_imprimir:
                    Imprimir();
                    return true;
                case Resource.Id.action_cobro_filtrosAvanzados:
                    _tipo = "F"; //Activa el filtro de Fechas
                    // Unlike the period options, this does not reload; the refresh image starts
                    // the query.
                    MostrarFiltrosAvanzados();
                    return true;
                default:
                    return false; // Not processed
            }
        }

        /// <summary>
        /// Muestra el panel de seleccion de Fechas
        /// </summary>
        private void MostrarFiltrosAvanzados()
        {
            _listaCobro = new List<CCobro>();
            _adapterRecibos.SetLista(_listaCobro);  //solo si filtra por fechas se limpia el resultado obtenido anteriormente
            _listaPagos = new List<CFormaPago>();
            _adapterPagos.SetLista(_listaPagos);

            layFiltroFechas.Visibility = ViewStates.Visible;
            if (!fechaDesde.HasValue)
            {
                //Marca en naranja la fecha pq no aun no le ha dado click
                layFechaDesde.SetBackgroundColor(Color.ParseColor("#FFFFA500"));
                tvFechaDesde.Text = "DESDE";
            }

            if (!fechaHasta.HasValue)
            {
                //Por defecto la fecha final es hoy
                fechaHasta = DateTime.Now;
                tvFechaHasta.Text = fechaHasta.Value.ToString("dd/MM/yyyy");
                layFechaHasta.SetBackgroundColor(Resources.GetColor(Resource.Color.lightGrey));
            }
            // The results panel stays hidden until the next successful RefrescarLista.
            layInfoConsulta.Visibility = ViewStates.Gone;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // HasOptionsMenu is set so that OnCreateOptionsMenu and OnOptionsItemSelected are
            // called for this fragment.
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.fragment_consulta_cobro, null);

            layInfoConsulta = view.FindViewById<LinearLayout>(Resource.Id.layInfoConsultaCobro);
            tvTitulo = view.FindViewById<TextView>(Resource.Id.tvConsultaCobroTitulo);
            tvTotalRecibos = view.FindViewById<TextView>(Resource.Id.tvTotalConsultaCobroRecibos);
            tvTotalPagos = view.FindViewById<TextView>(Resource.Id.tvTotalConsultaCobroPagos);
            layInfoConsulta.Visibility = ViewStates.Gone;

            layFiltroFechas = view.FindViewById<LinearLayout>(Resource.Id.layFiltroFechasCobro);
            layFechaDesde = view.FindViewById<LinearLayout>(Resource.Id.layCobroConsultaFechaDesde);
            layFechaHasta = view.FindViewById<LinearLayout>(Resource.Id.layCobroConsultaFechaHasta);
            tvFechaDesde = view.FindViewById<TextView>(Resource.Id.tvCobroConsultaFechaDesde);
            tvFechaHasta = view.FindViewById<TextView>(Resource.Id.tvCobroConsultaFechaHasta);
            imgRefrescar = view.FindViewById<ImageButton>(Resource.Id.imgCobroConsultaRefrescar);
            layFiltroFechas.Visibility = ViewStates.Gone;
            // The labels are cleared and then refilled from the kept dates, so a recreated view
            // shows the previous range.
            tvFechaDesde.Text = "";
            tvFechaHasta.Text = "";
            if (fechaDesde.HasValue) { tvFechaDesde.Text = fechaDesde.Value.ToString("dd/MM/yyyy"); }
            if (fechaHasta.HasValue) { tvFechaHasta.Text = fechaHasta.Value.ToString("dd/MM/yyyy"); }

            layFechaDesde.Click += delegate
            {
                // The picker opens on the current start date. Choosing a date stores it, shows it
                // as dd/MM/yyyy and replaces the orange mark with grey.
                var frag = DatePickerFragment.NewInstance(fechaDesde, new Action<DateTime>(t =>
                {
                    fechaDesde = t;
                    tvFechaDesde.Text = t.ToString("dd/MM/yyyy");
                    layFechaDesde.SetBackgroundColor(Resources.GetColor(Resource.Color.lightGrey));
                }));
                frag.Show(Activity.SupportFragmentManager, DatePickerFragment.TAG);
            };
            layFechaHasta.Click += delegate
            {
                var frag = DatePickerFragment.NewInstance(fechaHasta, new Action<DateTime>(t =>
                {
                    fechaHasta = t;
                    tvFechaHasta.Text = t.ToString("dd/MM/yyyy");
                    layFechaHasta.SetBackgroundColor(Resources.GetColor(Resource.Color.lightGrey));
                }));
                frag.Show(Activity.SupportFragmentManager, DatePickerFragment.TAG);
            };

            imgRefrescar.Click += ImgRefrescar_Click;

            tabRecibos = view.FindViewById<LinearLayout>(Resource.Id.tabCobros);
            tabPagos = view.FindViewById<LinearLayout>(Resource.Id.tabPagos);

            txtLabelRecibos = view.FindViewById<TextView>(Resource.Id.txtLabelCobros);
            txtLabelPagos = view.FindViewById<TextView>(Resource.Id.txtLabelPagos);

            indicadorRecibos = view.FindViewById<LinearLayout>(Resource.Id.indDetalle);
            indicadorPagos = view.FindViewById<LinearLayout>(Resource.Id.indCabecera);

            layPanelRecibos = view.FindViewById<LinearLayout>(Resource.Id.listViewRecibos);
            layPanelPagos = view.FindViewById<LinearLayout>(Resource.Id.listViewPagos);

            // A height of -1 is MATCH_PARENT, so each panel fills its container.
            layPanelRecibos.LayoutParameters.Height = -1;
            layPanelPagos.LayoutParameters.Height = -1;

            layPanelPagos.Visibility = ViewStates.Gone;
            currentTab = "COBRO";

            // Captured before any tab switch, while the receipts indicator still has its layout
            // background.
            colorActivo = indicadorRecibos.Background;

            tabRecibos.Click += TabCobros_Click;
            tabPagos.Click += TabPagos_Click;
           
            //Recibos
            _listaCobro = new List<CCobro>();
            _listaPagos = new List<CFormaPago>();
            _adapterRecibos = new ConsultaCobroReciboAdapter(inflater, _listaCobro);
            listViewRecibos = view.FindViewById<ListView>(Resource.Id.listConsultaCobro);
            listViewRecibos.Adapter = _adapterRecibos;
            //Pagos
            _adapterPagos = new ConsultaCobroPagoAdapter(inflater, _listaPagos);
            listViewPagos = view.FindViewById<ListView>(Resource.Id.listConsultaPagos);
            listViewPagos.Adapter = _adapterPagos; ;
            // Every view creation starts with an automatic weekly query.
            _tipo = "S";
            RefrescarLista();

            return view;
        }

        private void ImgRefrescar_Click(object sender, EventArgs e)
        {
            // Both ends of the range must be chosen before a refresh.
            if (!fechaDesde.HasValue) { MainActivity.Main.Alert("Aviso", "Seleccione la fecha inicial."); return; }
            if (!fechaHasta.HasValue) { MainActivity.Main.Alert("Aviso", "Seleccione la fecha final."); return; }
            RefrescarLista();
        }

        /// <summary>
        /// RefrescarLista is async void and shows a wait dialog. It fetches receipts and then
        /// payments, and updates the screen only when both calls succeed.
        /// </summary>
        private async void RefrescarLista()
        {
            var pd = new Helpers.WaitDialog(Activity, "Refrescando", "Por favor espere...");
            pd.Show();

            GenericListCallResult<CFormaPago> pagos = null;
            GenericListCallResult<CCobro> respRecibos = null;
            try
            {
                var fi = 0;
                var ff = 0;
                // Each set date becomes an eight-digit yyyyMMdd integer; an unset date is sent as
                // 0.
                if (fechaDesde.HasValue) { fi = Convert.ToInt32(fechaDesde.Value.ToString("yyyyMMdd")); }
                if (fechaHasta.HasValue) { ff = Convert.ToInt32(fechaHasta.Value.ToString("yyyyMMdd")); }

                //recibos
                respRecibos = await App.Srv.GetCobroColector(_tipo == "D", _tipo == "S", _tipo == "M", fi, ff);

                // A failed reply becomes a BusinessException shown as "Aviso". Payments are
                // requested only after receipts succeed.
                if (!respRecibos.Ok) { throw new BusinessException(respRecibos.Message); }

                //pagos
                 pagos = await App.Srv.GetPagosColector(_tipo == "D", _tipo == "S", _tipo == "M", fi, ff);
                if (!pagos.Ok){ throw new BusinessException(pagos.Message); }
            }
            catch (BusinessException be)
            {
                MainActivity.Main.Alert("Aviso", be.Message);
                return;
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
                return;
            }
            finally
            {
                // The wait dialog is hidden on every path. The code after this block runs only
                // when both calls succeeded, so both results are non-null there.
                pd.Hide();
            }

            //asignado a recibos se le asigna el objeto _listaCobro
            _listaCobro = respRecibos.Lista;
            _adapterRecibos.SetLista(_listaCobro);

            txtLabelRecibos.Text = "RECIBOS";
            // The count appears only when the list is not empty; for example, 3 receipts give
            // "RECIBOS (3)".
            if (_listaCobro.Count > 0) txtLabelRecibos.Text = $"RECIBOS ({_listaCobro.Count})";

            //Asignando a pagos le pasamos el objeto _listaPagos
            _listaPagos = pagos.Lista;
            _adapterPagos.SetLista(_listaPagos);

            txtLabelPagos.Text = "PAGOS";
            if (_listaPagos.Count > 0) txtLabelPagos.Text = $"PAGOS ({_listaPagos.Count})";

            //titulo vista
            if (_tipo == "D") tvTitulo.Text = "Cobro del Día";
            if (_tipo == "S") tvTitulo.Text = "Cobro de la Semana";
            if (_tipo == "M") tvTitulo.Text = "Cobro del Mes";
            // For a custom range the title uses the current culture's short date format for both
            // dates.
            if (_tipo == "F") tvTitulo.Text = $"Cobro del {fechaDesde:d} al {fechaHasta:d}";

            //Total de los recibos
            var montoTotal = _listaCobro.Sum(x => x.TotalRecibo);
            // N2 with the invariant culture uses a comma thousands separator and two decimals, so
            // 1234.5 shows as "1,234.50".
            tvTotalRecibos.Text = $"TOTAL: {montoTotal.ToString("N2", CultureInfo.InvariantCulture)}";
            //Total de los pagos
            montoTotal = _listaPagos.Sum(x => x.MontoNacional);
            tvTotalPagos.Text = $"TOTAL: {montoTotal.ToString("N2", CultureInfo.InvariantCulture)}";

            // After a successful load the totals panel is shown and the date filter is hidden.
            layInfoConsulta.Visibility = ViewStates.Visible;
            layFiltroFechas.Visibility = ViewStates.Gone;
        }

        private async void Imprimir()
        {
            // Printing needs at least one receipt or payment in the lists.
            if (_listaCobro.Count + _listaPagos.Count == 0) { MainActivity.Main.Alert("Aviso", "No hay registros para imprimir"); return; }

            try
            {
                //Codigo para imprimir
                await Task.Run(() =>
                {
                    Helpers.Utils.ImprimirCobrosRAW(tvTitulo.Text, _listaCobro, _listaPagos); 
                });
                MainActivity.Main.Alert("Aviso", "El listado ha sido enviado a la impresora.");
            }
            catch (BusinessException be)
            {
                MainActivity.Main.Alert("Advertencia", be.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
            }
        }
    }
}
