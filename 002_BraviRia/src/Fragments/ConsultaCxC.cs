/*
 * Shows a client's accounts-receivable summary, with three tabs for invoices, credit notes and
 * debit notes. Inicializar takes the client from Globals.ClienteFichaActual and fills the three
 * lists through CobroBL. OnCreateView then reads those fields, so Inicializar must have completed
 * first. The header shows the credit limit, the credit term and the totals, and each tab label
 * shows its list count. The filter icon opens ConsultaCxcFiltroDocDialog with the current date
 * range and pending-balance flag; its callback stores the new values, and RefrescarDocumentos
 * reloads all three lists through ConsultasBL into the existing adapters.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using DorraNex.BL;
using MobileDataModel.DTO;
using BraviRia.Adapters;
using System.Globalization;
using DorraNex.ViewModel;
using DorraNex;
using BraviRia.Activities;
using AndroidX.Fragment.App;
using Android.Content.Res;

namespace BraviRia.Fragments
{
	public class ConsultaCxC : AndroidX.Fragment.App.Fragment, ISelridorFragment
	{
		Android.Views.View view;
		ClienteFichaVM cliente;

		/// <summary>
		/// Same list instance given to adapterFacs, so e.Position in the ItemClick handler indexes
		/// the row shown; RefrescarDocumentos replaces the field and the adapter's list together.
		/// </summary>
		List<FacturaVM> _listaFacs;
		FacturaReciboSeleccionAdapter adapterFacs;
		ListView lvFacturas;

		List<NotaCreditoVM> _listaNCs;
		NotaCreditoReciboSeleccionAdapter adapterNCs;
		ListView lvNotasCredito;

		List<NotaDebitoVM> _listaNDs;
		NotaDebitoReciboSeleccionAdapter adapterNDs;
		ListView lvNotasDebito;

		TextView txtCliente;
		TextView txtLimiteCredito;
		TextView txtPlazoCredito;
		TextView txtSaldo;
		TextView txtDisponible;
		TextView txtPlazo;
		TextView txtAbonoMinimo;

		TextView txtSaldoND;
		TextView txtSaldoNC;

		LinearLayout tabFacturas;
		LinearLayout tabNCs;
		LinearLayout tabNDs;
		TextView txtLabelFacturas;
		TextView txtLabelNDs;
		TextView txtLabelNCs;
		LinearLayout indicadorFacturas;
		LinearLayout indicadorNDs;
		LinearLayout indicadorNCs;
		RelativeLayout layPanelFacturas;
		RelativeLayout layPanelNDs;
		RelativeLayout layPanelNCs;
		ImageView imgFiltros;

		/// <summary>
		/// Holds "FACS", "NCS" or "NDS". getCurrentColor reads it to find the label that was active
		/// before a switch, and each MostrarTab method updates it only as its last step.
		/// </summary>
		string currentTab = "FACS";

		/// <summary>
		/// One shared Drawable that goes on whichever tab indicator is active, while the other two
		/// indicators get a null background.
		/// </summary>
		Drawable colorActivo;

		static int MIN_DISTANCE = 150;
		float x1 = 0;
		float x2 = 0;

		/// <summary>
		/// Filter state passed to ConsultaCxcFiltroDocDialog and written back by its callback.
		/// _fechaIni starts null, so the dialog falls back to its own default start date.
		/// </summary>
		DateTime? _fechaIni;
		DateTime? _fechaFin;
		bool _conSaldoPendiente;

		public bool RequiereAutenticacion => false;

		public bool RequiereConfig => true;

		public bool RequiereSyncro => true;

		public int TitleId => Resource.String.CuentasPorCobrar;

		/// <summary>
		/// Loads invoices, credit notes and debit notes for the current client by IdCliente and
		/// IdSucursal, wrapping each item in its view model. The CobroBL calls are synchronous and
		/// run after the short awaited task. A null Globals.ClienteFichaActual throws at the first
		/// dereference, before any list is set.
		/// </summary>
		public async Task<bool> Inicializar()
		{
			await Task.Run(() => { System.Threading.Thread.Sleep(1); });

			cliente = Globals.ClienteFichaActual;
			var facs = CobroBL.TraerFacturasCliente(cliente.Cliente.IdCliente, cliente.Cliente.IdSucursal, true);
			_listaFacs = facs.Select(x => new FacturaVM() { Factura = x }).ToList();

			var ncs = CobroBL.TraerNCsCliente(cliente.Cliente.IdCliente, cliente.Cliente.IdSucursal);
			_listaNCs = ncs.Select(x => new NotaCreditoVM() { NC = x}).ToList();

			var nds = CobroBL.TraerNDsCliente(cliente.Cliente.IdCliente, cliente.Cliente.IdSucursal);
			_listaNDs = nds.Select(x => new NotaDebitoVM() { ND = x}).ToList();

			// Initial filter: the end is now, the start is unset, and pending-balance filtering is
			// on. The filter dialog shows these values the first time it opens.
			_fechaFin = DateTime.Now;
			_conSaldoPendiente = true;

			return true;
		}

		public bool OnBackPressed()
		{
			return true;
		}

		#region Eventos

		private void TabNDs_Click(object sender, EventArgs e)
		{
			MostrarTabNDs();
		}

		private void TabNCs_Click(object sender, EventArgs e)
		{
			MostrarTabNCs();
		}

		private void TabFacturas_Click(object sender, EventArgs e)
		{
			MostrarTabFacturas();
		}

		private void ListViewFacturas_Touch(object sender, View.TouchEventArgs e)
		{
		}

		#endregion

		/// <summary>
		/// Returns the text colors of the label for the tab active before a switch, or null for an
		/// unknown currentTab. Each MostrarTab method calls it before changing currentTab, so it
		/// still sees the old tab.
		/// </summary>
		ColorStateList getCurrentColor()
		{
			if (currentTab == "FACS") return txtLabelFacturas.TextColors;
			if (currentTab == "NDS") return txtLabelNDs.TextColors;
			if (currentTab == "NCS") return txtLabelNCs.TextColors;

			return null;
		}

		/// <summary>
		/// Swaps label styles. The new tab's label takes the colors of the previously active label,
		/// and the other two take the new label's former colors, which were the inactive ones.
		/// Example: going from NCS to FACS gives txtLabelFacturas the NCS label's active colors,
		/// and gives the NCS and NDS labels the Facturas label's old inactive colors. If FACS is
		/// already active, both values are the same.
		/// </summary>
		void MostrarTabFacturas()
		{
			indicadorFacturas.Background = colorActivo;
			indicadorNCs.Background = indicadorNDs.Background = null;

			// Captured before SetTextColor below, because that call overwrites this label's own
			// colors.
			var estiloInactivo = txtLabelFacturas.TextColors;
			txtLabelFacturas.SetTextColor(getCurrentColor());
			txtLabelFacturas.SetTypeface(null, TypefaceStyle.Bold);
			txtLabelNDs.SetTextColor(estiloInactivo);
			txtLabelNDs.SetTypeface(null, TypefaceStyle.Normal);
			txtLabelNCs.SetTextColor(estiloInactivo);
			txtLabelNCs.SetTypeface(null, TypefaceStyle.Normal);

			layPanelFacturas.Visibility = ViewStates.Visible;
			layPanelNCs.Visibility = ViewStates.Gone;
			layPanelNDs.Visibility = ViewStates.Gone;

			currentTab = "FACS";
		}

		/// <summary>
		/// Same swap as MostrarTabFacturas, with the credit-note label, indicator and panel
		/// becoming active.
		/// </summary>
		void MostrarTabNCs()
		{
			indicadorNCs.Background = colorActivo;
			indicadorFacturas.Background = indicadorNDs.Background = null;

			var estiloInactivo = txtLabelNCs.TextColors;
			txtLabelNCs.SetTextColor(getCurrentColor());
			txtLabelNCs.SetTypeface(null, TypefaceStyle.Bold);
			txtLabelNDs.SetTextColor(estiloInactivo);
			txtLabelNDs.SetTypeface(null, TypefaceStyle.Normal);
			txtLabelFacturas.SetTextColor(estiloInactivo);
			txtLabelFacturas.SetTypeface(null, TypefaceStyle.Normal);

			layPanelFacturas.Visibility = ViewStates.Gone;
			layPanelNCs.Visibility = ViewStates.Visible;
			layPanelNDs.Visibility = ViewStates.Gone;

			currentTab = "NCS";
		}

		/// <summary>
		/// Same swap as MostrarTabFacturas, with the debit-note label, indicator and panel becoming
		/// active.
		/// </summary>
		void MostrarTabNDs()
		{
			indicadorNDs.Background = colorActivo;
			indicadorFacturas.Background = indicadorNCs.Background = null;

			var estiloInactivo = txtLabelNDs.TextColors;
			txtLabelNDs.SetTextColor(getCurrentColor());
			txtLabelNDs.SetTypeface(null, TypefaceStyle.Bold);
			txtLabelNCs.SetTextColor(estiloInactivo);
			txtLabelNCs.SetTypeface(null, TypefaceStyle.Normal);
			txtLabelFacturas.SetTextColor(estiloInactivo);
			txtLabelFacturas.SetTypeface(null, TypefaceStyle.Normal);

			layPanelFacturas.Visibility = ViewStates.Gone;
			layPanelNCs.Visibility = ViewStates.Gone;
			layPanelNDs.Visibility = ViewStates.Visible;

			currentTab = "NDS";
		}

		IMenu _menu;
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.clientes_saldo_opciones, menu);
			_menu = menu;
		}

		/// <summary>
		/// Returns true for the two handled items. Any other id returns false, so Android passes it
		/// on to other handlers.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_consulta_pedidos:
					ConsultaPedidos();
					return true;
				case Resource.Id.action_consulta_productos:
					ConsultaProductos();
					return true;
			}

			return false;
		}

		/// <summary>
		/// async void, so OnOptionsItemSelected returns true before the fragment is actually shown.
		/// </summary>
		async void ConsultaPedidos()
		{
			await MainActivity.Main.ShowFragment<ConsultaPedidosRecientes>();
		}

		async void ConsultaProductos()
		{
			await MainActivity.Main.ShowFragment<ConsultaProductosMasComprados>();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Without HasOptionsMenu, Android does not call OnCreateOptionsMenu for this fragment.
			HasOptionsMenu = true;

			base.OnCreateView(inflater, container, savedInstanceState);
			view = inflater.Inflate(Resource.Layout.consulta_cxc, null);

			#region Controles

			txtCliente = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_cliente);
			txtLimiteCredito = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_limite_credit);
			txtPlazoCredito = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_plazo_credito);
			txtSaldo = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_saldo);
			txtDisponible = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_disponible);
			txtPlazo = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_plazo);
			txtAbonoMinimo = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_montominimoabono);
			txtSaldoND = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_saldo_nd);
			txtSaldoNC = view.FindViewById<TextView>(Resource.Id.txt_consulta_cxc_saldo_nc);

			imgFiltros = view.FindViewById<ImageView>(Resource.Id.imgFiltros);

			tabFacturas = view.FindViewById<LinearLayout>(Resource.Id.tabFacturas);
			tabNCs = view.FindViewById<LinearLayout>(Resource.Id.tabNCs);
			tabNDs = view.FindViewById<LinearLayout>(Resource.Id.tabNDs);

			txtLabelFacturas = view.FindViewById<TextView>(Resource.Id.txtLabelFacturas);
			txtLabelNCs = view.FindViewById<TextView>(Resource.Id.txtLabelNCs);
			txtLabelNDs = view.FindViewById<TextView>(Resource.Id.txtLabelNDs);
			indicadorFacturas = view.FindViewById<LinearLayout>(Resource.Id.indicadorFacturas);
			indicadorNCs = view.FindViewById<LinearLayout>(Resource.Id.indicadorNCs);
			indicadorNDs = view.FindViewById<LinearLayout>(Resource.Id.indicadorNDs);
			layPanelFacturas = view.FindViewById<RelativeLayout>(Resource.Id.layPanelFacturas);
			layPanelNDs = view.FindViewById<RelativeLayout>(Resource.Id.layPanelNDs);
			layPanelNCs = view.FindViewById<RelativeLayout>(Resource.Id.layPanelNCs);

			// Para que la pestaña de Facturas sea alo largo
			layPanelFacturas.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
			layPanelNDs.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
			layPanelNCs.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
			// Only the invoice panel starts visible, which matches the initial currentTab value of
			// "FACS".
			layPanelNDs.Visibility = ViewStates.Gone;
			layPanelNCs.Visibility = ViewStates.Gone;

			// Guardar el color original, porque después si lo cambian no se recupera.
			colorActivo = indicadorFacturas.Background;

			tabFacturas.Click += TabFacturas_Click;
			tabNCs.Click += TabNCs_Click;
			tabNDs.Click += TabNDs_Click;

			// Amounts use the invariant culture: a limit of 12345.5 shows as 12,345.50 whatever
			// the device locale, while the term uses the current culture.
			txtCliente.Text = string.Format("{0} - {1}", cliente.Codigo, cliente.NombreCliente);
			txtLimiteCredito.Text = cliente.Cliente.LimiteCredito.ToString("N2", CultureInfo.InvariantCulture);
			txtPlazoCredito.Text = $"{cliente.Cliente.PlazoCredito:N0} días";
			txtAbonoMinimo.Text = cliente.Cliente.MontoMinimoAbono.ToString("N2", CultureInfo.InvariantCulture);
			// Needs the three lists that Inicializar has already loaded.
			ActualizaSaldos();

			lvFacturas = view.FindViewById<ListView>(Resource.Id.listViewFacturas);
			adapterFacs = new FacturaReciboSeleccionAdapter(inflater, _listaFacs);
			lvFacturas.Adapter = adapterFacs;
			// Headers
			txtLabelFacturas.Text = String.Format("FACTURAS ({0:N0})", _listaFacs.Count);
			// Select
			lvFacturas.ItemClick += async (sender, e) =>
			{
				// Opening an invoice requires the service to be reachable. The selected FacturaVM
				// is handed over through Globals.FacturaConsulta, which must be set before
				// ConsultaFactura is shown.
				if (!await App.Srv.IsServiceAvailable())
				{
					MainActivity.Main.Alert("Aviso", "La operación no puede ser realizada ya que está fuera de cobertura.");
					return;
				}

				Globals.FacturaConsulta = _listaFacs[e.Position];
				await MainActivity.Main.ShowFragment<ConsultaFactura>();
			};

			lvNotasCredito = view.FindViewById<ListView>(Resource.Id.listViewNotasCredito);
			adapterNCs = new NotaCreditoReciboSeleccionAdapter(inflater, _listaNCs);
			lvNotasCredito.Adapter = adapterNCs;
			// Headers
			txtLabelNCs.Text = String.Format("NCS ({0:N0})", _listaNCs.Count);

			lvNotasDebito = view.FindViewById<ListView>(Resource.Id.listViewNotasDebito);
			adapterNDs = new NotaDebitoReciboSeleccionAdapter(inflater, _listaNDs);
			lvNotasDebito.Adapter = adapterNDs;
			// Headers
			txtLabelNDs.Text = String.Format("NDS ({0:N0})", _listaNDs.Count);

			imgFiltros.Click += async (sender, e) =>
			{
				if (!await App.Srv.IsServiceAvailable())
				{
					MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
					return;
				}

				var ft = FragmentManager.BeginTransaction();
				// Opens with the current filter values. On accept, the callback stores them,
				// starts RefrescarDocumentos without awaiting it, and removes the dialog.
				var dialogFragment = new ConsultaCxcFiltroDocDialog(_fechaIni, _fechaFin, _conSaldoPendiente, (fechaIni, fechaFin, conSaldoPendiente) =>
				{
					_fechaIni = fechaIni;
					_fechaFin = fechaFin;
					_conSaldoPendiente = conSaldoPendiente;
					RefrescarDocumentos();

					// close
					var ft2 = Activity.SupportFragmentManager.BeginTransaction();
					// Looked up by the same tag passed to Show below; a different tag would leave
					// df null.
					var df = Activity.SupportFragmentManager.FindFragmentByTag("consulta_cxc_filtros_diag");
					ft2.Remove(df);
					ft2.Commit();
				});
				dialogFragment.Show(ft, "consulta_cxc_filtros_diag");
			};
			#endregion

			return view;
		}

		private async void RefrescarDocumentos()
		{
			if (!await App.Srv.IsServiceAvailable())
			{
				MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
				return;
			}

			var pd = new Helpers.WaitDialog(Activity, "Refrescando", "Por favor espere...");
			pd.Show();
			try
			{
				_listaFacs = await ConsultasBL.TraerFacturas(cliente.Cliente.IdSucursal, _fechaIni, _fechaFin, false, _conSaldoPendiente, "TODOS");
				adapterFacs.SetLista(_listaFacs);
				txtLabelFacturas.Text = String.Format("FACTURAS ({0:N0})", _listaFacs.Count);

				_listaNDs = await ConsultasBL.TraerNDs(cliente.Cliente.IdSucursal, _fechaIni, _fechaFin, false, "TODOS");
				adapterNDs.SetLista(_listaNDs);
				txtLabelNDs.Text = String.Format("NDS ({0:N0})", _listaNDs.Count);

				_listaNCs = await ConsultasBL.TraerNCs(cliente.Cliente.IdSucursal, _fechaIni, _fechaFin, false, "TODOS");
				adapterNCs.SetLista(_listaNCs);
				txtLabelNCs.Text = String.Format("NCS ({0:N0})", _listaNCs.Count);
			}
			catch (Exception ex)
			{
				MainActivity.Main.Alert("Error", ex.Message);
			}
			finally
			{
				pd.Hide();
			}
		}

		/// <summary>
		/// The red bold style depends on cliente.Disponible, not on the figure computed below. It
		/// is only ever applied here, never reset.
		/// </summary>
		void ActualizaSaldos()
		{
			if (cliente.Disponible < 0)
			{
				txtDisponible.SetTypeface(null, TypefaceStyle.Bold);
				txtDisponible.SetTextColor(Color.Red);
			}

			// These totals use the current culture, unlike the invariant-culture limit in
			// OnCreateView.
			txtSaldo.Text = string.Format("{0:N2}", _listaFacs.Sum(x => x.Factura.Saldo));
			txtSaldoND.Text = string.Format("{0:N2}", _listaNDs.Sum(x => x.ND.Saldo));
			txtSaldoNC.Text = string.Format("{0:N2}", _listaNCs.Sum(x => x.NC.Monto));

			// Available credit is the limit, minus invoice and debit-note balances, plus
			// credit-note amounts. Example: a limit of 1000 with invoices 600, debit notes 100 and
			// credit notes 50 gives 1000 - 600 - 100 + 50 = 350.
			var disponible = cliente.Cliente.LimiteCredito - 
				_listaFacs.Sum(x => x.Factura.Saldo) -
				_listaNDs.Sum(x => x.ND.Saldo) +
				_listaNCs.Sum(x => x.NC.Monto);
			txtDisponible.Text = string.Format("{0:N2}", disponible);
		}
	}
}
