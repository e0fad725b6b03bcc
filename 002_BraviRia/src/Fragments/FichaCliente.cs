/*
 * Shows one client's record screen. It takes the client view model from a global, fills labels
 * with its contact, credit and balance data, and lets the user switch between a data panel and a
 * notes list by tapping tabs or swiping sideways. Balance labels open fragments listing invoices,
 * debit notes or credit notes when the balance is not zero. Options menu entries first check that
 * the service is reachable behind a wait dialog, then open query fragments or resync the client
 * and redraw the balances. The tab and swipe handlers share currentTab and the x1/x2 touch
 * coordinates.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using BraviRia.Activities;
using BraviRia.Adapters;
using BraviRia.Helpers;
using System;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using DorraNex;
using DorraNex.ViewModel;

namespace BraviRia.Fragments
{
    public class FichaCliente : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        /// <summary>
        /// Assigned in OnCreateView from the global client record; every handler and
        /// ActualizaSaldos reads it, so they depend on the view having been created first.
        /// </summary>
        private ClienteFichaVM cliente;
        private TextView txtCliente;
        private TextView txtTipoCliente;
        private TextView txtCategCliente;
        private TextView txtPrecioCliente;
        private TextView txtTelefonoCliente;
        private TextView txtLimiteCredito;
        private TextView txtPlazoCredito;
        private TextView txtSaldo;
        private TextView txtDisponible;
        private TextView txtPlazo;
        private TextView txtAbonoMinimo;
        private TextView txtDescuentos;
        private TextView txtDireccion;
        private TextView txtSaldoND;
        private TextView txtSaldoNC;
        /// <summary>
        /// These two tab labels swap text colors and typefaces whenever the active tab changes.
        /// </summary>
        private TextView txtLabelDatosCliente;
        private TextView txtLabelNotas;
        private LinearLayout layDatosCliente;
        private ListView listViewNotasCliente;
        private LinearLayout tabDatosCliente;
        private LinearLayout tabNotas;
        private LinearLayout indicadorDatosCliente;
        private LinearLayout indicadorNotas;
        private NotaClienteAdapter notasAdapter;
        /// <summary>
        /// Background taken from the data-tab indicator at creation. It is moved to whichever
        /// indicator is active, and the other indicator's background is set to null.
        /// </summary>
        private Android.Graphics.Drawables.Drawable colorActivo;
        /// <summary>
        /// Takes only the values "DATOS_CLIENTE" and "NOTAS". It starts on the data tab to match
        /// the notes list being hidden in OnCreateView.
        /// </summary>
        private string currentTab = "DATOS_CLIENTE";
        /// <summary>
        /// Shared by both touch handlers: x1 is recorded on Down and x2 on Up, then their
        /// difference decides whether the gesture was a swipe.
        /// </summary>
        float x1, x2;
        /// <summary>
        /// Swipe threshold compared with the absolute horizontal distance from GetX, using a strict
        /// greater-than. A 200 move switches tabs; a move of exactly 150 does not.
        /// </summary>
        static int MIN_DISTANCE = 150;

        
        public bool RequiereAutenticacion { get => false;}
        public bool RequiereConfig { get => true; }
        public bool RequiereSyncro { get => true; }
        public int TitleId => Resource.String.fichacliente;

        /// <summary>
        /// Does no loading. It sleeps 1 ms on a thread-pool thread and always returns true; the
        /// client data is read later in OnCreateView.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() => System.Threading.Thread.Sleep(1));
            return true;
        }

        /// <summary>
        /// Always returns true and performs no action of its own.
        /// </summary>
        public bool OnBackPressed()
        {
            return true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        private IMenu _menu;

        /// <summary>
        /// Called because OnCreateView sets HasOptionsMenu to true.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_ficha_cliente, menu);
            _menu = menu;
        }

        /// <summary>
        /// Returns true for the three handled ids and false otherwise. The called methods are async
        /// void, so this returns before their work finishes.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.nav_ficha_cliente_sincronizar:
                    this.SincronizarCliente();
                    return true;
                case Resource.Id.nav_ficha_productos_mas_comprados:
                    this.ConsultaProductos();
                    return true;
                case Resource.Id.nav_ficha_cliente_consulta_pedidos:
                    this.ConsultaPedidos();
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The wait dialog is hidden in finally, so it is removed even if the availability check
        /// throws. The query fragment opens only when the service reports it is available.
        /// </summary>
        private async void ConsultaPedidos()
        {
            bool disponible = false;

            var pd = new WaitDialog(this.Activity, "Verificando Conexión", "Por favor espere...");
            pd.Show();
            try
            {
                disponible = await App.Srv.IsServiceAvailable();
            }
            finally
            {
                pd.Hide();
            }
            if (!disponible)
            {
                MainActivity.Main.Alert("Aviso", "La operación no puede ser realizada ya que está fuera de cobertura.");
                return;
            }

            await MainActivity.Main.ShowFragment<ConsultaPedidosRecientes>();
        }

        /// <summary>
        /// Same availability gate as ConsultaPedidos, leading to the most-purchased-products
        /// fragment instead.
        /// </summary>
        private async void ConsultaProductos()
        {
            bool disponible = false;

            var pd = new WaitDialog(this.Activity, "Verificando Conexión", "Por favor espere...");
            pd.Show();
            try
            {
                disponible = await App.Srv.IsServiceAvailable();
            }
            finally
            {
                pd.Hide();
            }
            if (!disponible)
            {
                MainActivity.Main.Alert("Aviso", "La operación no puede ser realizada ya que está fuera de cobertura.");
                return;
            }

            await MainActivity.Main.ShowFragment<ConsultaProductosMasComprados>();
        }

        /// <summary>
        /// Runs in two phases, each behind its own wait dialog: a connectivity check, then the
        /// sync. If the service is unavailable, it alerts the user and stops before anything is
        /// synced.
        /// </summary>
        private async void SincronizarCliente()
        {
            bool disponible = false;
            
            var pd = new WaitDialog(this.Activity, "Verificando Conexión", "Por favor espere...");
            pd.Show();
            try
            {
                disponible = await App.Srv.IsServiceAvailable();
            }finally
            {
                pd.Hide();
            }

            if (!disponible)
            {
                MainActivity.Main.Alert("Aviso", "La operación no puede ser realizada ya que está fuera de cobertura.");
                return;
            }

            // Replaces the first dialog, which the finally above has already hidden.
            pd = new WaitDialog(this.Activity, "Sincronizando", "Por favor espere...");
            pd.Show();
            try
            {
                // Syncs by the client's IdSucursal. RefrescarDocumentos runs before
                // ActualizaSaldos so the labels are rebuilt from the refreshed totals.
                await DorraNex.BL.CobroBL.SincronizarCliente(cliente.Cliente.IdSucursal);
                // Hidden before the alert so the result message is not covered by the wait dialog.
                // The finally below hides it only if a path left it still showing.
                pd.Hide();
                cliente.RefrescarDocumentos();
                ActualizaSaldos();
                MainActivity.Main.Alert("Aviso", "La sincronización ha finalizado.");
            }
            catch (Exception exc)
            {
                pd.Hide();
                // Any failure from the sync or refresh is shown as an alert with the exception
                // message instead of propagating.
                MainActivity.Main.Alert("Error", exc.Message);
            }
            finally
            {
                if (pd.IsShowing)
                {
                    pd.Hide();
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Must be set for OnCreateOptionsMenu and OnOptionsItemSelected to be called.
            this.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.fichacliente, null);
            // Every label filled below reads from this view model, so it must already hold the
            // client to display.
            cliente = DorraNex.Globals.ClienteFichaActual;

            txtCliente = view.FindViewById<TextView>(Resource.Id.txtCliente);
            txtTipoCliente = view.FindViewById<TextView>(Resource.Id.txtTipoCliente);
            txtCategCliente = view.FindViewById<TextView>(Resource.Id.txtCategCliente);
            txtPrecioCliente = view.FindViewById<TextView>(Resource.Id.txtPrecio);
            txtTelefonoCliente = view.FindViewById<TextView>(Resource.Id.txtTelefonoCliente);
            txtLimiteCredito = view.FindViewById<TextView>(Resource.Id.txtLimiteCredito);
            txtPlazoCredito = view.FindViewById<TextView>(Resource.Id.txtPlazoCredito);
            txtSaldo = view.FindViewById<TextView>(Resource.Id.txtSaldo);
            txtDisponible = view.FindViewById<TextView>(Resource.Id.txtDisponible);
            txtPlazo = view.FindViewById<TextView>(Resource.Id.txtPlazo);
            txtAbonoMinimo = view.FindViewById<TextView>(Resource.Id.txtAbonoMinimo);
            txtDescuentos = view.FindViewById<TextView>(Resource.Id.txtDescuento);
            txtDireccion = view.FindViewById<TextView>(Resource.Id.txtDireccionCliente);
            txtSaldoND = view.FindViewById<TextView>(Resource.Id.txtSaldoNotasDebito);
            txtSaldoNC = view.FindViewById<TextView>(Resource.Id.txtSaldoNotasCredito);

            txtLabelDatosCliente = view.FindViewById<TextView>(Resource.Id.txtLabelDatosCliente);
            txtLabelNotas = view.FindViewById<TextView>(Resource.Id.txtLabelNotasCredito);

            layDatosCliente = view.FindViewById<LinearLayout>(Resource.Id.layDatosCliente);
            listViewNotasCliente = view.FindViewById<ListView>(Resource.Id.listViewNotasCliente);
            tabDatosCliente = view.FindViewById<LinearLayout>(Resource.Id.tabDatosCliente);
            tabNotas = view.FindViewById<LinearLayout>(Resource.Id.tabNotas);
            indicadorDatosCliente = view.FindViewById<LinearLayout>(Resource.Id.indicadorTabDatos);
            indicadorNotas = view.FindViewById<LinearLayout>(Resource.Id.indicadorTabNotas);

            // The data tab starts active, so its indicator's background serves as the "active"
            // look reused by both tab switch methods.
            colorActivo = indicadorDatosCliente.Background;

            // Hidden at start so that only the data panel is visible, matching the initial
            // currentTab.
            listViewNotasCliente.Visibility = ViewStates.Gone;
            tabDatosCliente.Click += this.TabDatosCliente_Click;
            tabNotas.Click += this.TabNotas_Click;
            // Both panels get touch handlers: swiping on the notes list returns to the data tab,
            // and swiping on the data panel opens the notes.
            listViewNotasCliente.Touch += ListViewNotasCliente_Touch;
            layDatosCliente.Touch += LayDatosCliente_Touch;


            // Code and name joined with a dash, e.g. code C01 and name Ana give "C01 - Ana".
            txtCliente.Text = $"{cliente.Codigo} - {cliente.NombreCliente}";
            txtTipoCliente.Text = cliente.TipoCliente;
            txtCategCliente.Text = cliente.CategCliente;
            txtPrecioCliente.Text = cliente.TipoPrecio;
            txtTelefonoCliente.Text = cliente.Cliente.Telefono;
            // N2 formats with two decimals and group separators of the current culture, e.g. 15000
            // shows as "15,000.00" in an en-US culture.
            txtLimiteCredito.Text = cliente.Cliente.LimiteCredito.ToString("N2");
            // N0 drops decimals and adds the word días, e.g. 30 shows as "30 días".
            txtPlazoCredito.Text = string.Format("{0:N0} días", cliente.Cliente.PlazoCredito);
            
            // Balances go through ActualizaSaldos because SincronizarCliente reuses the same
            // method to redraw them after a sync.
            ActualizaSaldos();


            txtPlazo.Text = string.Format("{0:N0} días", cliente.Cliente.PlazoDescuento);
            txtAbonoMinimo.Text = cliente.Cliente.MontoMinimoAbono.ToString("N2");
            txtDireccion.Text = cliente.Cliente.Direccion;
            txtDescuentos.Text = cliente.ListaDescuentos;

            notasAdapter = new NotaClienteAdapter(inflater, cliente.Notas);

            listViewNotasCliente.Adapter = notasAdapter;

            // Balance labels act as links; each handler ignores the tap when its balance is zero.
            txtSaldo.Click += this.TxtSaldo_Click;
            txtSaldoND.Click += this.TxtSaldoND_Click;
            txtSaldoNC.Click += this.TxtSaldoNC_Click;

            return view;
        }

        /// <summary>
        /// Zero credit-note balance means there is nothing to list, so no navigation happens.
        /// </summary>
        private async void TxtSaldoNC_Click(object sender, EventArgs e)
        {
            if (cliente.SaldoNCs == 0)
                return;

            await MainActivity.Main.ShowFragment<NotasCreditoConSaldo>();
        }

        private async void TxtSaldoND_Click(object sender, EventArgs e)
        {
            if (cliente.SaldoNDs == 0)
                return;
            await MainActivity.Main.ShowFragment<NotasDebitoConSaldo>();
        }

        /// <summary>
        /// Navigates for any nonzero invoice balance, although ActualizaSaldos adds the link
        /// styling only to positive ones.
        /// </summary>
        private async void TxtSaldo_Click(object sender, EventArgs e)
        {
            if (cliente.SaldoFacturas == 0)
            {
                return;
            }

            await MainActivity.Main.ShowFragment<FacturasConSaldo>();
        }

        /// <summary>
        /// Down stores the start X and Up computes the distance; a move either way beyond
        /// MIN_DISTANCE opens the notes tab and consumes the event. Example: Down at 400 and Up at
        /// 220 give deltaX -180, abs 180 &gt; 150, so the tab switches. Every other event is left
        /// unhandled so the view processes it normally.
        /// </summary>
        private void LayDatosCliente_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Down)
            {
                x1 = e.Event.GetX();
            }
            else if (e.Event.Action == MotionEventActions.Up)
            {
                x2 = e.Event.GetX();
                float deltaX = x2 - x1;
                if (System.Math.Abs(deltaX) > MIN_DISTANCE)
                {
                    MostrarTabNotas();
                    e.Handled = true;
                    return;
                }
            }

            e.Handled = false;
        }


        /// <summary>
        /// Mirrors LayDatosCliente_Touch, except that a swipe on the notes list returns to the data
        /// tab.
        /// </summary>
        private void ListViewNotasCliente_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Down)
            {
                x1 = e.Event.GetX();
            }
            else if (e.Event.Action == MotionEventActions.Up)
            {
                x2 = e.Event.GetX();
                float deltaX = x2 - x1;
                if (System.Math.Abs(deltaX) > MIN_DISTANCE)
                {
                    MostrarTabDatosCliente();
                    e.Handled = true;
                    return;
                }
            }

            e.Handled = false;

        }

        private void TabNotas_Click(object sender, EventArgs e)
        {
            MostrarTabNotas();

        }

        private void TabDatosCliente_Click(object sender, EventArgs e)
        {
            MostrarTabDatosCliente();
        }

        /// <summary>
        /// Returns the text colors of the label of the tab that is active now, which is the
        /// highlighted color. Any other currentTab value yields null.
        /// </summary>
        private Android.Content.Res.ColorStateList getCurrentColor()
        {
            if(currentTab == "DATOS_CLIENTE")
            {
                return txtLabelDatosCliente.TextColors;
            }else if(currentTab == "NOTAS")
            {
                return txtLabelNotas.TextColors;
            }
            return null;
        }

        /// <summary>
        /// The early return matters because the color exchange below is a swap: running it twice
        /// would hand the highlight back to the wrong label.
        /// </summary>
        private void MostrarTabNotas()
        {
            if (currentTab == "NOTAS")
                return;

            indicadorNotas.Background = colorActivo;
            indicadorDatosCliente.Background = null;

            // Read before SetTextColor overwrites it; the data label then takes this old color, so
            // the two labels exchange colors.
            var oldColor = txtLabelNotas.TextColors;
            // getCurrentColor still sees the old tab here, so it returns the data label's
            // highlighted color, and currentTab is updated only at the end.
            txtLabelNotas.SetTextColor(getCurrentColor());
            txtLabelNotas.SetTypeface(null, TypefaceStyle.Bold);
            txtLabelDatosCliente.SetTextColor(oldColor);
            txtLabelDatosCliente.SetTypeface(null, TypefaceStyle.Normal);

            layDatosCliente.Visibility = ViewStates.Gone;
            listViewNotasCliente.Visibility = ViewStates.Visible;
            currentTab = "NOTAS";
        }

        /// <summary>
        /// Mirror of MostrarTabNotas with the roles reversed. The same order applies: save the old
        /// color, copy the active color, then update currentTab last.
        /// </summary>
        private void MostrarTabDatosCliente()
        {
            if (currentTab == "DATOS_CLIENTE")
                return;

            indicadorDatosCliente.Background = colorActivo;
            indicadorNotas.Background = null;

            var oldColor = txtLabelDatosCliente.TextColors;
            txtLabelDatosCliente.SetTextColor(getCurrentColor());
            txtLabelDatosCliente.SetTypeface(null, TypefaceStyle.Bold);
            txtLabelNotas.SetTextColor(oldColor);
            txtLabelNotas.SetTypeface(null, TypefaceStyle.Normal);

            layDatosCliente.Visibility = ViewStates.Visible;
            listViewNotasCliente.Visibility = ViewStates.Gone;
            currentTab = "DATOS_CLIENTE";
        }


        /// <summary>
        /// Marks positive invoice, debit-note and credit-note balances as links (underline, bold,
        /// primary color) and shows a negative available amount in bold red. Styles are only ever
        /// added here, never reset. The four amounts are then written with two decimals.
        /// </summary>
        private void ActualizaSaldos()
        {
            if (cliente.SaldoFacturas > 0)
            {
                // OR-ing in the flag keeps any paint flags the label already had while adding the
                // underline.
                txtSaldo.PaintFlags = txtSaldo.PaintFlags | PaintFlags.UnderlineText;
                txtSaldo.SetTypeface(null, TypefaceStyle.Bold);
                txtSaldo.SetTextColor(Resources.GetColor(Resource.Color.colorPrimary));
            }
            if (cliente.SaldoNDs > 0)
            {
                txtSaldoND.PaintFlags = txtSaldoND.PaintFlags | PaintFlags.UnderlineText;
                txtSaldoND.SetTypeface(null, TypefaceStyle.Bold);
                txtSaldoND.SetTextColor(Resources.GetColor(Resource.Color.colorPrimary));
            }
            if (cliente.SaldoNCs > 0)
            {
                txtSaldoNC.PaintFlags = txtSaldoNC.PaintFlags | PaintFlags.UnderlineText;
                txtSaldoNC.SetTypeface(null, TypefaceStyle.Bold);
                txtSaldoNC.SetTextColor(Resources.GetColor(Resource.Color.colorPrimary));
            }
            if (cliente.Disponible < 0)
            {
                txtDisponible.SetTypeface(null, TypefaceStyle.Bold);
                txtDisponible.SetTextColor(Android.Graphics.Color.Red);
            }

            txtSaldo.Text = $"{cliente.SaldoFacturas:N2}";
            txtSaldoND.Text = $"{cliente.SaldoNDs:N2}";
            txtSaldoNC.Text = $"{cliente.SaldoNCs:N2}";
            txtDisponible.Text = $"{cliente.Disponible:N2}";
        }
    }
}
