/*
 * Screen for creating and editing one sales order held in the global order view model: it shows
 * the header, totals, product lines and applied promotions, and drives menu actions that edit,
 * validate, send and print the order. OnCreateView binds vm to Globals.PedidoActual before
 * anything else reads it, and OnCreateOptionsMenu stores the menu that HabilitaMenus later
 * toggles. Each change made through vm (taxes, promotions, line edits or deletions) is followed by
 * resetting the adapters from vm and redrawing totals, tab labels and menus. Sending validates the
 * order, authenticates if needed, posts it, then copies the server's reply into the local order
 * and saves it. The row-action methods and swipe handlers share currentPosition,
 * currentPositionPromos, x1/x2 and currentTab between calls.
 */
using System;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using MobileDataModel.DTO;
using DorraNex.ViewModel;
using BraviRia.Activities;
using BraviRia.Adapters;
using System.Collections.Generic;
using BraviRia.Helpers;
using System.Linq;
using AndroidX.AppCompat.App;
using Android.Content;
using DorraNex.BL;
using System.Globalization;
using DorraNex.Service;
using System.Threading.Tasks;
using DorraNex;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace BraviRia.Fragments
{
	public class PedidosEdicion : Fragment, ISelridorFragment, IComandosDetallePedidoListener, IComandosPedidoPromocionListener
	{
		/// <summary>
		/// Order view model shared with the rest of the app; assigned from Globals.PedidoActual in
		/// OnCreateView, so no handler may run before the view is created.
		/// </summary>
		PedidoVM vm;
		/// <summary>
		/// Index of the product line picked last, set by the long-click popup or by an explicit
		/// position; methods given -1 fall back to this value.
		/// </summary>
		int currentPosition;
		/// <summary>
		/// Same role as currentPosition, but for the applied-promotions list used by
		/// DesaplicarPromocion and DesaplicarPromocionOK.
		/// </summary>
		int currentPositionPromos;

		LinearLayout layPanelCliente, layNombreCliente;
		LinearLayout tabDetalles, tabNotas;
		LinearLayout indicadorDetalles, indicadorNotas;
		RelativeLayout layPanelDetalles;
		ListView listViewDetalles, listViewPromos;
		RelativeLayout layPanelNotas;
		TextView txtLabelDetalles, txtLabelNotas;
		TextView txtFecha, txtRefencia, txtNumero, txtCliente, txtTipoPrecio;
		Spinner spinCondicion;
		TextView txtSubtotal, txtDescuento, txtImpuesto, txtTotal;

		ImageView imgFichaCliente, imgCxC;

		PedidoDetallesAdapter adapterDetalles;
		PedidoPromocionAdapter adapterPromos;

		/// <summary>
		/// Which panel is showing: "DETS" for product lines or "NOTAS" for the promotions panel; it
		/// starts as "DETS" to match the initial layout, where the notes panel is hidden.
		/// </summary>
		string currentTab = "DETS";
		ArrayAdapter adapterCondicion;
		/// <summary>
		/// Background of the details tab indicator as first inflated, reused as the "active" marker
		/// when tabs switch.
		/// </summary>
		Drawable colorActivo;

		/// <summary>
		/// Set in OnCreateOptionsMenu; HabilitaMenus dereferences it, so it must run only after the
		/// menu exists.
		/// </summary>
		IMenu _menu;

		/// <summary>
		/// Awaits a 1 ms sleep on the thread pool and always returns true; no setup happens here.
		/// </summary>
		public async Task<bool> Inicializar()
		{
			await Task.Run(() => System.Threading.Thread.Sleep(1));

			return true;
		}

		/// <summary>
		/// Title depends on whether the global order has a local id: IdLocal 0 means a new order
		/// (add title), any other value the edit title.
		/// </summary>
		public int TitleId { get { return DorraNex.Globals.PedidoActual.Pedido.IdLocal == 0 ? Resource.String.pedido_agregar : Resource.String.pedido_editar; } }
		/// <summary>
		/// Fixed flags reported to the host: configuration and synchronization required,
		/// authentication not required to open the screen.
		/// </summary>
		public bool RequiereConfig { get { return true; } }
		public bool RequiereSyncro { get { return true; } }
		public bool RequiereAutenticacion { get { return false; } }

		/// <summary>
		/// While the order is editable, asks for confirmation and returns false, leaving navigation
		/// to SalvarYSalir; a non-editable order returns true at once.
		/// </summary>
		public bool OnBackPressed()
		{
			if (vm.Editable())
			{
				MainActivity.Main.Confirm("Confirmación",
										  "¿Confirma que desea salir de la pantalla de pedidos?",
										  SalvarYSalir, null);

				return false;
			}

			return true;
		}

		/// <summary>
		/// Saves only an editable order that already has a local id (IdLocal &gt; 0); a brand-new
		/// order with IdLocal 0 is left unsaved before going back.
		/// </summary>
		private void SalvarYSalir(object sender, DialogClickEventArgs e)
		{
			if (vm.Editable() && vm.Pedido.IdLocal > 0)
			{
				vm.SalvarCambios();
			}

			MainActivity.Main.GoBack();
		}

		/// <summary>
		/// Keeps the inflated menu so later state changes can re-run HabilitaMenus against it.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.pedidos_edicion_toolbar, menu);
			_menu = menu;

			HabilitaMenus();
		}

		/// <summary>
		/// Recomputes every toolbar item's visibility from the current order. The two tax items are
		/// exclusive: the one that re-applies tax shows only for an exempt order, the one that
		/// exempts shows only for a taxed one. Remove-promotions needs at least one applied
		/// promotion.
		/// </summary>
		void HabilitaMenus()
		{
			_menu.FindItem(Resource.Id.action_ExonerarISV).SetVisible(vm.Pedido.Exento && vm.Editable());
			_menu.FindItem(Resource.Id.action_ignorarImpuesto).SetVisible(!vm.Pedido.Exento && vm.Editable());
			_menu.FindItem(Resource.Id.action_aplicarPromocion).SetVisible(vm.Editable());
			_menu.FindItem(Resource.Id.action_desaplicarPromociones).SetVisible(vm.PromocionesAplicadas.Count > 0 && vm.Editable());
			_menu.FindItem(Resource.Id.action_enviarPedido).SetVisible(PuedeSerEnviado());
			_menu.FindItem(Resource.Id.action_agregarProducto).SetVisible(vm.Editable());
			_menu.FindItem(Resource.Id.action_imprimir).SetVisible(vm.PuedeImprimirse());
		}

		/// <summary>
		/// Maps toolbar ids to actions; action_ignorarImpuesto exempts the tax and
		/// action_ExonerarISV re-applies it, matching the visibility rules in HabilitaMenus. Any
		/// unhandled id returns false.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_agregarProducto:
					AgregarNuevoProducto();
					return true;

				case Resource.Id.action_fichaCliente:
					MostrarFichaCliente();
					return true;

				case Resource.Id.action_ignorarImpuesto:
					ExonerarImpuesto();
					return true;

				case Resource.Id.action_ExonerarISV:
					AplicarImpuesto();
					return true;

				case Resource.Id.action_aplicarPromocion:
					AplicarPromocion();
					return true;

				case Resource.Id.action_desaplicarPromociones:
					DesaplicarPromociones();
					return true;

				case Resource.Id.action_imprimir:
					ImprimirComprobante(null, null);
					return true;

				case Resource.Id.action_enviarPedido:
					// Sending is gated twice, by data validation and by the state rules in
					// PuedeSerEnviado, before the confirmation that leads to EnviarPedido.
					if (!isDataValid()) return true;
					if (!PuedeSerEnviado()) return true;
					MainActivity.Main.Confirm("Confirmación",
											  "¿Confirma que desea enviar el pedido al servidor de Selridor?",
											  EnviarPedido, null);
					return true;

				case Resource.Id.action_notasPedido:
					NotasPedido();
					return true;

				case Resource.Id.action_condicionesPedido:
					CondicionesPedido();
					return true;
			}

			return false;
		}

		/// <summary>
		/// Notes and conditions screens both require a client on the order and otherwise only show
		/// a notice.
		/// </summary>
		async void NotasPedido()
		{
			if (vm.Cliente == null)
			{
				MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del pedido.");
				return;
			}

			await MainActivity.Main.ShowFragment<PedidoEdicionNotas>();
		}

		async void CondicionesPedido()
		{
			if (vm.Cliente == null)
			{
				MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del pedido.");
				return;
			}

			await MainActivity.Main.ShowFragment<PedidoEdicionCondiciones>();
		}

		/// <summary>
		/// Only REGISTRADO orders without a central number, or APROBADO orders, can be sent.
		/// Example: REGISTRADO with NumeroCentral 0 gives true; REGISTRADO with NumeroCentral 1520
		/// gives false; APROBADO gives true whatever its number; any other state gives false.
		/// </summary>
		bool PuedeSerEnviado()
		{
			if (vm.Pedido.CodEstado != "REGISTRADO" && vm.Pedido.CodEstado != "APROBADO")
				return false;

			if (vm.Pedido.CodEstado == "REGISTRADO" && vm.Pedido.NumeroCentral > 0)
				return false;

			return true;
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, each with its own alert: an order
		/// date after today, no client, no product lines, then the promotion rule in
		/// ComprobarPromociones.
		/// </summary>
		public bool isDataValid()
		{
			string msg = "";

			if (vm.Fecha.Date > DateTime.Now.Date)
			{
				MainActivity.Main.Alert("Alerta", "La fecha del pedido no debe ser mayor a la fecha actual.");
				return false;
			}

			if (vm.Cliente == null)
				msg = "El cliente del pedido no ha sido ingresado.";
			else if (vm.Detalles.Count == 0)
				msg = "El pedido no tiene detalle de productos.";

			if (msg != "")
			{
				MainActivity.Main.Alert("Alerta", msg);
				return false;
			}

			return ComprobarPromociones();
		}

		/// <summary>
		/// Promotions are mandatory only when none are applied and the parameter
		/// AplicacionPromocionesOpcional reads "false" in any casing; then the applicable list is
		/// refreshed and any entry in it blocks sending.
		/// </summary>
		bool ComprobarPromociones()
		{
			if (vm.PromocionesAplicadas.Count == 0 &&
				Globals.Params["AplicacionPromocionesOpcional"].Valor.ToUpper() == "FALSE")
			{
				// Si no hay promociones aplicadas, verificamos si hay promociones pendientes...
				vm.RefrescarPromocionesAplicables();

				if (vm.PromocionesAplicables.Count > 0)
				{
					MainActivity.Main.Alert("Alerta", "Debe aplicarse al menos una promoción al pedido.");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Sends at once if a session exists; otherwise opens a login dialog whose completion
		/// callback is HacerEnviarPedido, so both paths end in the same method.
		/// </summary>
		void EnviarPedido(object sender, DialogClickEventArgs e)
		{
			// Enviar Pedido al Server
			if (AutenticacionBL.EstaAutenticado)
			{
				HacerEnviarPedido(true, null, null);
			}
			else
			{
				var ft = MainActivity.Main.SupportFragmentManager.BeginTransaction();
				var loginDialog = new LoginDialog { MustBeAdmin = false };
				loginDialog.LoginDoneHandler += new LoginDialog.LoginDone(HacerEnviarPedido);

				loginDialog.Show(ft, "login_dialog");
			}
		}

		/// <summary>
		/// Its signature matches LoginDialog.LoginDone so it can serve as the login callback; the
		/// ok flag and credentials are not read in the body.
		/// </summary>
		async void HacerEnviarPedido(bool ok, string userName, string pwd)
		{
			// Removes the login dialog by its tag, if it is still attached, before showing the
			// wait dialog.
			var prev = Activity.SupportFragmentManager.FindFragmentByTag("login_dialog");
			if (prev != null)
			{
				var ft = Activity.SupportFragmentManager.BeginTransaction();
				ft.Remove(prev);
				ft.Commit();
			}

			var pd = new WaitDialog(Activity, "Enviando Pedido", "Por favor espere...");
			pd.Show();

			GenericListCallResult<PedidoDTO> callRes;
			// The returns inside the try still pass through finally, so the wait dialog is hidden
			// on every outcome, including failures.
			try
			{
				callRes = await VentasBL.EnviarPedido(vm);
				// A failed call shows "Error" for unexpected errors and "Alerta" for business
				// rejections, then stops without touching the local order.
				if (!callRes.Ok)
				{
					if (callRes.IsUnexpectedError)
					{
						MainActivity.Main.Alert("Error", callRes.Message);
						return;
					}

					MainActivity.Main.Alert("Alerta", callRes.Message);
					return;
				}

				// Lists and tab labels are rebuilt from vm after the call; a label shows a count
				// only when its list is non-empty, e.g. "DETALLES (3)".
				adapterDetalles.SetLista(vm.Detalles);
				txtLabelDetalles.Text = "DETALLES";
				if (vm.Detalles.Count > 0)
				{
					txtLabelDetalles.Text = string.Format("DETALLES ({0:N0})", vm.Detalles.Count);
				}

				adapterPromos.SetLista(vm.PromocionesAplicadas);
				txtLabelNotas.Text = "PROMOCIONES";
				if (vm.PromocionesAplicadas.Count > 0)
				{
					txtLabelNotas.Text = string.Format("PROMOCIONES ({0:N0})", vm.PromocionesAplicadas.Count);
				}
			}
			catch (BusinessException ex)
			{
				MainActivity.Main.Alert("Alerta", ex.Message);
				return;
			}
			catch (Exception ex)
			{
				MainActivity.Main.Alert("Error", ex.Message);
				return;
			}
			finally
			{
				pd.Hide();
			}

			// Only the first returned order is used; its server id, central number, state and
			// state cause overwrite the local copy, which is then saved.
			var res = callRes.Lista[0];

			vm.Pedido.Id = res.Id;
			vm.Pedido.NumeroCentral = res.NumeroCentral;
			vm.Pedido.CodEstado = res.CodEstado;
			vm.Pedido.DescEstado = res.DescEstado;
			vm.Pedido.CodCausaEstado = res.CodCausaEstado;
			vm.Pedido.DescCausaEstado = res.DescCausaEstado;
			vm.SalvarCambios();

			// Redrawing after the save shows the new central number, and HabilitaMenus hides
			// sending once the new state fails PuedeSerEnviado.
			RefrescarEncabezado();
			HabilitaMenus();

			// Mostramos el mensaje correspondiente
			string msg = "";
			// A FACTURADO result gets a fixed message; any other state shows its description and
			// cause, and both end by offering to print.
			if (res.CodEstado == "FACTURADO")
			{
				msg = "El pedido ha sido facturado.";
			}
			else
			{
				msg = string.Format("Estado: {0}\r\nCausa: {1}", res.DescEstado, res.DescCausaEstado);
			}

			MainActivity.Main.Confirm("Pedido Enviado",
									  msg + "\r\n\r\n¿Desea imprimir el comprobante del pedido?",
									  ImprimirComprobante, null);
		}

		/// <summary>
		/// Used both as a dialog callback and directly from the menu with null arguments, neither
		/// of which it reads. Printing runs on the thread pool so the UI stays responsive; the
		/// alerts after the await come back on the UI context.
		/// </summary>
		async void ImprimirComprobante(object sender, DialogClickEventArgs e)
		{
			try
			{
				await Task.Run(() => { vm.ImprimirPedido(); });

				MainActivity.Main.Alert("Aviso", "El pedido ha sido enviado a la impresora.");
			}
			catch (BusinessException ex)
			{
				MainActivity.Main.Alert("Advertencia", ex.Message);
			}
			catch (Exception ex)
			{
				MainActivity.Main.Alert("Error Desconocido", ex.Message);
			}
		}

		/// <summary>
		/// Asks for confirmation; only the ACEPTAR button continues to DesaplicarPromocionesOk.
		/// </summary>
		void DesaplicarPromociones()
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
			alert.SetTitle("Confirmación");
			alert.SetMessage("¿Confirma que desea desaplicar las promociones aplicadas al pedido?");
			alert.SetPositiveButton("ACEPTAR", DesaplicarPromocionesOk);
			alert.SetNegativeButton("CANCELAR", (EventHandler<DialogClickEventArgs>)null);
			alert.Create().Show();
		}

		/// <summary>
		/// After removing every promotion, both lists, totals and menus are refreshed; promotions
		/// may change lines and totals, hence the full redraw.
		/// </summary>
		void DesaplicarPromocionesOk(object sender, DialogClickEventArgs e)
		{
			vm.DesaplicarPromociones();

			// Refrescamos la interfaz y mostramos el mensaje correspondiente
			adapterPromos.SetLista(vm.PromocionesAplicadas);
			txtLabelNotas.Text = "PROMOCIONES";
			if (vm.PromocionesAplicadas.Count > 0)
			{
				txtLabelNotas.Text = string.Format("PROMOCIONES ({0:N0})", vm.PromocionesAplicadas.Count);
			}

			adapterDetalles.SetLista(vm.Detalles);
			RefrescarTotales();
			HabilitaMenus();
			// Unlike other refreshes, this label always includes the count, even "DETALLES (0)".
			txtLabelDetalles.Text = string.Format("DETALLES ({0:N0})", vm.Detalles.Count);

			AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
			alert.SetTitle("Aviso");
			alert.SetMessage("Las promociones se han desaplicado correctamente.");
			alert.SetPositiveButton("ACEPTAR", (EventHandler<DialogClickEventArgs>)null);
			alert.Create().Show();
		}

		/// <summary>
		/// The client check here uses objClienteID, not vm.Cliente. Applicable promotions are
		/// refreshed first so the selector opens only when there is at least one.
		/// </summary>
		async void AplicarPromocion()
		{
			// Verificamos que se haya seleccionado el cliente
			if (vm.Pedido.objClienteID == 0)
			{
				MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del pedido.");
				return;
			}

			// Obtenemos la lista de promociones aplicables
			vm.RefrescarPromocionesAplicables();

			// Verificamos que haya promociones aplicables
			if (vm.PromocionesAplicables.Count == 0)
			{
				AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
				alert.SetTitle("Alerta");
				alert.SetMessage("No se encontraron promociones aplicables al pedido.");
				alert.SetPositiveButton("ACEPTAR", (EventHandler<DialogClickEventArgs>)null);
				alert.Create().Show();

				return;
			}

			// Cargamos la pantalla selectora de promos
			await MainActivity.Main.ShowFragment<SelectorPromociones>();
		}

		/// <summary>
		/// Silently does nothing outside REGISTRADO and APROBADO. The prompt is pre-filled with the
		/// current AutorizacionDGI value, and the result arrives in
		/// DialogAutorizacionDGI_OnAceptar.
		/// </summary>
		void ExonerarImpuesto()
		{
			if (vm.Pedido.CodEstado != "REGISTRADO" && vm.Pedido.CodEstado != "APROBADO")
				return;

			if (vm.Pedido.objClienteID == 0)
			{
				MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del pedido.");
				return;
			}

			var ft = Activity.SupportFragmentManager.BeginTransaction();
			var dialog = new InputBoxDialog("Exonerar Impuesto", "Autorización DGI", vm.Pedido.AutorizacionDGI);
			dialog.OnAceptar += DialogAutorizacionDGI_OnAceptar;
			dialog.Show(ft, "autorizacion_dialog");
		}

		/// <summary>
		/// Removes the prompt by its tag, passes the entered authorization to the exemption, then
		/// redraws lines, totals and menus.
		/// </summary>
		void DialogAutorizacionDGI_OnAceptar(string valor)
		{
			var prev = Activity.SupportFragmentManager.FindFragmentByTag("autorizacion_dialog");
			if (prev != null)
			{
				var ft = Activity.SupportFragmentManager.BeginTransaction();
				ft.Remove(prev);
				ft.Commit();
			}

			vm.ExonerarImpuesto(valor);
			adapterDetalles.SetLista(vm.Detalles);
			RefrescarTotales();
			HabilitaMenus();
		}

		/// <summary>
		/// Reverse of ExonerarImpuesto, with the same state and client guards but no prompt.
		/// </summary>
		void AplicarImpuesto()
		{			
			if (vm.Pedido.CodEstado != "REGISTRADO" && vm.Pedido.CodEstado != "APROBADO")
				return;

			// Verificamos que se haya seleccionado el cliente
			if (vm.Pedido.objClienteID == 0)
			{
				MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del pedido.");
				return;
			}

			vm.AplicarImpuesto();
			adapterDetalles.SetLista(vm.Detalles);
			RefrescarTotales();
			txtLabelDetalles.Text = string.Format("DETALLES ({0:N0})", vm.Detalles.Count);
			HabilitaMenus();
		}

		/// <summary>
		/// Opening a client file works by publishing it in Globals.ClienteFichaActual before
		/// showing the FichaCliente screen.
		/// </summary>
		async void MostrarFichaCliente()
		{
			if (vm.Cliente == null)
			{
				MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del pedido.");
				return;
			}

			// Cargamos la ficha del cliente
			Globals.ClienteFichaActual = new ClienteFichaVM(vm.Cliente.Cliente);
			await MainActivity.Main.ShowFragment<FichaCliente>();
		}

		/// <summary>
		/// The selector is tagged with origin "PED"; for each chosen product it opens a quantity
		/// dialog and chains the selector's own action to that dialog's ProductoNuevoAgregado
		/// event, so the action runs only once a line is actually added.
		/// </summary>
		async void AgregarNuevoProducto()
		{
			if (vm.Pedido.objClienteID == 0)
			{
				AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
				alert.SetTitle("Alerta");
				alert.SetMessage("Seleccione primero el cliente del pedido.");
				alert.SetPositiveButton("ACEPTAR", (EventHandler<DialogClickEventArgs>)null);
				alert.Create().Show();

				return;
			}

			// Cargamos la pantalla selectora de productos
			var fragment = new ProductosSelector();
			fragment.Origen = "PED";
			fragment.ProductoSeleccionado = (prod, accion) =>
			{
				// Ingresamos la cantidad del producto seleccionado
				var ft1 = Activity.SupportFragmentManager.BeginTransaction();
				var diag = new EditDetPedidoDialog(prod.Producto);
				diag.ProductoNuevoAgregado += accion;
				// This tag is shared with EditarDetalle; Dialog_EdicionFinalizada removes the
				// dialog by the same tag.
				diag.Show(ft1, "edit_cant_dialog");
			};
			await MainActivity.Main.ShowFragment(fragment);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Needed for OnCreateOptionsMenu to be called for this fragment.
			HasOptionsMenu = true;
			base.OnCreateView(inflater, container, savedInstanceState);
			var view = inflater.Inflate(Resource.Layout.pedidos_editar_lista, null);

			// Binds the fragment to the global order; every handler below reads vm.
			vm = Globals.PedidoActual;

			layPanelCliente = view.FindViewById<LinearLayout>(Resource.Id.layPanelCliente);
			layNombreCliente = view.FindViewById<LinearLayout>(Resource.Id.layNombreCliente);
			layPanelDetalles = view.FindViewById<RelativeLayout>(Resource.Id.layPanelDetalles);
			listViewDetalles = view.FindViewById<ListView>(Resource.Id.listViewDetalles);
			layPanelNotas = view.FindViewById<RelativeLayout>(Resource.Id.layPanelNotas);

			tabDetalles = view.FindViewById<LinearLayout>(Resource.Id.tabDetalles);
			tabNotas = view.FindViewById<LinearLayout>(Resource.Id.tabNotas);

			indicadorDetalles = view.FindViewById<LinearLayout>(Resource.Id.indicadorDetallePedido);
			indicadorNotas = view.FindViewById<LinearLayout>(Resource.Id.indicadorNotasPedido);

			txtLabelDetalles = view.FindViewById<TextView>(Resource.Id.txtLabelDetalles);
			txtLabelNotas = view.FindViewById<TextView>(Resource.Id.txtLabelNotas);

			txtFecha = view.FindViewById<TextView>(Resource.Id.txtFecha);
			txtRefencia = view.FindViewById<TextView>(Resource.Id.txtRefencia);
			txtNumero = view.FindViewById<TextView>(Resource.Id.txtNumero);
			txtCliente = view.FindViewById<TextView>(Resource.Id.txtCliente);
			txtTipoPrecio = view.FindViewById<TextView>(Resource.Id.txtTipoPrecio);
			txtFecha = view.FindViewById<TextView>(Resource.Id.txtFecha);

			spinCondicion = view.FindViewById<Spinner>(Resource.Id.spinCondicion);

			txtSubtotal = view.FindViewById<TextView>(Resource.Id.txtSubtotal);
			txtDescuento = view.FindViewById<TextView>(Resource.Id.txtDescuento);
			txtImpuesto = view.FindViewById<TextView>(Resource.Id.txtImpuesto);
			txtTotal = view.FindViewById<TextView>(Resource.Id.txtTotal);

			// Captured while the details tab is active, so it holds the active-tab look that
			// MostrarTabNotas and MostrarTabDetalles move between indicators.
			colorActivo = indicadorDetalles.Background;

			layPanelDetalles.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
			layPanelNotas.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
			// Starts with the promotions panel hidden, consistent with currentTab being "DETS".
			layPanelNotas.Visibility = ViewStates.Gone;

			tabDetalles.Click += TabDetalles_Click;
			tabNotas.Click += TabNotas_Click;

			// Swiping on either panel switches to the other tab; see the touch handlers below.
			layPanelDetalles.Touch += ListViewDetalles_Touch;
			layPanelNotas.Touch += TxtNotas_Touch;

			layNombreCliente.Click += TxtCliente_Click;

			if (vm.Cliente != null)
			{
				layPanelCliente.SetBackgroundColor(Resources.GetColor(Resource.Color.color_primario_suave_claro));
			}

			imgFichaCliente = view.FindViewById<ImageView>(Resource.Id.imgFichaCliente);
			imgCxC = view.FindViewById<ImageView>(Resource.Id.imgCxC);

			// Client file and accounts-receivable icons are shown only when the order had a client
			// when the view was built; their click handlers read vm.Cliente.Cliente.
			imgFichaCliente.Visibility = vm.Cliente == null ? ViewStates.Gone : ViewStates.Visible;
			imgCxC.Visibility = vm.Cliente == null ? ViewStates.Gone : ViewStates.Visible;

			imgFichaCliente.Click += async delegate
			{
				// Cargamos la ficha del cliente
				Globals.ClienteFichaActual = new ClienteFichaVM(vm.Cliente.Cliente);
				await MainActivity.Main.ShowFragment<FichaCliente>();
			};

			imgCxC.Click += async delegate
			{
				// Cargamos la ficha del cliente
				Globals.ClienteFichaActual = new ClienteFichaVM(vm.Cliente.Cliente);
				await MainActivity.Main.ShowFragment<ConsultaCxC>();
			};

			txtCliente.Enabled = vm.Pedido.CodEstado == "REGISTRADO";

			adapterCondicion = ArrayAdapter.CreateFromResource(Activity, Resource.Array.pedidos_tipo_cond, global::Android.Resource.Layout.SimpleSpinnerItem);
			adapterCondicion.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
			spinCondicion.Adapter = adapterCondicion;

			// The handler is attached before RefrescarEncabezado calls SetSelection, so the
			// initial selection also flows back through SpinCondicion_ItemSelected into
			// vm.Pedido.Tipo.
			spinCondicion.ItemSelected += SpinCondicion_ItemSelected;
			RefrescarEncabezado();


			// Detalles
			adapterDetalles = new PedidoDetallesAdapter(inflater, vm.Detalles, this);
			listViewDetalles.Adapter = adapterDetalles;

			spinCondicion.Enabled = vm.Editable();
			txtCliente.Enabled = vm.Editable();

			txtLabelDetalles.Text = "DETALLES";
			if (vm.Detalles.Count > 0)
			{
				txtLabelDetalles.Text = string.Format("DETALLES ({0:N0})", vm.Detalles.Count);
			}


			// Promociones
			adapterPromos = new PedidoPromocionAdapter(inflater, vm.PromocionesAplicadas, this);
			listViewPromos = view.FindViewById<ListView>(Resource.Id.listViewPromos);
			listViewPromos.Adapter = adapterPromos;

			txtLabelNotas.Text = "PROMOCIONES";
			if (vm.PromocionesAplicadas.Count > 0)
			{
				txtLabelNotas.Text = string.Format("PROMOCIONES ({0:N0})", vm.PromocionesAplicadas.Count);
			}

			return view;
		}

		/// <summary>
		/// Row-click and FAB handlers that forward to the shared edit and add methods.
		/// </summary>
		private void FabAgregar_Click(object sender, EventArgs e)
		{
			AgregarNuevoProducto();
		}

		/// <summary>
		/// Maps the spinner text to the order's payment type: "Contado" gives "CO", any other entry
		/// gives "CR".
		/// </summary>
		private void SpinCondicion_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var spinner = (string)e.Parent.GetItemAtPosition(e.Position);
			vm.Pedido.Tipo = spinner == "Contado" ? "CO" : "CR";
		}

		private void ListViewDetalles_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			EditarDetalle(e.Position);
		}

		/// <summary>
		/// Opens the line editor only on editable orders; Dialog_EdicionFinalizada handles the
		/// result.
		/// </summary>
		public void EditarDetalle(int position)
		{
			if (!vm.Editable())
				return;

			var det = vm.Detalles[position];
			var ft = FragmentManager.BeginTransaction();
			var diag = new EditDetPedidoDialog(det);
			diag.EdicionFinalizada += Dialog_EdicionFinalizada;
			diag.Show(ft, "edit_cant_dialog");
		}

		/// <summary>
		/// When nothing changed it returns without redrawing and also without removing the dialog
		/// by tag; otherwise totals, promotions and lines are all redrawn, since editing a line can
		/// affect promotions.
		/// </summary>
		void Dialog_EdicionFinalizada(bool huboCambio)
		{
			// Refrescamos la interfaz
			if (!huboCambio)
				return;

			RefrescarTotales();

			adapterPromos.SetLista(vm.PromocionesAplicadas);
			txtLabelNotas.Text = "PROMOCIONES";
			if (vm.PromocionesAplicadas.Count > 0)
			{
				txtLabelNotas.Text = string.Format("PROMOCIONES ({0:N0})", vm.PromocionesAplicadas.Count);
			}

			adapterDetalles.SetLista(vm.Detalles);
			txtLabelDetalles.Text = "DETALLES";
			if (vm.Detalles.Count > 0)
			{
				txtLabelDetalles.Text = string.Format("DETALLES ({0:N0})", vm.Detalles.Count);
			}

			var prev = Activity.SupportFragmentManager.FindFragmentByTag("edit_cant_dialog");
			if (prev != null)
			{
				var ft = Activity.SupportFragmentManager.BeginTransaction();
				ft.Remove(prev);
				ft.Commit();			
			}
		}

		/// <summary>
		/// Changing the client is refused once the order has lines. The selector's callback sets
		/// the client on vm; the header is drawn from vm when this screen's view is created again.
		/// </summary>
		async void TxtCliente_Click(object sender, EventArgs e)
		{
			// No permitimos cambiar de cliente en un pedido que ya tiene productos
			if (vm.Detalles.Count > 0)
			{
				AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
				alert.SetTitle("Alerta");
				alert.SetMessage("No es posible cambiar el cliente a un pedido que ya tiene productos.");
				alert.SetPositiveButton("ACEPTAR", (EventHandler<DialogClickEventArgs>)null);
				alert.Create().Show();

				return;
			}

			// Cargamos la pantalla selectora de clientes
			var fragment = new ClientesSelector();
			fragment.ClienteSeleccionado += delegate (ClienteVM cli)
			{
				// Establecemos el cliente en el pedido
				vm.SetCliente(cli);
			};
			await MainActivity.Main.ShowFragment(fragment);
		}

		/// <summary>
		/// Fills the header from vm and then redraws totals, so callers need only this one method
		/// after header-level changes.
		/// </summary>
		public void RefrescarEncabezado()
		{
			txtFecha.Text = vm.Fecha.ToString("dd/MM/yy");
			// Numbers are left-padded with zeros to widths taken from parameters, and zero shows
			// blank. Example: NumeroMovil 42 with CerosRellenoNumRefPedido "6" gives "000042".
			txtRefencia.Text = vm.Pedido.NumeroMovil == 0 ? "" : vm.Pedido.NumeroMovil.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoNumRefPedido"].Valor), '0');
			txtNumero.Text = vm.Pedido.NumeroCentral == 0 ? "" : vm.Pedido.NumeroCentral.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoNumPedido"].Valor), '0');
			txtCliente.Text = vm.NombreCliente;
			txtTipoPrecio.Text = vm.Pedido.DescTipoPrecio;

			// Ajustamos el tipo de condición
			spinCondicion.SetSelection(((ArrayAdapter)spinCondicion.Adapter).GetPosition(vm.Pedido.Tipo == "CR" ? "Crédito" : "Contado"));

			RefrescarTotales();
		}

		/// <summary>
		/// Invariant culture fixes the format regardless of device locale: 1234.5 becomes
		/// "1,234.50".
		/// </summary>
		private void RefrescarTotales()
		{
			txtSubtotal.Text = vm.Pedido.Subtotal.ToString("N2", CultureInfo.InvariantCulture);
			txtDescuento.Text = vm.Pedido.Descuento.ToString("N2", CultureInfo.InvariantCulture);
			txtImpuesto.Text = vm.Pedido.Impuesto.ToString("N2", CultureInfo.InvariantCulture);
			txtTotal.Text = vm.Pedido.Total.ToString("N2", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Stores the pressed row before showing the popup because MenuCtx_MenuItemClick passes -1,
		/// meaning "use currentPosition". Change and delete appear only on editable orders;
		/// view-file and copy-name always appear.
		/// </summary>
		private void ListViewDetalles_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			currentPosition = e.Position;

			var popup = new PopupMenu(Activity, e.View);
			popup.Inflate(Resource.Menu.lista_detalles_contextual);

			popup.Menu.FindItem(Resource.Id.action_cambiar).SetVisible(vm.Editable());
			popup.Menu.FindItem(Resource.Id.action_eliminar).SetVisible(vm.Editable());

			popup.MenuItemClick += MenuCtx_MenuItemClick;
			popup.Show();
		}

		private void MenuCtx_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
		{
			switch (e.Item.ItemId)
			{
				case Resource.Id.action_cambiar:
					EditarDetalle(currentPosition);
					break;

				case Resource.Id.action_eliminar:
					EliminarDetalle(-1);
					break;

				case Resource.Id.action_verFicha:
					VerFichaDetalle(-1);
					break;

				case Resource.Id.action_copiarNombreProducto:
					CopiarNombreProductoDetalle(-1);
					break;
			}
		}

		/// <summary>
		/// Deletion is limited to REGISTRADO and APROBADO orders. -1 reuses the stored row; any
		/// other position also becomes the stored row, which EliminarDetallePedido reads after the
		/// confirmation.
		/// </summary>
		public void EliminarDetalle(int position)
		{
			if (vm.Pedido.CodEstado != "REGISTRADO" && vm.Pedido.CodEstado != "APROBADO")
				return;

			if (position != -1)
			{
				currentPosition = position;
			}

			var det = vm.Detalles[currentPosition];

			AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
			alert.SetTitle("Confirmación");
			alert.SetMessage(string.Format("¿Confirma que desea eliminar el producto '{0}' del pedido?", det.NombreProducto));
			alert.SetPositiveButton("ACEPTAR", EliminarDetalleOk);
			alert.SetNegativeButton("CANCELAR", (EventHandler<DialogClickEventArgs>)null);
			alert.Create().Show();
		}

		private void EliminarDetalleOk(object sender, DialogClickEventArgs e)
		{
			EliminarDetallePedido();
		}

		/// <summary>
		/// vm.EliminarDetalle reports whether removing the line also removed the applied
		/// promotions; only then is the promotions list refreshed, its label reset without a count
		/// and the user told.
		/// </summary>
		private void EliminarDetallePedido()
		{
			var det = vm.Detalles[currentPosition];

			// Eliminamos el detalle
			bool eliminarPromocionesAplicadas = vm.EliminarDetalle(det);

			// Actualizamos la interfaz
			RefrescarTotales();
			adapterDetalles.SetLista(vm.Detalles);
			txtLabelDetalles.Text = string.Format("DETALLES ({0:N0})", vm.Detalles.Count);

			if (eliminarPromocionesAplicadas)
			{
				adapterPromos.SetLista(vm.PromocionesAplicadas);
				txtLabelNotas.Text = "PROMOCIONES";
				MainActivity.Main.Alert("Detalle Eliminado", "Las promociones han sido desaplicadas.");
			}
		}

		// Alternando entre el panel de Detalles y el de Notas del pedido
		static int MIN_DISTANCE = 150;
		float x1 = 0, x2 = 0;

		/// <summary>
		/// Down records the start; Up switches tabs if the finger moved more than MIN_DISTANCE in
		/// either direction. Example: down at 400, up at 220, distance 180 &gt; 150, so it
		/// switches. Otherwise Handled is false so normal touch handling continues.
		/// </summary>
		private void TxtNotas_Touch(object sender, View.TouchEventArgs e)
		{
			if (e.Event.Action == MotionEventActions.Down)
			{
				x1 = e.Event.GetX();
			}
			else if (e.Event.Action == MotionEventActions.Up)
			{
				x2 = e.Event.GetX();
				if (Math.Abs(x2 - x1) > MIN_DISTANCE)
				{
					MostrarTabDetalles();
					e.Handled = true;
					return;
				}
			}
			e.Handled = false;
		}

		private void ListViewDetalles_Touch(object sender, View.TouchEventArgs e)
		{
			if (e.Event.Action == MotionEventActions.Down)
			{
				x1 = e.Event.GetX();
			}
			else if (e.Event.Action == MotionEventActions.Up)
			{
				x2 = e.Event.GetX();
				if (Math.Abs(x2 - x1) > MIN_DISTANCE)
				{
					MostrarTabNotas();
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

		private void TabDetalles_Click(object sender, EventArgs e)
		{
			MostrarTabDetalles();
		}

		/// <summary>
		/// Returns the text colors of the active tab's label; null only if currentTab held neither
		/// known value.
		/// </summary>
		private Android.Content.Res.ColorStateList getCurrentColor()
		{
			if (currentTab == "DETS")
				return txtLabelDetalles.TextColors;
			else if (currentTab == "NOTAS")
				return txtLabelNotas.TextColors;
			else
				return null;
		}

		/// <summary>
		/// Swaps label colors: the notes label takes the active label's colors from getCurrentColor
		/// while details gets the notes label's previous, inactive colors. Indicator, bold style
		/// and panel visibility follow, and it is a no-op if already active.
		/// </summary>
		private void MostrarTabNotas()
		{
			if (currentTab == "NOTAS")
				return;

			indicadorNotas.Background = colorActivo;
			indicadorDetalles.Background = null;

			var _color = txtLabelNotas.TextColors;
			txtLabelNotas.SetTextColor(getCurrentColor());
			txtLabelNotas.SetTypeface(null, TypefaceStyle.Bold);

			txtLabelDetalles.SetTextColor(_color);
			txtLabelDetalles.SetTypeface(null, TypefaceStyle.Normal);

			layPanelDetalles.Visibility = ViewStates.Gone;
			layPanelNotas.Visibility = ViewStates.Visible;

			currentTab = "NOTAS";
		}

		/// <summary>
		/// Mirror of MostrarTabNotas for the details tab.
		/// </summary>
		private void MostrarTabDetalles()
		{
			if (currentTab == "DETS")
				return;

			indicadorDetalles.Background = colorActivo;
			indicadorNotas.Background = null;

			var _color = txtLabelDetalles.TextColors;
			txtLabelDetalles.SetTextColor(getCurrentColor());
			txtLabelDetalles.SetTypeface(null, TypefaceStyle.Bold);

			txtLabelNotas.SetTextColor(_color);
			txtLabelNotas.SetTypeface(null, TypefaceStyle.Normal);

			layPanelDetalles.Visibility = ViewStates.Visible;
			layPanelNotas.Visibility = ViewStates.Gone;

			currentTab = "DETS";
		}

		/// <summary>
		/// Ver la ficha del producto
		/// </summary>
		/// <param name="position"></param>
		public async void VerFichaDetalle(int position)
		{
			// -1 reuses the stored row. The product is looked up by the line's product id and its
			// supplier from Globals.Proveedores, then published in Globals.ProductoFichaActual for
			// FichaProducto to show.
			if (position != -1)
			{
				currentPosition = position;
			}

			var prod = VentasBL.GetProducto(vm.Detalles[currentPosition].Detalle.objProductoID);

			// Guardamos la ficha del producto actual
			var prov = Globals.Proveedores[prod.ObjProveedorID];
			Globals.ProductoFichaActual = new ProductoFichaVM
			{
				Producto = prod,
				Proveedor = string.Format("{0} - {1}", prov.Codigo, prov.Nombre)
			};

			await MainActivity.Main.ShowFragment<FichaProducto>();
		}

		/// <summary>
		/// Copiar Nombre del producto al portapapeles
		/// </summary>
		/// <param name="position"></param>
		public void CopiarNombreProductoDetalle(int position)
		{
			// Reads the line through the adapter and copies "code - name" of its product to the
			// clipboard as plain text.
			if (position != -1)
			{
				currentPosition = position;
			}

			var det = adapterDetalles[currentPosition];
			var prod = VentasBL.GetProducto(det.Detalle.objProductoID);

			var clipboard = (ClipboardManager)MainActivity.Main.GetSystemService(Context.ClipboardService);
			var clip = ClipData.NewPlainText("prod_data", string.Format("{0} - {1}", prod.Codigo, prod.Nombre));
			clipboard.PrimaryClip = clip;

			MainActivity.Main.Alert("Copiar", "El nombre del producto ha sido copiado al portapapeles.");
		}

		/// <summary>
		/// Exposes vm.Editable() to callers outside the fragment.
		/// </summary>
		public bool EsEditable()
		{
			return vm.Editable();
		}

		/// <summary>
		/// -1 reuses the stored promotion row. The promotion is read before the editability check
		/// so the confirmation can name its code and name.
		/// </summary>
		public void DesaplicarPromocion(int position)
		{
			if (position != -1)
			{
				currentPositionPromos = position;
			}

			var pp = adapterPromos[currentPositionPromos];

			if (!vm.Editable())
			{
				MainActivity.Main.Alert("Alerta", "No es posible desaplicar promociones de pedidos que no están en estado de elaboración.");
				return;
			}

			MainActivity.Main.Confirm("Desaplicar Promoción",
									  string.Format("¿Confirma que desea desaplicar la promoción '{0} - {1}'?", pp.PedidoPromocion.CodigoPromocion, pp.PedidoPromocion.NombrePromocion),
									  (sender, e) => DesaplicarPromocionOK(pp, e), null);
		}

		/// <summary>
		/// Removes the promotion found at currentPositionPromos at confirmation time; the sender
		/// argument is not read. ApplicationException is shown as a warning, any other exception as
		/// unknown.
		/// </summary>
		private void DesaplicarPromocionOK(object sender, DialogClickEventArgs e)
		{
			try
			{
				var pp = adapterPromos[currentPositionPromos];

				vm.DesaplicarPromocion(pp);

				adapterPromos.SetLista(vm.PromocionesAplicadas);
				txtLabelNotas.Text = "PROMOCIONES";
				if (vm.PromocionesAplicadas.Count > 0)
				{
					txtLabelNotas.Text = string.Format("PROMOCIONES ({0:N0})", vm.PromocionesAplicadas.Count);
				}

				adapterDetalles.SetLista(vm.Detalles);
				txtLabelDetalles.Text = "DETALLES";
				if (vm.Detalles.Count > 0)
				{
					txtLabelDetalles.Text = string.Format("DETALLES ({0:N0})", vm.Detalles.Count);
				}
				RefrescarTotales();

				MainActivity.Main.Alert("Aviso", "La promoción ha sido desaplicada.");
			}
			catch (ApplicationException ex)
			{
				MainActivity.Main.Alert("Advertencia", ex.Message);
			}
			catch (Exception ex)
			{
				MainActivity.Main.Alert("Error Desconocido", ex.Message);
			}
		}
	}
}
