/*
 * Edits the return held in Globals.DevolucionActual. It binds the header fields to text views and
 * lets the user pick the client, reason, processing type, total/partial mode and flags through
 * selector dialogs. It lists the non-deleted detail lines through a DevolucionDetalleAdapter,
 * which calls back into the IComandosDevolucionDetalle methods by list position. Most edits go
 * through the view model and are followed by RefrescarEncabezado, plus RefrescarDetalles when
 * lines change, so _detalles and the adapter stay aligned. HabilitaMenus recomputes the menu items
 * from vm.Editable(), the state code and the processing type. Sending, printing and order lookup
 * run behind a wait dialog and report failures as alerts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BraviRia.Adapters;
using BraviRia.Activities;
using BraviRia.Helpers;
using DorraNex;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.ViewModel;

namespace BraviRia.Fragments
{
    public class DevolucionEdicion : Fragment, ISelridorFragment, IComandosDevolucionDetalle
    {
        /// <summary>
        /// The return being edited, copied from Globals.DevolucionActual in OnCreateView; every
        /// handler reads and writes through this reference.
        /// </summary>
        DevolucionVM vm;
        /// <summary>
        /// Snapshot of the non-deleted lines in the order the adapter shows them. Every position
        /// passed back by the adapter indexes this list, so it must be rebuilt by RefrescarDetalles
        /// after any change to vm.Detalles, or positions would point at shifted or removed items.
        /// </summary>
        List<DevolucionDetalleVM> _detalles;
        LinearLayout layPanelCliente;
        LinearLayout layNombreCliente;
        TextView tvCliente;
        TextView tvFecha;
        TextView tvReferencia;
        TextView tvNumero;
        TextView tvMotivoPreregistro;
        TextView tvMotivo;
        TextView tvTramite;
        TextView tvTipo;
        TextView tvPedido;
        TextView tvNotaInmediata;
        TextView tvNotas;
        TextView tvTotal;
        TextView tvTituloDetalles;
        ListView listViewDetalles;
        ImageView imgFichaCliente;
        ImageView imgCxC;

        /// <summary>
        /// Completes with true after a one-millisecond background wait; the fragment's data is read
        /// in OnCreateView instead.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() => System.Threading.Thread.Sleep(1));
            return true;
        }

        DevolucionDetalleAdapter adapterDetalle;
        /// <summary>
        /// IdLocal 0 marks a return not yet stored locally, so it gets the "new" title. For
        /// example, IdLocal 0 gives dev_edit_titulo_new and IdLocal 15 gives dev_edit_titulo.
        /// </summary>
        public int TitleId
        {
            get { return (Globals.DevolucionActual.Devolucion.IdLocal == 0 ? Resource.String.dev_edit_titulo_new : Resource.String.dev_edit_titulo); }
        }
        public bool RequiereConfig { get { return true; } }
        public bool RequiereSyncro { get { return true; } }
        public bool RequiereAutenticacion { get { return true; } }
        public bool OnBackPressed()
        {
            return true;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Hold the line and lot picked in Eliminar or EliminarLote until the confirmation callback
        /// runs, because the callback only receives the dialog arguments. A second delete request
        /// before confirming overwrites them.
        /// </summary>
        DevolucionDetalleVM detEditar;
        DevolucionDetalleLoteVM detLoteEditar;
        IMenu _menu;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Needed so Android calls OnCreateOptionsMenu, which is where _menu is captured for
            // HabilitaMenus.
            this.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.F_dev_edit, null);
            vm = Globals.DevolucionActual;

            layPanelCliente = view.FindViewById<LinearLayout>(Resource.Id.layPanelCliente);
            layNombreCliente = view.FindViewById<LinearLayout>(Resource.Id.layNombreCliente);
            tvCliente = view.FindViewById<TextView>(Resource.Id.tvCliente);
            tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha);
            tvReferencia = view.FindViewById<TextView>(Resource.Id.tvReferencia);
            tvNumero = view.FindViewById<TextView>(Resource.Id.tvNumero);
            tvMotivoPreregistro = view.FindViewById<TextView>(Resource.Id.tvMotivoPreregistro);
            tvMotivo = view.FindViewById<TextView>(Resource.Id.tvMotivo);
            tvTramite = view.FindViewById<TextView>(Resource.Id.tvTramite);
            tvTipo = view.FindViewById<TextView>(Resource.Id.tvTipo);
            tvPedido = view.FindViewById<TextView>(Resource.Id.tvPedido);
            tvNotaInmediata = view.FindViewById<TextView>(Resource.Id.tvNotaInmediata);
            tvNotas = view.FindViewById<TextView>(Resource.Id.tvNotas);
            tvTotal = view.FindViewById<TextView>(Resource.Id.tvTotal);
            tvTituloDetalles = view.FindViewById<TextView>(Resource.Id.tvTituloDetalles);
            listViewDetalles = view.FindViewById<ListView>(Resource.Id.gridDetalle);

            // Expired-product returns have a fixed reason, so the reason field is hidden. The
            // pre-registration toggle is widened to take its place in the row.
            if (vm.Devolucion.DeVencido)
            {
                tvMotivo.Text = "PRODUCTO VENCIDO";
                tvMotivo.SetBackgroundColor(Color.Transparent);
                tvMotivo.Visibility = ViewStates.Gone;
                tvMotivoPreregistro.Text = "() Preregistro";
                // LayoutParameters is cast, edited and reassigned so the new weight takes effect
                // in the parent LinearLayout.
                var parms = (LinearLayout.LayoutParams)tvMotivoPreregistro.LayoutParameters;
                parms.Weight=65.65F;
                tvMotivoPreregistro.LayoutParameters = parms;
            }
            // The client picker is wired in every case; TxtCliente_Click itself refuses the change
            // once the return has lines.
            layNombreCliente.Click += TxtCliente_Click;
            // The panel gets a colored background only when a client is set, and expired returns
            // use a different color from the confirmed-element resource color.
            if (vm.Cliente != null)
            {
                if (vm.Devolucion.DeVencido)
                {
                    layPanelCliente.SetBackgroundColor(Color.ParseColor("#e91e63"));
                }
                else
                {
                    layPanelCliente.SetBackgroundColor(Resources.GetColor(Resource.Color.bgElementoConfirmado));
                }
            }
            if (!vm.Devolucion.DeVencido)
            {
                // The reason picker exists only for non-expired returns. It requires an editable
                // return and a chosen client first.
                tvMotivo.Click += (object sender, EventArgs e) =>
                {
                    if (!vm.Editable())
                    {
                        return;
                    }
                    if (vm.Cliente == null)
                    {
                        MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente de la devolución.");
                        return;
                    }

                    // Builds the catalog from every entry in Globals.MotivosDev. The selection
                    // callback applies the reason through CambiaMotivoTramite, redraws the header
                    // and closes the dialog by the same tag used in Show.
                    var selector = new SelectorValorCatalogo(Globals.MotivosDev.Values.ToList().Select(obj => new ValorCatalogoVM { Id = obj.Id, Codigo = obj.Codigo, Descripcion = obj.Descripcion }).ToList(), "Motivo Devolución",
                        null, null, null, null, valor =>
                        {
                            vm.CambiaMotivoTramite(valor);
                            RefrescarEncabezado();
                            MainActivity.Main.RemoveFragment("dev_edit_sel_motivo");
                        });
                    FragmentTransaction t = FragmentManager.BeginTransaction();
                    selector.Show(t, "dev_edit_sel_motivo");
                };
            }
            tvTramite.Click += (object sender, EventArgs e) =>
            {
                if (!vm.Editable())
                {
                    return;
                }

                // For non-expired returns a reason must be chosen, and only the reason code
                // "DAÑADO" lets the user pick the processing type. Any other code makes the click
                // do nothing. Expired returns skip this check.
                if (!vm.Devolucion.DeVencido)
                {
                    if (string.IsNullOrWhiteSpace(vm.Devolucion.CodMotivo))
                    {
                        MainActivity.Main.Alert("Aviso", "Seleccione primero el motivo de la devolución.");
                        return;
                    }
                    if (vm.Devolucion.CodMotivo != "DAÑADO")
                    {
                        return;
                    }
                }
                if (vm.Cliente == null)
                {
                    MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente de la devolución.");
                    return;
                }
                // Only two processing codes exist, RE and NC. RefrescarEncabezado, HabilitaMenus
                // and the immediate-note toggle all compare against these exact codes.
                List<ValorCatalogoVM> catalogo = new List<ValorCatalogoVM>
                {
                    new ValorCatalogoVM { Id = 1, Codigo = "RE", Descripcion = "Reposición" },
                    new ValorCatalogoVM { Id = 1, Codigo = "NC", Descripcion = "Nota de Crédito" }
                };
                var selector = new SelectorValorCatalogo(catalogo, "Tipo Trámite",
                    null, null, null, null, valor =>
                    {
                        // The choice is saved before the menus are refreshed because the costing
                        // item is shown only when TipoTramite is "NC".
                        vm.CambiaTipoTramite(valor.Codigo);
                        vm.SalvarEncabezado();
                        RefrescarEncabezado();
                        HabilitaMenus();
                        MainActivity.Main.RemoveFragment("dev_edit_sel_tipo_tramite");
                    });
                FragmentTransaction t = FragmentManager.BeginTransaction();
                selector.Show(t, "dev_edit_sel_tipo_tramite");
            };
            tvTipo.Click += (object sender, EventArgs e) =>
            {
                if (!vm.Editable())
                {
                    return;
                }
                if (vm.Cliente == null)
                {
                    MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente de la devolución.");
                    return;
                }
                List<ValorCatalogoVM> catalogo = new List<ValorCatalogoVM>
                {
                    new ValorCatalogoVM { Id = 1, Codigo = "T", Descripcion = "Total" },
                    new ValorCatalogoVM { Id = 1, Codigo = "P", Descripcion = "Parcial" }
                };
                var selector = new SelectorValorCatalogo(catalogo, "Tipo Devolución",
                    null, null, null, null, valor =>
                    {
                        // "T" runs the full-return path in DevolucionTotal. "P" only marks the
                        // return as partial and leaves the lines untouched.
                        DevolucionTotal(valor.Codigo == "T");
                        RefrescarEncabezado();
                        HabilitaMenus();
                        MainActivity.Main.RemoveFragment("dev_edit_sel_tipo");
                    });
                FragmentTransaction t = FragmentManager.BeginTransaction();
                selector.Show(t, "dev_edit_sel_tipo");
            };
            // Toggles immediate application of the credit note. Each guard returns silently, so
            // nothing happens for a pre-registered return that already has a central number, for a
            // sent return, or when TipoTramite is anything but "NC" (for example "RE").
            tvNotaInmediata.Click += (object sender, EventArgs e) =>
            {
                var dev = vm.Devolucion;
                if (dev.PreRegistro && dev.NumeroCentral > 0)
                {
                    return;
                }
                if (dev.CodEstado == "ENVIADA")
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(dev.TipoTramite) || dev.TipoTramite != "NC")
                {
                    return;
                }
                // The flag is flipped and saved at once, then the header and menus are redrawn to
                // show the new marker.
                dev.AplicacionInmediata = !dev.AplicacionInmediata;
                vm.SalvarEncabezado();
                RefrescarEncabezado();
                HabilitaMenus();
            };
            // The pre-registration toggle exists only for expired returns. It is hidden when the
            // parameter reads "false" in any letter case, since the value is lowercased before the
            // comparison.
            if (vm.Devolucion.DeVencido)
            {
                if (Globals.Params["PermitirPreregistroDevoluciones"].Valor.ToLower() == "false")
                {
                    tvMotivoPreregistro.Visibility = ViewStates.Gone;
                }
                else
                {
                    tvMotivoPreregistro.Click += (object sender, EventArgs e) =>
                    {
                        var dev = vm.Devolucion;
                        if (dev.PreRegistro && dev.NumeroCentral > 0)
                        {
                            return;
                        }
                        if (dev.CodEstado == "ENVIADA")
                        {
                            return;
                        }
                        // Pre-registration cannot change once any non-deleted line exists; only
                        // lines not marked Deleted count.
                        if (vm.Detalles.Where(x => !x.Detalle.Deleted).Count()>0)
                        {
                            MainActivity.Main.Alert("Aviso", "No es posible cambiar este campo cuando la devolución ya tiene productos.");
                            return;
                        }
                        // Only the in-memory flag changes here, followed by a redraw of the header
                        // and menus.
                        dev.PreRegistro = !dev.PreRegistro;
                        RefrescarEncabezado();
                        HabilitaMenus();
                    };
                }
            }


            imgFichaCliente = view.FindViewById<ImageView>(Resource.Id.imgInfoCliente);
            imgCxC = view.FindViewById<ImageView>(Resource.Id.imgInfoCxC);

            // Visibility of the two info icons is decided once, from whether a client exists when
            // the view is built; RefrescarEncabezado does not touch it.
            imgFichaCliente.Visibility = (vm.Cliente == null ? ViewStates.Gone : ViewStates.Visible);
            imgCxC.Visibility = (vm.Cliente == null ? ViewStates.Gone : ViewStates.Visible);
            imgFichaCliente.Click += async (object sender, EventArgs e) =>
            {
                // The client sheet and receivables screens take their client from
                // Globals.ClienteFichaActual, so it is set before each navigation.
                Globals.ClienteFichaActual = new ClienteFichaVM(vm.Cliente.Cliente);
                await MainActivity.Main.ShowFragment<FichaCliente>();
            };
            imgCxC.Click += async (object sender, EventArgs e) =>
            {
                Globals.ClienteFichaActual = new ClienteFichaVM(vm.Cliente.Cliente);
                await MainActivity.Main.ShowFragment<ConsultaCxC>();
            };

            tvCliente.Enabled = vm.Editable();

            RefrescarEncabezado();

            // Only non-deleted lines are shown. The adapter also receives whether the return is
            // tied to an order (ObjPedidoDevueltoID > 0).
            _detalles = vm.Detalles.Where(x => !x.Detalle.Deleted).ToList<DevolucionDetalleVM>();

            adapterDetalle = new DevolucionDetalleAdapter(inflater, _detalles, vm.Devolucion.ObjPedidoDevueltoID > 0, this);
            listViewDetalles.Adapter = adapterDetalle;
            // N0 formats the count with the current culture's grouping and no decimals, e.g. 3
            // lines gives "PRODUCTOS DEVUELTOS (3)".
            tvTituloDetalles.Text = string.Format("PRODUCTOS DEVUELTOS ({0:N0})", _detalles.Count);

            return view;
        }
        /// <summary>
        /// Sets Parcial to the opposite of total. Only the total path asks the view model to fill
        /// the return, saves the whole return and redraws both the header and the lines. Choosing
        /// partial just sets Parcial to true with no save here.
        /// </summary>
        void DevolucionTotal(bool total)
        {
            vm.Devolucion.Parcial = !total;
            if (total)
            {
                vm.DevolucionTotal(true);
                vm.SalvarDevolucion();
                RefrescarEncabezado();
                RefrescarDetalles();
            }
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.dev_edit_menu, menu);
            // Kept so HabilitaMenus can reach the items later; HabilitaMenus reads _menu, which is
            // assigned only here.
            _menu = menu;
            HabilitaMenus();
        }
        /// <summary>
        /// Adding products, bringing an order and sending are shown only while the return is
        /// editable. Printing is shown once the state is "ENVIADA" or the return is OffLine, and
        /// costing only for TipoTramite "NC". The notes item is not touched, so it keeps its
        /// inflated visibility.
        /// </summary>
        void HabilitaMenus()
        {
            this._menu.FindItem(Resource.Id.dev_edit_menu_producto).SetVisible(vm.Editable());
            this._menu.FindItem(Resource.Id.dev_edit_menu_traer).SetVisible(vm.Editable());
            this._menu.FindItem(Resource.Id.dev_edit_menu_enviar).SetVisible(vm.Editable());
            this._menu.FindItem(Resource.Id.dev_edit_menu_imprimir).SetVisible(vm.Devolucion.CodEstado == "ENVIADA" || vm.Devolucion.OffLine);
            this._menu.FindItem(Resource.Id.dev_edit_menu_costo).SetVisible(vm.Devolucion.TipoTramite == "NC");
        }
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Ids not listed fall through to false, leaving the item for other handlers.
            switch (item.ItemId)
            {
                case Resource.Id.dev_edit_menu_producto:
                    this.AgregarProducto();
                    return true;
                case Resource.Id.dev_edit_menu_traer:
                    this.DevolverPedido();
                    return true;
                case Resource.Id.dev_edit_menu_notas:
                    EditarNotas();
                    return true;
                case Resource.Id.dev_edit_menu_enviar:
                    Enviar();
                    return true;
                case Resource.Id.dev_edit_menu_costo:
                    VerCosteo();
                    return true;
                case Resource.Id.dev_edit_menu_imprimir:
                    Imprimir();
                    return true;
            }

            return false;
        }


        async void VerCosteo()
        {
            await MainActivity.Main.ShowFragment<DevolucionCosto>();
        }
        void Imprimir()
        {
            // Printing always asks for confirmation first; the work happens in
            // ImprimirDevolucionOK.
            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea imprimir la devolución?",
                (sender, e) => ImprimirDevolucionOK(sender, e));
        }
        async void ImprimirDevolucionOK(object sender, DialogClickEventArgs e)
        {
            WaitDialog pd = new WaitDialog(this.Activity, "Imprimiendo Devolución", "Por favor espere...");
            pd.Show();
            try
            {
                // vm.Imprimir runs on a pool thread so the wait dialog stays responsive. On
                // failure the dialog is hidden before the alert, and the finally block hides it
                // only if it is still showing.
                await Task.Run(() =>
                {
                    vm.Imprimir(true);
                });
                MainActivity.Main.Alert("Aviso", "La devolución ha sido enviada a la impresora.");
            }
            catch (BusinessException ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Advertencia", ex.Message);
            }
            catch (Exception ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", "Error al imprimir.\r\n" + ex.Message);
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
        /// Sending runs in two phases. This method validates and builds the confirmation text, and
        /// EnviarDevolucionOK does the send after the user accepts. A non-editable return is
        /// rejected with its state code in the message.
        /// </summary>
        async void Enviar()
        {
            if (!vm.Editable())
            {
                MainActivity.Main.Alert("Alerta", $"No puede enviarse una devolución en estado '{vm.Devolucion.CodEstado}'.");
                return;
            }

            WaitDialog pd = new WaitDialog(this.Activity, "Comprobando Envío", "Por favor espere...");
            pd.Show();
            try
            {
                // A false validation result ends the flow without an alert of its own here; the
                // finally block still hides the wait dialog.
                if (!await vm.ValidarEnvio())
                {
                    return;
                }
                string msg = "¿Confirma que desea enviar la devolución al servidor de Selridor?";
                // Picks the confirmation text in order. It starts with the default question, is
                // replaced by the pending-for-lack-of-coverage warning, and then by server
                // observations when online emission is possible and observations exist. When both
                // apply, the observations text wins because it is assigned last.
                if (await vm.CheckQuedaraPendienteEnvio())
                {
                    msg = "La devolución no será enviada por falta de cobertura\r\nEl comprobante será impreso y quedará pendiente de enviarse.\r\n\r\n¿Desea continuar?";
                }

                if (await vm.PuedeEmitirseOnline())
                {
                    string msgObservaciones = await DevolucionesBL.GetObservacionesDevol(vm);
                    if (!string.IsNullOrEmpty(msgObservaciones))
                    {
                        // Observations use ".LF." as a line-break marker, e.g. "Precio
                        // revisado.LF.Lote parcial" becomes two lines followed by the question.
                        msg = $"{msgObservaciones.Replace(".LF.", "\r\n")}\r\n ¿Confirma que desea enviar la devolución al servidor de Selridor?";
                    }
                }

                // The wait dialog is hidden before the confirmation so it does not sit over it.
                pd.Hide();
                MainActivity.Main.Confirm("Confirmación", msg,
                    (sender, e) => EnviarDevolucionOK(sender, e));

            }
            catch (BusinessException ex)
            {
                MainActivity.Main.Alert("Aviso", ex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error", ex.Message);
            }
            finally
            {
                if (pd.IsShowing)
                {
                    pd.Hide();
                }
            }
        }

        async void EnviarDevolucionOK(object sender, DialogClickEventArgs e)
        {
            bool devPendiente = false;

            var dev = vm.Devolucion;
            WaitDialog pd = new WaitDialog(this.Activity, "Enviando Devolución", "Por favor espere...");
            pd.Show();
            try
            {
                // EnviarDevolucion returns whether the return was treated as pending. The header,
                // lines and menus are redrawn afterwards in every case that does not throw, since
                // the state may have changed.
                devPendiente = await vm.EnviarDevolucion();
                pd.Hide();

                RefrescarEncabezado();
                RefrescarDetalles();
                HabilitaMenus();

                // A message is shown only when the state ends as "ENVIADA". In the pending case
                // the receipt is printed with Imprimir(false) on this thread before the alert.
                if (vm.Devolucion.CodEstado == "ENVIADA")
                {
                    if (!devPendiente)
                    {
                        MainActivity.Main.Alert("Aviso", $"La devolución ha sido enviada al servidor, se le ha asignado el número {vm.Devolucion.NumeroCentral}.");
                    }
                    else
                    {
                        vm.Imprimir(false);
                        MainActivity.Main.Alert("Aviso", $"La devolución ha sido enviada al servidor, se le ha asignado el número {vm.Devolucion.NumeroCentral} y ha sido enviada a impresión.");
                    }
                }
            }
            catch (BusinessException ex)
            {
                MainActivity.Main.Alert("Aviso", ex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error", ex.Message);
            }
            finally
            {
                if (pd.IsShowing)
                {
                    pd.Hide();
                }
            }
        }

        void EditarNotas()
        {
            // Notes require a client. The dialog title reads "Editar Notas" only in state
            // "REGISTRADA", and the last constructor argument is true for any other state.
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente.");
                return;
            }
            var tran = this.Activity.SupportFragmentManager.BeginTransaction();
            var dial = new InputBoxMemo(
                (vm.Devolucion.CodEstado == "REGISTRADA" ? "Editar Notas" : "Notas"),
                "Notas", vm.Devolucion.Nota, (vm.Devolucion.CodEstado != "REGISTRADA")
            );

            dial.OnAceptar += DialogEditarNotas_OnAceptar;
            dial.Show(tran, "editar_notas_dev_dialog");
        }

        /// <summary>
        /// Closes the dialog by the same tag used in EditarNotas, then stores the text, saves the
        /// header and redraws it before confirming to the user.
        /// </summary>
        private void DialogEditarNotas_OnAceptar(string valor)
        {
            var prev = this.Activity.SupportFragmentManager.FindFragmentByTag("editar_notas_dev_dialog");
            if (prev != null)
            {
                FragmentTransaction ft = this.Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }
            vm.Devolucion.Nota = valor;
            vm.SalvarEncabezado();
            RefrescarEncabezado();
            MainActivity.Main.Alert("Alerta", "Las notas han sido actualizadas.");
        }
        /// <summary>
        /// Checks service availability behind a wait dialog; the finally block hides the dialog
        /// even if the check throws. The result tells DevolverPedidoDialog whether it may work
        /// online.
        /// </summary>
        async void DevolverPedido()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente de la devolución.");
                return;
            }
            bool isOnline = false;
            WaitDialog pd = new WaitDialog(this.Activity, "Comprobando Conexión", "Por favor espere...");
            pd.Show();
            try
            {
                isOnline = await App.Srv.IsServiceAvailable();
            }
            finally
            {
                pd.Hide();
            }
            var tran = this.Activity.SupportFragmentManager.BeginTransaction();
            var dial = new DevolverPedidoDialog(isOnline, DialogDevolverPedido_OnAceptar);

            dial.Show(tran, "dev_devolver_pedido");
        }

        /// <summary>
        /// Closes the order dialog by its tag first. For a recent order the numbers are just stored
        /// on the return. Otherwise BuscarPedido looks up the order and factura, after which both
        /// the header and the lines are redrawn.
        /// </summary>
        async void DialogDevolverPedido_OnAceptar(int pedido, int factura, bool esReciente)
        {
            var prev = this.Activity.SupportFragmentManager.FindFragmentByTag("dev_devolver_pedido");
            if (prev != null)
            {
                FragmentTransaction ft = this.Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }
            WaitDialog pd = new WaitDialog(this.Activity, "Procesando", "Por favor espere...");
            pd.Show();
            try
            {
                if (esReciente)
                {
                    vm.Devolucion.NumeroFacturaDevuelta = factura;
                    vm.Devolucion.NumeroPedidoDevuelto = pedido;
                }
                else 
                {
                    await vm.BuscarPedido(pedido, factura);
                }
                RefrescarEncabezado();
                RefrescarDetalles();
            }
            catch (BusinessException ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Aviso", ex.Message);
            }
            catch (Exception ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", ex.Message);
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
        /// Opens the product selector with origin "DEV". Each selected product becomes a new,
        /// unsaved line holding its id, "code - name" and whether it requires a lot. The line is
        /// then passed with the selector's action to the lot/quantity dialog in new mode.
        /// </summary>
        async void AgregarProducto()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente de la devolución.");
                return;
            }
            var selectorVM = new ProductosSelector();
            selectorVM.Origen = "DEV";
            selectorVM.ProductoSeleccionado = (prod, accion) =>
            {
                DevolucionDetalleVM det = new DevolucionDetalleVM()
                {
                    Detalle = new SivDevolucionProducto
                    {
                        ObjProductoID = prod.Id,
                        NombreProducto = prod.Codigo + " - " + prod.NombreProducto,
                        LoteRequerido = prod.Producto.LoteRequerido
                    },
                };
                var tran = this.Activity.SupportFragmentManager.BeginTransaction();
                var dial = new DevolucionEditProdLote(this.vm, det, null, true, accion, OnEditarProdLote);
                dial.Show(tran, "edit_cant_dialog");
            };

            await MainActivity.Main.ShowFragment<ProductosSelector>(selectorVM);
        }

        /// <summary>
        /// Shared save callback for every lot/quantity dialog opened here. It persists the line or
        /// lot and the optional manual bonus through the view model, then redraws the header (the
        /// total) and the lines, and returns true.
        /// </summary>
        bool OnEditarProdLote(DevolucionDetalleVM det, DevolucionDetalleLoteVM detLote, int? bonifManual)
        {
            this.vm.SalvarProductoLote(det, detLote, bonifManual);
            this.RefrescarEncabezado();
            this.RefrescarDetalles();
            return true;
        }

        /// <summary>
        /// Rebuilds _detalles from vm.Detalles with the same Deleted filter as OnCreateView and
        /// hands it to the adapter, so positions and the count title match the view model again.
        /// </summary>
        void RefrescarDetalles()
        {
            _detalles = vm.Detalles.Where(x => !x.Detalle.Deleted).ToList();
            adapterDetalle.SetLista(_detalles);
            tvTituloDetalles.Text = string.Format("PRODUCTOS DEVUELTOS ({0:N0})", _detalles.Count);
        }
        public void RefrescarEncabezado()
        {
            // Date shown as two-digit day/month/year. The reference and central number pass
            // through DevolucionesBL.GetNumeroDev for display.
            tvFecha.Text = vm.Fecha.ToString("dd/MM/yy");
            tvReferencia.Text = DevolucionesBL.GetNumeroDev(vm.Devolucion.Referencia);
            tvNumero.Text = DevolucionesBL.GetNumeroDev(vm.Devolucion.NumeroCentral);

            // Cleared first so a missing client leaves the field blank rather than showing the
            // previous text.
            tvCliente.Text = "";
            if (vm.Cliente != null)
            {
                tvCliente.Text = string.Format("{0} - {1}", vm.Cliente.Codigo, vm.Cliente.NombreCliente);
            }

            tvPedido.Text = "";
            // An order number of 0 or less shows a blank field.
            if (vm.Devolucion.NumeroPedidoDevuelto > 0)
            {
                tvPedido.Text = vm.Devolucion.NumeroPedidoDevuelto.ToString();
            }

            // N2 with the invariant culture always uses a comma for grouping and a dot for
            // decimals, e.g. 1234.5 shows "1,234.50".
            tvTotal.Text = vm.Total.ToString("N2", CultureInfo.InvariantCulture);


            tvNotas.Text = vm.Devolucion.Nota;

            // Expired returns show the pre-registration marker, "(*)" bold when set and "( )"
            // normal otherwise. Other returns show the reason description, or an empty highlighted
            // field when no reason is chosen.
            if (vm.Devolucion.DeVencido)
            {
                if (vm.Devolucion.PreRegistro)
                {
                    tvMotivoPreregistro.SetTextColor(Color.DarkGreen);
                    tvMotivoPreregistro.Text = "(*) Preregistro";
                    tvMotivoPreregistro.SetTypeface(null, TypefaceStyle.Bold);
                }
                else
                {
                    tvMotivoPreregistro.SetTextColor(Resources.GetColor(Resource.Color.negro));
                    tvMotivoPreregistro.Text = "( ) Preregistro";
                    tvMotivoPreregistro.SetTypeface(null, TypefaceStyle.Normal);
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(vm.Devolucion.CodMotivo))
                {
                    tvMotivo.Text = "";
                    tvMotivo.SetBackgroundColor(Color.ParseColor("#FFFFA500"));
                }
                else
                {
                    tvMotivo.Text = vm.Devolucion.DescMotivo;
                    tvMotivo.SetBackgroundColor(Color.Transparent);
                }
            }
            if (string.IsNullOrWhiteSpace(vm.Devolucion.TipoTramite))
            {
                tvTramite.Text = "";
                tvTramite.SetBackgroundColor(Color.ParseColor("#FFFFA500"));
            }
            else
            {
                // Any non-blank code other than "RE" is displayed as "NC".
                tvTramite.Text = (vm.Devolucion.TipoTramite == "RE" ? "Reposición" : "NC");
                tvTramite.SetBackgroundColor(Color.Transparent);
            }
            if (vm.Devolucion.Parcial)
            {
                tvTipo.Text = "Parcial";
            }
            else
            {
                tvTipo.Text = "Total";
            }

            if (vm.Devolucion.AplicacionInmediata)
            {
                tvNotaInmediata.SetTextColor(Color.DarkGreen);
                tvNotaInmediata.Text = "(*) Nota Inmediata";
                tvNotaInmediata.SetTypeface(null, TypefaceStyle.Bold);
            }
            else
            {
                tvNotaInmediata.SetTextColor(Resources.GetColor(Resource.Color.negro));
                tvNotaInmediata.Text = "( ) Nota Inmediata";
                tvNotaInmediata.SetTypeface(null, TypefaceStyle.Normal);
            }

        }


        async void TxtCliente_Click(object sender, EventArgs e)
        {
            // The client cannot change once the return has any non-deleted line. The selector's
            // callback only assigns vm.Cliente.
            if (vm.Detalles.Where(x => !x.Detalle.Deleted).Count() > 0)
            {
                MainActivity.Main.Alert("Alerta", "No es posible cambiar el cliente a una devolución que ya tiene detalles.");
                return;
            }
            var selectorVM = new ClientesSelector();
            selectorVM.ClienteSeleccionado += (cli) => vm.Cliente = cli;
            await MainActivity.Main.ShowFragment<ClientesSelector>(selectorVM);
        }
        public void Editar(int pos)
        {
            var item = _detalles[pos];
            // The dialog opens when the return is not tied to an order, or when the product needs
            // no lot. For example, a return with ObjPedidoDevueltoID 7 and a line with
            // LoteRequerido true opens nothing here.
            if (vm.Devolucion.ObjPedidoDevueltoID == 0 || !item.Detalle.LoteRequerido)
            {
                var tran = this.Activity.SupportFragmentManager.BeginTransaction();
                var dial = new DevolucionEditProdLote(vm, item, null, false, null, OnEditarProdLote);
                dial.Show(tran, "edit_cant_dialog");
            }
        }
        public void Eliminar(int pos)
        {
            // The line is kept in detEditar so the confirmation callback knows what to delete.
            detEditar = _detalles[pos];
            string msg = string.Format("¿Confirma que desea borrar el producto '{0}'?", detEditar.Detalle.NombreProducto);
            MainActivity.Main.Confirm("Borrar Producto", msg,
                (sender, e) => ElimiarDetOK(sender, e));
        }
        void ElimiarDetOK(object sender, DialogClickEventArgs e)
        {
            // Deletes through the view model, then redraws the header for the new total and
            // rebuilds the line list.
            vm.EliminarProducto(detEditar);
            RefrescarEncabezado();
            RefrescarDetalles();
        }
        public async void VerFicha(int pos)
        {
            var dev = _detalles[pos];
            // Loads the product by id and finds its supplier in Globals.Proveedores by
            // ObjProveedorID to fill the product sheet before navigating.
            var prod = VentasBL.GetProducto(dev.Detalle.ObjProductoID);
            var prv = Globals.Proveedores[prod.ObjProveedorID];
            Globals.ProductoFichaActual = new ProductoFichaVM
            {
                Producto = prod,
                Proveedor = prv.Codigo + " - " + prv.Nombre
            };
            await MainActivity.Main.ShowFragment<FichaProducto>();
        }
        /// <summary>
        /// Both checks ignore the position and depend only on whether the whole return is editable.
        /// </summary>
        public bool PuedeEditarse(int pos)
        {
            return vm.Editable();
        }
        public bool PuedeBorrarse(int pos)
        {
            return vm.Editable();
        }
        public void AgregarLote(int pos)
        {
            // Opens the lot/quantity dialog for an existing line with no lot selected and new mode
            // set, so a further lot is added to it.
            var det = _detalles[pos];
            var tran = this.Activity.SupportFragmentManager.BeginTransaction();
            var dial = new DevolucionEditProdLote(vm, det, null, true, null, OnEditarProdLote);
            dial.Show(tran, "edit_cant_dialog");
        }
        public void EditarLote(int pos, int posLote)
        {
            var det = _detalles[pos];
            // posLote counts only non-deleted lots, so the lot list is filtered by Deleted before
            // indexing.
            var item = det.Lotes.Where(x => !x.Lote.Deleted).ToList()[posLote];
            var tran = this.Activity.SupportFragmentManager.BeginTransaction();
            var dial = new DevolucionEditProdLote(vm, det, item, false, null, OnEditarProdLote);
            dial.Show(tran, "edit_cant_dialog");
        }
        public void EliminarLote(int pos, int posLote)
        {
            detEditar = _detalles[pos];
            // The same Deleted filter maps the adapter's lot position to the lot object kept for
            // the confirmation callback.
            detLoteEditar = detEditar.Lotes.Where(x => !x.Lote.Deleted).ToList()[posLote];
            string msg = string.Format("¿Confirma que desea borrar el lote '{0}' del producto '{1}'?",
                detLoteEditar.Lote.NumeroLote, detEditar.Detalle.NombreProducto);
            MainActivity.Main.Confirm("Borrar Lote", msg,
                (sender, e) => ElimiarLoteOK(sender, e));
        }
        void ElimiarLoteOK(object sender, DialogClickEventArgs e)
        {
            // Removes the lot through the view model using the pair saved in EliminarLote, then
            // redraws the header and the lines.
            vm.EliminarProdLote(detEditar, detLoteEditar);
            RefrescarEncabezado();
            RefrescarDetalles();
        }
    }
}
