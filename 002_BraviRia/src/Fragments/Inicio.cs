/*
 * Builds the app's home screen. When the view is created, it reads the stored settings and shows
 * either a card that leads to the sync screen or three summary cards for orders, receipts and
 * returns. Each summary method loads every row of its local table and groups the rows by their
 * CodEstado status string. It writes a count and an amount for each group into paired text views
 * and draws two donut charts, one for amounts and one for counts. The refresh icons first check
 * that the server can be reached, then call a view model and redraw from the local table. All the
 * text view fields must be looked up before the summary methods run, because those methods write
 * into them and into the inflated `view`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using DorraNex.Database;
using Color = OxyPlot.OxyColor;
using OxyPlot.Series;
using OxyPlot;
using OxyPlot.Xamarin.Android;
using Android.Widget;
using String = System.String;
using MobileDataModel.DTO;
using DorraNex.ViewModel;
using AndroidX.CardView.Widget;
using DorraNex.BL;
using Android.Content;
using System.Threading;
using AndroidX.DrawerLayout.Widget;
using System.Globalization;
using BraviRia.Helpers;
using BraviRia.Activities;
using App = DorraNex.App;

namespace BraviRia.Fragments
{
    /// <summary>
    /// Home fragment shown through MainActivity.Main. The ISelridorFragment members are fixed: the
    /// title resource, three requirement flags that are all false, and OnBackPressed, which always
    /// returns true.
    /// </summary>
    public class Inicio : Fragment, ISelridorFragment
    {
        /// <summary>
        /// Root view inflated in OnCreateView. The three summary methods look up their PlotViews
        /// from it, so they can only run after inflation.
        /// </summary>
        Android.Views.View view;
        private TextView tvWelcome;
        private LinearLayout layAlertaSincro;
        private TextView tvAlertaSincro;

        /// <summary>
        /// Cards that are all hidden at first. Exactly one of two outcomes follows: the sync card
        /// is shown, or the three summary cards are shown.
        /// </summary>
        private CardView card_sincro;
        private CardView card_pedidos, card_recibos, card_devoluciones;

        private Button btn_sincronizar;
        #region Plots

        #region Pedidos
        /// <summary>
        /// Order-details container. It stays hidden while the order figures are first filled in and
        /// is made visible after RefrescarGrafico returns.
        /// </summary>
        private LinearLayout laySiHayPedidos;
        /// <summary>
        /// Each Cant/Mto pair holds the count and the amount of one order status group. TT shows
        /// the sum of all six groups. TTR shows the sum without the rejected group and the
        /// cancelled group.
        /// </summary>
        TextView tvCantEL      , tvMtoEL;
        TextView tvCantEA      , tvMtoEA;
        TextView tvCantAP      , tvMtoAP;
        TextView tvCantRE      , tvMtoRE;
        TextView tvCantAN      , tvMtoAN;
        TextView tvCantFA      , tvMtoFA;
        TextView tvCantTT      , tvMtoTT, tvCantTTR, tvMtoTTR;
        ImageView imgPedidos, imgVentas, imgRefreshPedidos;
        PlotView pview, plot_view_cant;
        /// <summary>
        /// Snapshot of the whole SfaPedido table. It is replaced on every redraw.
        /// </summary>
        List<SfaPedido> _pedidos;
        #endregion

        #region Recibos
        /// <summary>
        /// Count and amount pairs for the four receipt status groups, plus their total (TT).
        /// </summary>
        TextView tvCantEL_R    , tvMtoEL_R;
        TextView tvCantPO_R    , tvMtoPO_R;
        TextView tvCantPA_R    , tvMtoPA_R;
        TextView tvCantAN_R    , tvMtoAN_R;
        TextView tvCantTT_R    , tvMtoTT_R;
        ImageView imgRecibos, imgCartera, imgRefreshRecibos;
        PlotView plot_view_r, plot_view_cant_r;
        List<SccReciboColector> _recibos;
        #endregion

        #region Devoluciones
        /// <summary>
        /// Count and amount pairs for the three return status groups, plus their total (TT).
        /// </summary>
        TextView tvCantRE_D, tvMtoRE_D;
        TextView tvCantPR_D, tvMtoPR_D;
        TextView tvCantEN_D, tvMtoEN_D;
        TextView tvCantTT_D, tvMtoTT_D;
        ImageView imgDevoluciones, imgRefreshDevs;
        PlotView plot_view_dev, plot_view_cant_dev;
        List<SivDevolucion> _devoluciones;
        #endregion

        #endregion

        /// <summary>
        /// Labels that sit beside the charts. Each is shown only when the sum it labels is greater
        /// than zero, so an all-zero chart has no label.
        /// </summary>
        private TextView tvMPed, tvCPed;
        private TextView tvMRec, tvCRec;
        private TextView tvMDev, tvCDev;

        /// <summary>
        /// Does no real setup. It awaits a 1 ms sleep on a pool thread and then returns true.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() =>
            {
                Thread.Sleep(1);
            });
            return true;
        }

        public int TitleId => Resource.String.txt_inicio;

        public bool RequiereConfig => false;

        public bool RequiereSyncro => false;

        public bool RequiereAutenticacion => false;

        public bool OnBackPressed() => true;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflating with a null parent means the layout root is not attached here. The
            // fragment framework attaches the returned view.
            view = inflater.Inflate(Resource.Layout.fragment_inicio, null);

            tvWelcome = view.FindViewById<TextView>(Resource.Id.tvWelcome);
            tvWelcome.Text = string.Format(
                "Bienvenido a Selridor {0}", GarmeVan.Helpers.App.AppVersion);
            // The sync alert bar starts hidden. Only the stale-sync check further down can show
            // it.
            layAlertaSincro = view.FindViewById<LinearLayout>(Resource.Id.layAlertaSincro);
            layAlertaSincro.Visibility = ViewStates.Gone;

            card_sincro          = view.FindViewById<CardView>(Resource.Id.card_sincro);
            card_pedidos         = view.FindViewById<CardView>(Resource.Id.card_pedidos);
            card_recibos         = view.FindViewById<CardView>(Resource.Id.card_recibos);
            card_devoluciones    = view.FindViewById<CardView>(Resource.Id.card_devoluciones);

            btn_sincronizar = view.FindViewById<Button>(Resource.Id.btn_sincronizar);

            // Settings may be null. In that case neither the sync card nor the stale alert is
            // shown, and the dashboard path below runs.
            var config = SettingsBL.GetSettings();
            card_sincro.Visibility = ViewStates.Gone;

            card_pedidos.Visibility = ViewStates.Gone;
            card_recibos.Visibility = ViewStates.Gone;
            card_devoluciones.Visibility = ViewStates.Gone;

            // A settings record with no UltFechaSync means no sync has ever finished. The sync
            // card is shown, and its button is wired only in this case.
            if (config != null)
                if (!config.UltFechaSync.HasValue)
                {
                    card_sincro.Visibility = ViewStates.Visible;
                    btn_sincronizar.Click += Btn_sincronizar_Click;
                }

            /* VALIDAR FECHA DE SINCRONIZACION */
            if (config != null)
                if (config.UltFechaSync.HasValue)
                {
                    var resultDate = config.UltFechaSync.Value;
                    // The date is measured against DateTime.Today, which is midnight, so any time
                    // of day on the sync date shortens the gap. For example, a sync three days ago
                    // at 10:00 gives 2 days 14 hours, so Days is 2 and the alert reads "más de 2
                    // días". A sync yesterday at 10:00 gives 0 days, so no alert appears.
                    var diff = DateTime.Today.Subtract(resultDate);

                    // The alert needs at least two whole days. tvAlertaSincro is only looked up
                    // inside this branch.
                    if (diff.Days > 1)
                    {
                        layAlertaSincro.Visibility = ViewStates.Visible;
                        tvAlertaSincro = view.FindViewById<TextView>(Resource.Id.tvAlertaSincro);
                        tvAlertaSincro.Text = $"Catálogos con más de {diff.Days} días sin sincronizar";
                    }
                }

            // The dashboard is built only when the sync card stayed hidden, that is when a sync
            // date exists or settings are null.
            if (card_sincro.Visibility == ViewStates.Gone)
            {
                card_pedidos.Visibility = ViewStates.Visible;
                laySiHayPedidos = view.FindViewById<LinearLayout>(Resource.Id.laySiHayPedidos);
                laySiHayPedidos.Visibility = ViewStates.Gone;

                tvCantEL        = view.FindViewById<TextView>(Resource.Id.tvCantEL);
                tvMtoEL         = view.FindViewById<TextView>(Resource.Id.tvMtoEL);

                tvCantEA        = view.FindViewById<TextView>(Resource.Id.tvCantEA);
                tvMtoEA         = view.FindViewById<TextView>(Resource.Id.tvMtoEA);

                tvCantAP        = view.FindViewById<TextView>(Resource.Id.tvCantAP);
                tvMtoAP         = view.FindViewById<TextView>(Resource.Id.tvMtoAP);

                tvCantRE        = view.FindViewById<TextView>(Resource.Id.tvCantRE);
                tvMtoRE         = view.FindViewById<TextView>(Resource.Id.tvMtoRE);

                tvCantAN        = view.FindViewById<TextView>(Resource.Id.tvCantAN);
                tvMtoAN         = view.FindViewById<TextView>(Resource.Id.tvMtoAN);

                tvCantFA        = view.FindViewById<TextView>(Resource.Id.tvCantFA);
                tvMtoFA         = view.FindViewById<TextView>(Resource.Id.tvMtoFA);

                tvCantTT        = view.FindViewById<TextView>(Resource.Id.tvCantTT);
                tvMtoTT         = view.FindViewById<TextView>(Resource.Id.tvMtoTT);
                tvCantTTR       = view.FindViewById<TextView>(Resource.Id.tvCantTTR);
                tvMtoTTR        = view.FindViewById<TextView>(Resource.Id.tvMtoTTR);

                // The chart labels for all three cards are looked up here, before any summary
                // method runs. RefrescarGraficoRecibos and RefrescarGraficoDevoluciones use
                // tvMRec/tvCRec and tvMDev/tvCDev, and a later lookup would leave those fields
                // null.
                tvMPed          = view.FindViewById<TextView>(Resource.Id.tvMPed);
                tvCPed          = view.FindViewById<TextView>(Resource.Id.tvCPed);

                tvMRec          = view.FindViewById<TextView>(Resource.Id.tvMRec);
                tvCRec          = view.FindViewById<TextView>(Resource.Id.tvCRec);

                tvMDev          = view.FindViewById<TextView>(Resource.Id.tvMDev);
                tvCDev          = view.FindViewById<TextView>(Resource.Id.tvCDev);

                // Must come after every order text view above is assigned, because the method
                // writes into all of them.
                RefrescarGrafico();

                laySiHayPedidos.Visibility = ViewStates.Visible;

                imgPedidos      = view.FindViewById<ImageView>(Resource.Id.imgPedidos);
                imgPedidos.Click += ImgPedidos_Click;

                // The order refresh icon reloads pending orders through PedidoListadoVM and then
                // redraws this card.
                imgRefreshPedidos = view.FindViewById<ImageView>(Resource.Id.imgRefreshPedidos);
                imgRefreshPedidos.Click += ImgRefreshPedidos_Click;

                imgVentas = view.FindViewById<ImageView>(Resource.Id.imgVentas);
                imgVentas.Click += ImgVentas_Click;

                card_recibos.Visibility = ViewStates.Visible;

                tvCantEL_R      = view.FindViewById<TextView>(Resource.Id.tvCantEL_R);
                tvMtoEL_R       = view.FindViewById<TextView>(Resource.Id.tvMtoEL_R);

                tvCantPO_R      = view.FindViewById<TextView>(Resource.Id.tvCantPO_R);
                tvMtoPO_R       = view.FindViewById<TextView>(Resource.Id.tvMtoPO_R);

                tvCantPA_R      = view.FindViewById<TextView>(Resource.Id.tvCantPA_R);
                tvMtoPA_R       = view.FindViewById<TextView>(Resource.Id.tvMtoPA_R);

                tvCantAN_R      = view.FindViewById<TextView>(Resource.Id.tvCantAN_R);
                tvMtoAN_R       = view.FindViewById<TextView>(Resource.Id.tvMtoAN_R);

                tvCantTT_R      = view.FindViewById<TextView>(Resource.Id.tvCantTT_R);
                tvMtoTT_R       = view.FindViewById<TextView>(Resource.Id.tvMtoTT_R);

                // Runs after the receipt text views are assigned for the same reason as the order
                // card.
                RefrescarGraficoRecibos();

                imgRecibos  = view.FindViewById<ImageView>(Resource.Id.imgRecibos);
                imgRecibos.Click += ImgRecibos_Click;

                imgRefreshRecibos = view.FindViewById<ImageView>(Resource.Id.imgRefreshRecibos);
                imgRefreshRecibos.Click += ImgRefreshRecibos_Click;

                imgCartera  = view.FindViewById<ImageView>(Resource.Id.imgCartera);
                imgCartera.Click += ImgCartera_Click;

                card_devoluciones.Visibility = ViewStates.Visible;

                tvCantRE_D      = view.FindViewById<TextView>(Resource.Id.tvCantRE_D);
                tvMtoRE_D       = view.FindViewById<TextView>(Resource.Id.tvMtoRE_D);

                tvCantPR_D      = view.FindViewById<TextView>(Resource.Id.tvCantPR_D);
                tvMtoPR_D       = view.FindViewById<TextView>(Resource.Id.tvMtoPR_D);

                tvCantEN_D      = view.FindViewById<TextView>(Resource.Id.tvCantEN_D);
                tvMtoEN_D       = view.FindViewById<TextView>(Resource.Id.tvMtoEN_D);

                tvCantTT_D      = view.FindViewById<TextView>(Resource.Id.tvCantTT_D);
                tvMtoTT_D       = view.FindViewById<TextView>(Resource.Id.tvMtoTT_D);

                imgDevoluciones = view.FindViewById<ImageView>(Resource.Id.imgDevoluciones);
                imgRefreshDevs = view.FindViewById<ImageView>(Resource.Id.imgRefreshDevs);
                // The returns refresh icon is hidden and gets no click handler, so the returns
                // card is only redrawn when the view is recreated.
                imgRefreshDevs.Visibility = ViewStates.Gone;

                // Opens the Devoluciones screen directly, without the server availability check
                // that the sales and collection icons perform.
                imgDevoluciones.Click += async (object sender, EventArgs e) => await MainActivity.Main.ShowFragment<Devoluciones>();

                // Draws the returns card last. It depends on tvMDev and tvCDev, which were looked
                // up earlier.
                RefrescarGraficoDevoluciones();
            }

            return view;
        }

        /// <summary>
        /// Summarises every SivDevolucion row into three groups, REGISTRADA, PREREGISTRADA and
        /// ENVIADA, in that order. That order must match the slice order in ChartDevoluciones. A
        /// row with any other status falls into no group, so the total shows the sum of the three
        /// groups and not the table's row count.
        /// </summary>
        private void RefrescarGraficoDevoluciones()
        {
            _devoluciones = App.Db.Table<SivDevolucion>()
                .ToList();

            decimal _mto = 0;
            decimal _cant = 0;

            var _tmtos = new List<decimal>();
            var _tcants = new List<decimal>();

            // The count goes into a decimal so that counts and amounts share one List<decimal> and
            // one chart builder.
            _cant = _devoluciones.Where(x => x.CodEstado == "REGISTRADA").Count();
            _mto = _devoluciones.Where(x => x.CodEstado == "REGISTRADA").Sum(x => x.Total);
            _tmtos.Add(_mto);
            _tcants.Add(_cant);

            tvCantRE_D.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoRE_D.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            _cant = _devoluciones.Where(x => x.CodEstado == "PREREGISTRADA").Count();
            _mto = _devoluciones.Where(x => x.CodEstado == "PREREGISTRADA").Sum(x => x.Total);
            _tmtos.Add(_mto);
            _tcants.Add(_cant);

            tvCantPR_D.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoPR_D.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            _cant = _devoluciones.Where(x => x.CodEstado == "ENVIADA").Count();
            _mto = _devoluciones.Where(x => x.CodEstado == "ENVIADA").Sum(x => x.Total);
            _tmtos.Add(_mto);
            _tcants.Add(_cant);

            tvCantEN_D.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoEN_D.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            // The totals are summed from the group values collected above. For example, 2
            // registered worth 10 and 1 sent worth 5 give a count of 3 and an amount of 15.00.
            tvCantTT_D.Text = _tcants.Sum().ToString("N0", CultureInfo.InvariantCulture);
            tvMtoTT_D.Text = _tmtos.Sum().ToString("N2", CultureInfo.InvariantCulture);

            // The PlotViews are looked up again on each call through `view`, so a redraw always
            // targets the current layout.
            plot_view_dev = view.FindViewById<PlotView>(Resource.Id.plot_view_dev);
            plot_view_cant_dev = view.FindViewById<PlotView>(Resource.Id.plot_view_cant_dev);

            // Both charts use the same three group values. One weights the slices by amount and
            // the other by count.
            plot_view_dev.Model = ChartDevoluciones(_tmtos, "Montos");
            plot_view_cant_dev.Model = ChartDevoluciones(_tcants, "Cantidad");
            tvMDev.Visibility = ViewStates.Gone;
            if (_tmtos.Sum() > 0)
                tvMDev.Visibility = ViewStates.Visible;
            tvCDev.Visibility = ViewStates.Gone;
            if (_tcants.Sum() > 0)
                tvCDev.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Builds a donut chart with no legend and transparent slice text, so only the coloured
        /// ring shows. It reads valores[0] to valores[2] by index, so the list needs at least three
        /// entries, in the group order used by RefrescarGraficoDevoluciones.
        /// </summary>
        private PlotModel ChartDevoluciones(List<decimal> valores, string titulo)
        {
            var plotModel = new PlotModel
            {
                Title = null,
                IsLegendVisible = false,
                TitleFontSize = 8,
                TitleFontWeight = 500,
            };

            var pieSeries = new PieSeries
            {
                StrokeThickness = 2.0,
                InsideLabelPosition = 0.5,
                AngleSpan = 360,
                StartAngle = 0,
                TextColor = OxyColors.Transparent,
                InnerDiameter = .75

            };

            // The slice order follows the list order: index 0 is REGISTRADA, 1 is PREREGISTRADA
            // and 2 is ENVIADA. Colours are parsed from the given hex strings.
            pieSeries.Slices.Add(new PieSlice("Registrada", Convert.ToDouble(valores[0])) { IsExploded = false, Fill = OxyColor.Parse("#FF4682b4") });
            pieSeries.Slices.Add(new PieSlice("Preregistro", Convert.ToDouble(valores[1])) { IsExploded = false, Fill = OxyColor.Parse("#FFEE7600") });
            pieSeries.Slices.Add(new PieSlice("Enviada", Convert.ToDouble(valores[2])) { IsExploded = false, Fill = OxyColor.Parse("#FF00AA00") });

            plotModel.Series.Add(pieSeries);
            return plotModel;
        }

        /// <summary>
        /// Summarises every SccReciboColector row by TotalRecibo into four groups: REGISTRADO,
        /// PAGADO_OFFLINE, PAGADO and ANULADO. That order matches the slices in ChartRecibos. Rows
        /// with other statuses are left out of every figure, including the total.
        /// </summary>
        private void RefrescarGraficoRecibos()
        {
            _recibos = App.Db.Table<SccReciboColector>()
                .ToList();

            decimal _mto = 0;
            decimal _cant = 0;

            var _tmtos = new List<decimal>();
            var _tcants = new List<decimal>();

            _cant = _recibos.Where(x => x.CodEstado == "REGISTRADO").Count();
            _mto = _recibos.Where(x => x.CodEstado == "REGISTRADO").Sum(x => x.TotalRecibo);
            _tmtos.Add(_mto);
            _tcants.Add(_cant);

            tvCantEL_R.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoEL_R.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            _cant = _recibos.Where(x => x.CodEstado == "PAGADO_OFFLINE").Count();
            _mto = _recibos.Where(x => x.CodEstado == "PAGADO_OFFLINE").Sum(x => x.TotalRecibo);
            _tmtos.Add(_mto);
            _tcants.Add(_cant);

            tvCantPO_R.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoPO_R.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            _cant = _recibos.Where(x => x.CodEstado == "PAGADO").Count();
            _mto = _recibos.Where(x => x.CodEstado == "PAGADO").Sum(x => x.TotalRecibo);
            _tmtos.Add(_mto);
            _tcants.Add(_cant);

            tvCantPA_R.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoPA_R.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            _cant = _recibos.Where(x => x.CodEstado == "ANULADO").Count();
            _mto = _recibos.Where(x => x.CodEstado == "ANULADO").Sum(x => x.TotalRecibo);
            _tmtos.Add(_mto);
            _tcants.Add(_cant);

            tvCantAN_R.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoAN_R.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            // These totals include the ANULADO group, unlike the order card's TTR figures.
            tvCantTT_R.Text = _tcants.Sum().ToString("N0", CultureInfo.InvariantCulture);
            tvMtoTT_R.Text = _tmtos.Sum().ToString("N2", CultureInfo.InvariantCulture);

            plot_view_r = view.FindViewById<PlotView>(Resource.Id.plot_view_r);
            plot_view_cant_r = view.FindViewById<PlotView>(Resource.Id.plot_view_cant_r);

            // The amount chart and the count chart get slices in the same order, so their colours
            // line up.
            plot_view_r.Model = ChartRecibos(_tmtos, "Montos");
            plot_view_cant_r.Model = ChartRecibos(_tcants, "Cantidad");
            tvMRec.Visibility = ViewStates.Gone;
            if (_tmtos.Sum() > 0)
                tvMRec.Visibility = ViewStates.Visible;
            tvCRec.Visibility = ViewStates.Gone;
            if (_tcants.Sum() > 0)
                tvCRec.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Opens ConsultaCobro only after IsServiceAvailable returns true. Otherwise it shows an
        /// alert and stays on this screen.
        /// </summary>
        private async void ImgCartera_Click(object sender, EventArgs e)
        {
            if (!await App.Srv.IsServiceAvailable())
            {
                MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
                return;
            }

            await MainActivity.Main.ShowFragment<ConsultaCobro>();
        }

        /// <summary>
        /// Hands off to the async void RefrescarRecibos. Any failure inside it is caught there, so
        /// this handler never sees an exception.
        /// </summary>
        private void ImgRefreshRecibos_Click(object sender, EventArgs e)
        {
            RefrescarRecibos();
        }
        /// <summary>
        /// Checks the server, then shows a wait dialog while ReciboListadoVM refreshes the
        /// receipts, redraws the receipt card from a fresh table read and reports how many receipts
        /// came back. On success the notice is shown first and the dialog is hidden in finally.
        /// </summary>
        private async void RefrescarRecibos()
        {
            if (!await App.Srv.IsServiceAvailable())
            {
                MainActivity.Main.Alert("Alerta", "No hay conexión disponible con el servidor Selridor para realizar la operación. Favor inténtelo más tarde.");
                return;
            }

            var pd = new WaitDialog(Activity, "Refrescando Recibos", "Por favor espere...");
            pd.Show();

            int _cantRefresh = 0;

            try
            {
                // The view model returns the number of refreshed receipts. That number is
                // formatted with N0 in the notice below.
                _cantRefresh = await new ReciboListadoVM().RefrescarRecibos();
                RefrescarGraficoRecibos();
                MainActivity.Main.Alert("Aviso", $"Se han refrescado {_cantRefresh:N0} recibos.");
            }
            catch (Exception ex)
            {
                // On failure the dialog is hidden before the error alert appears. The IsShowing
                // check in finally then skips a second Hide.
                pd.Hide();
                MainActivity.Main.Alert("Error", $"Error al refrescar recibos.\r\n{ex.Message}");
            }
            finally
            {
                if (pd.IsShowing)
                {
                    pd.Hide();
                }
            }
        }

        /// <summary>
        /// Opens the receipt list without a server check.
        /// </summary>
        private async void ImgRecibos_Click(object sender, EventArgs e)
        {
            await MainActivity.Main.ShowFragment<Recibos>();
        }

        /// <summary>
        /// Sales lookup opens ConsultaVentas only when the server reports it is available.
        /// </summary>
        private async void ImgVentas_Click(object sender, EventArgs e)
        {
            if (!await App.Srv.IsServiceAvailable())
            {
                MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
                return;
            }

            await MainActivity.Main.ShowFragment<ConsultaVentas>();
        }

        /// <summary>
        /// Summarises every SfaPedido row into six groups: REGISTRADO, PORVALIDAR, APROBADO,
        /// RECHAZADO, the cancelled group and the billed group. That order matches the six slices
        /// in ChartPedidos. _cantTotal and _mtoTotal are added to for only four of the groups and
        /// skip rejected and cancelled. For example, 2 registered worth 100, 1 rejected worth 50
        /// and 1 billed worth 30 give TT as 4 and 180.00, and TTR as 3 and 130.00.
        /// </summary>
        private void RefrescarGrafico()
        {
            _pedidos = App.Db.Table<SfaPedido>().ToList();

            decimal _mto = 0;
            decimal _mtoTotal = 0;

            int _cant = 0;
            int _cantTotal = 0;

            var _tmtos = new List<decimal>();
            var _tcants = new List<decimal>();

            // _cant is an int here and is widened to decimal when added to _tcants.
            _cant = _pedidos.Where(x => x.CodEstado == "REGISTRADO").Count();
            _mto = _pedidos.Where(x => x.CodEstado == "REGISTRADO").Sum(x => x.Total);
            _tmtos.Add(_mto); _tcants.Add(_cant);
            _mtoTotal += _mto; _cantTotal += _cant;

            tvCantEL.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoEL.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            _cant = _pedidos.Where(x => x.CodEstado == "PORVALIDAR").Count();
            _mto = _pedidos.Where(x => x.CodEstado == "PORVALIDAR").Sum(x => x.Total);
            _tmtos.Add(_mto); _tcants.Add(_cant);
            _mtoTotal += _mto; _cantTotal += _cant;

            tvCantEA.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoEA.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            _cant = _pedidos.Where(x => x.CodEstado == "APROBADO").Count();
            _mto = _pedidos.Where(x => x.CodEstado == "APROBADO").Sum(x => x.Total);
            _tmtos.Add(_mto); _tcants.Add(_cant);
            _mtoTotal += _mto; _cantTotal += _cant;

            tvCantAP.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoAP.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            // The rejected group goes into the chart lists and the TT sums but not into _cantTotal
            // or _mtoTotal.
            _cant = _pedidos.Where(x => x.CodEstado == "RECHAZADO").Count();
            _mto = _pedidos.Where(x => x.CodEstado == "RECHAZADO").Sum(x => x.Total);
            _tmtos.Add(_mto); _tcants.Add(_cant);

            tvCantRE.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoRE.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            // Three status codes, ANULADO, ANULADOFACT and SUSPENDIDO, are merged into one slice
            // and one row. They are also left out of the TTR subtotal.
            _cant = _pedidos.Where(x => x.CodEstado == "ANULADO" || x.CodEstado == "ANULADOFACT"  || x.CodEstado == "SUSPENDIDO").Count();
            _mto = _pedidos.Where(x => x.CodEstado == "ANULADO" || x.CodEstado == "ANULADOFACT" || x.CodEstado == "SUSPENDIDO").Sum(x => x.Total);
            _tmtos.Add(_mto); _tcants.Add(_cant);

            tvCantAN.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoAN.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            // FACTURADO and ENTREGADO share one group, and it counts toward the TTR subtotal.
            _cant = _pedidos.Where(x => x.CodEstado == "FACTURADO" || x.CodEstado == "ENTREGADO").Count();
            _mto = _pedidos.Where(x => x.CodEstado == "FACTURADO" || x.CodEstado == "ENTREGADO").Sum(x => x.Total);
            _tmtos.Add(_mto); _tcants.Add(_cant);
            _mtoTotal += _mto; _cantTotal += _cant;

            tvCantFA.Text = _cant.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoFA.Text = _mto.ToString("N2", CultureInfo.InvariantCulture);

            tvCantTT.Text = _tcants.Sum().ToString("N0", CultureInfo.InvariantCulture);
            tvMtoTT.Text = _tmtos.Sum().ToString("N2", CultureInfo.InvariantCulture);

            // TTR shows the running totals built above, which skip the rejected and cancelled
            // groups.
            tvCantTTR.Text = _cantTotal.ToString("N0", CultureInfo.InvariantCulture);
            tvMtoTTR.Text = _mtoTotal.ToString("N2", CultureInfo.InvariantCulture);

            pview = view.FindViewById<PlotView>(Resource.Id.plot_view);
            plot_view_cant = view.FindViewById<PlotView>(Resource.Id.plot_view_cant);

            pview.Model = ChartPedidos(_tmtos, "Montos");
            plot_view_cant.Model = ChartPedidos(_tcants, "Cantidad");

            tvMPed.Visibility = ViewStates.Gone;
            if (_tmtos.Sum() > 0)
                tvMPed.Visibility = ViewStates.Visible;
            tvCPed.Visibility = ViewStates.Gone;
            if (_tcants.Sum() > 0)
                tvCPed.Visibility = ViewStates.Visible;
        }

        private void ImgRefreshPedidos_Click(object sender, EventArgs e)
        {
            RefrescarPedidos();
        }

        /// <summary>
        /// After the server check, it loads the local order list through PedidoListadoVM and keeps
        /// only PORVALIDAR and APROBADO orders. It refreshes them one at a time, each awaited in
        /// turn, and then redraws the order card.
        /// </summary>
        private async void RefrescarPedidos()
        {
            if (!await App.Srv.IsServiceAvailable())
            {
                MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
                return;
            }
            var vm = new PedidoListadoVM();
            vm.Cargar();

            var pedidos = vm.Lista.Where(x => x.Pedido.CodEstado == "PORVALIDAR" || x.Pedido.CodEstado == "APROBADO").ToList();
            // With nothing pending it alerts and returns before any wait dialog is created.
            if (pedidos.Count == 0)
            {
                MainActivity.Main.Alert("Alerta", "No hay pedidos pendientes de refrescarse.");
                return;
            }
            var pd = new WaitDialog(Activity, "Refrescando Pedidos", "Por favor espere...");
            pd.Show();
            try
            {
                // The orders run one after another. If one RefrescarPedido throws, the rest are
                // skipped, the card is not redrawn and the catch shows the error.
                foreach (var pedido in pedidos)
                {
                    await vm.RefrescarPedido(pedido);
                }

                _pedidos = App.Db.Table<SfaPedido>().ToList();
                // RefrescarGrafico reads the SfaPedido table again itself, so the card reflects
                // the table as it stands after the refresh loop.
                RefrescarGrafico();
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error", $"Error al refrescar pedidos.\r\n{ex.Message}");
            }
            finally
            {
                // The dialog is hidden whether the loop succeeded or failed. On failure the error
                // alert has already been raised in catch.
                pd.Hide();
            }
        }

        private async void ImgPedidos_Click(object sender, EventArgs e)
        {
            await MainActivity.Main.ShowFragment<Pedidos>();
        }

        /// <summary>
        /// Wired only when the sync card is shown, meaning settings exist without a last sync date.
        /// It navigates to Syncro.
        /// </summary>
        private async void Btn_sincronizar_Click(object sender, EventArgs e)
        {
            await MainActivity.Main.ShowFragment<Syncro>();
        }

        private async void BtnPedidos_Click(object sender, EventArgs e)
        {
            await MainActivity.Main.ShowFragment<Pedidos>();
        }

        /// <summary>
        /// Builds the order donut chart. It reads valores[0] to valores[5] by index, so the list
        /// needs six entries in RefrescarGrafico's group order. A shorter list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private PlotModel ChartPedidos(List<decimal> valores, string titulo)
        {
            var plotModel = new PlotModel
            {
                Title = null,
                IsLegendVisible = false,
                TitleFontSize = 8,
                TitleFontWeight = 500,
            };

            var pieSeries = new PieSeries
            {
                StrokeThickness = 2.0,
                InsideLabelPosition = 0.5,
                AngleSpan = 360,
                StartAngle = 0,
                TextColor = OxyColors.Transparent,
                InnerDiameter = .75

            };

            // Index 0 is REGISTRADO, 1 is PORVALIDAR, 2 is APROBADO, 3 is RECHAZADO, 4 is the
            // merged cancelled group and 5 is the billed group.
            pieSeries.Slices.Add(new PieSlice("Elaboración", Convert.ToDouble(valores[0])) { IsExploded = false, Fill = OxyColor.Parse("#4682b4") });
            pieSeries.Slices.Add(new PieSlice("Aprobación", Convert.ToDouble(valores[1])) { IsExploded = false, Fill = OxyColor.Parse("#EE7600") });
            pieSeries.Slices.Add(new PieSlice("Aprobado", Convert.ToDouble(valores[2])) { IsExploded = false, Fill = OxyColor.Parse("#008080") });
            pieSeries.Slices.Add(new PieSlice("Rechazado", Convert.ToDouble(valores[3])) { IsExploded = false, Fill = OxyColor.Parse("#444444") });
            pieSeries.Slices.Add(new PieSlice("Anulado", Convert.ToDouble(valores[4])) { IsExploded = false, Fill = OxyColor.Parse("#FF0000") });
            pieSeries.Slices.Add(new PieSlice("Facturado", Convert.ToDouble(valores[5])) { IsExploded = false, Fill = OxyColor.Parse("#00AA00") });

            plotModel.Series.Add(pieSeries);
            return plotModel;
        }

        /// <summary>
        /// Builds the receipt donut chart from four values read by index. Their order is
        /// REGISTRADO, PAGADO_OFFLINE, PAGADO and ANULADO, as filled by RefrescarGraficoRecibos.
        /// </summary>
        private PlotModel ChartRecibos(List<decimal> valores, string titulo)
        {
            var plotModel = new PlotModel
            {
                Title = null,
                IsLegendVisible = false,
                TitleFontSize = 8,
                TitleFontWeight = 500,
            };

            var pieSeries = new PieSeries
            {
                StrokeThickness = 2.0,
                InsideLabelPosition = 0.5,
                AngleSpan = 360,
                StartAngle = 0,
                TextColor = OxyColors.Transparent,
                InnerDiameter = .75

            };

            // Each slice colour is parsed from its hex string. Slice order must stay aligned with
            // the text rows above the chart so that colours match their rows.
            pieSeries.Slices.Add(new PieSlice("Elaboración", Convert.ToDouble(valores[0])) { IsExploded = false, Fill = OxyColor.Parse("#FF4682b4") });
            pieSeries.Slices.Add(new PieSlice("Pagado Off", Convert.ToDouble(valores[1])) { IsExploded = false, Fill = OxyColor.Parse("#FFEE7600") });
            pieSeries.Slices.Add(new PieSlice("Pagado", Convert.ToDouble(valores[2])) { IsExploded = false, Fill = OxyColor.Parse("#FF00AA00") });
            pieSeries.Slices.Add(new PieSlice("Anulado", Convert.ToDouble(valores[3])) { IsExploded = false, Fill = OxyColor.Parse("#FFFF0000") });

            plotModel.Series.Add(pieSeries);
            return plotModel;
        }

    }
}
