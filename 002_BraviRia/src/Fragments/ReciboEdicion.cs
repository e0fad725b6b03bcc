/*
 * Edits the receipt held in Globals.ReciboActual. It shows the receipt header, a footer of totals
 * and four lists of invoices, debit notes, credit notes and payments, with only one list visible
 * at a time through the tabs. Row commands arrive through the four listener interfaces, and menu
 * items call private action methods. Each action calls into the shared view model `vm` and then
 * refreshes the lists, count labels, totals and menu visibility that the change touches. Dialogs
 * are shown under a string tag and removed by that same tag in their callbacks. OnCreateView must
 * run first, because it binds `vm`, the views and the adapters that every other method uses.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using BraviRia.Adapters;
using DorraNex.ViewModel;
using DorraNex.BL;
using Android.Graphics.Drawables;
using System.Globalization;
using AndroidX.AppCompat.App;
using DorraNex;
using BraviRia.Helpers;
using System.Threading.Tasks;
using System;
using Android.App;
using Android.Graphics;
using Android.Views.Animations;
using BraviRia.Activities;
using Android.Content.Res;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace BraviRia.Fragments
{
    /// <summary>
    /// Fragment that edits one receipt. It is its own command listener for all four detail lists,
    /// so each adapter receives `this` and row actions land in the explicit interface methods
    /// below.
    /// </summary>
    public class ReciboEdicion : Fragment, ISelridorFragment,
        IComandosReciboFacturaListener,
        IComandosReciboFormaPago,
        IComandosReciboND,
        IComandosReciboNC
    {
        // Fields
        private ReciboVM vm;

        // Cliente
        private LinearLayout layPanelCliente;
        private LinearLayout layNombreCliente;
        private TextView txtCliente;

        // Datos del encabezado
        private TextView txtFecha;
        private TextView txtRefencia;
        private TextView txtNumero;

        // Totales del pie
        private TextView tvMtoFacturas;
        private TextView tvMtoMora;
        private TextView tvMtoDesc;
        private TextView tvMtoOtros;
        private TextView tvMtoNeto;
        private TextView tvMtoND;
        private TextView tvMtoNC;
        private TextView tvMtoRetencion;
        private TextView tvMtoExento;
        private TextView tvMtoTotal;

        // Panel de listas
        private ListView listViewFacturas;
        private ListView listViewNDs;
        private ListView listViewNCs;
        private ListView listViewPago;
        private ImageView imgFichaCliente;
        private ImageView imgCxC;

        // Tabs
        private LinearLayout tabFacturas;
        private LinearLayout tabNCs;
        private LinearLayout tabNDs;
        private LinearLayout tabPago;

        private TextView txtLabelFacturas;
        private TextView txtLabelNDs;
        private TextView txtLabelNCs;
        private TextView txtLabelPago;

        private LinearLayout indicadorFacturas;
        private LinearLayout indicadorNDs;
        private LinearLayout indicadorNCs;
        private LinearLayout indicadorPago;

        // Paneles de detalle
        private RelativeLayout layPanelFacturas;
        private RelativeLayout layPanelNDs;
        private RelativeLayout layPanelNCs;
        private RelativeLayout layPanelPago;

        // Menú
        private IMenu _menu;

        // Adaptadores
        private ReciboFacturaAdapter adapterFacturas;
        private ReciboFormaPagoAdapter adapterFPs;
        private ReciboNotaDebitoAdapter adapterNDs;
        private ReciboNotaCreditoAdapter adapterNCs;

        // Fila seleccionada en detalles
        private int currentPosFacturas = 0;
        private int currentPosFPs = 0;
        private int currentPosNDs = 0;
        private int currentPosNCs = 0;

        // Otros
        private Drawable colorActivo;
        /// <summary>
        /// Key of the visible tab: "FACS", "NDS", "NCS" or "FPS". It is a field, so it survives
        /// view recreation, and OnCreateView uses it to restore the same tab. The "add" menu item
        /// also uses it to decide what to add.
        /// </summary>
        private string currentTab = "FACS";

        // Inicializar
        private static int MIN_DISTANCE = 150;
        private float x1, x2;
        /// <summary>
        /// Finishes after a background task that sleeps for 1 ms, and then always reports true.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Inicializar()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(1);
            });
            return true;
        }

        // Propiedades de interfaces
        public int TitleId { 
            // Reads Globals.ReciboActual rather than `vm`, so it also works before OnCreateView
            // has run. A receipt whose IdLocal is 0 gets the "new receipt" title, and any other
            // value gets the "edit receipt" title.
            get {
                var vm = Globals.ReciboActual;
                return vm.Recibo.IdLocal == 0 ? Resource.String.FRM_RECIBO_NUEVO : Resource.String.FRM_RECIBO_EDICION;
            }
        }
        public bool RequiereConfig { get { return true; } }
        public bool RequiereSyncro { get { return true; } }
        public bool RequiereAutenticacion { get { return true; } }

        // Interfaz Back
        public bool OnBackPressed()
        {
            // Always returns true to the caller, whatever the state of the receipt.
            return true;
        }

        // Eventos IComandosReciboFacturaListener
        void IComandosReciboFacturaListener.Editar(int pos)
        {
            // The dialog edits the adapter's item at this row. The callback only has to refresh
            // the views afterwards.
            var factura = adapterFacturas[pos];

            var fragTrans = FragmentManager.BeginTransaction();

            // Occasional discount fields can be edited only when an authorization key is stored or
            // the collector percentage is positive. HabilitaMenus uses the same condition to show
            // the "remove occasional discount" item.
            bool puedeEditarDescOca = !String.IsNullOrWhiteSpace(vm.Recibo.ClaveAutorizaDescOca) || vm.Recibo.PorcDescOcaColector > 0;

            var fragEditFac = new ReciboEdicionFacDialog(factura, puedeEditarDescOca, vm.Cliente.Cliente.AplicaOtrasDeducciones, (huboCambios) =>
            {
                // Totals are recalculated before the adapter receives the list, so both show the
                // edited values. When nothing changed, the callback only dismisses the dialog.
                if (huboCambios)
                {
                    RefrescarTotales();
                    adapterFacturas.SetLista(vm.Facturas);
                }
                FragmentTransaction fragDetailsTransaction = Activity.SupportFragmentManager.BeginTransaction();
                // This tag must match the one passed to Show below, or the dialog fragment would
                // not be found and removed.
                Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("edit_recibo_fac_dialog");
                fragDetailsTransaction.Remove(prev);
                fragDetailsTransaction.Commit();
            });

            fragEditFac.Show(fragTrans, "edit_recibo_fac_dialog");
        }
        void IComandosReciboFacturaListener.Eliminar(int pos)
        {
            var factura = vm.Facturas[pos];
            // Saved for EliminarFacturaOk, which runs later from the dialog button with no
            // position of its own.
            this.currentPosFacturas = pos;

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Confirmación");
            alert.SetMessage(String.Format("¿Confirma que desea eliminar la factura '{0}' del recibo?", factura.Factura.Numero));
            alert.SetPositiveButton("ACEPTAR", EliminarFacturaOk);
            // The negative button does nothing beyond closing the dialog, so the receipt is left
            // unchanged.
            alert.SetNegativeButton("CANCELAR", (senderAlert, args) => { });
            Dialog dialog = alert.Create();
            dialog.Show();
        }
        private void EliminarFacturaOk(object sender, DialogClickEventArgs e)
        {
            // The invoice is fetched again by the saved position at confirmation time. The view
            // model removes it first, then the totals are recalculated and the adapter gets the
            // shortened list and count label.
            var fac = vm.Facturas[currentPosFacturas];
            vm.EliminarFactura(fac);
            RefrescarTotales();
            RefrescarFacturas(true);
        }
        void IComandosReciboFacturaListener.EditarDescuentoPP(int pos)
        {
            var fac = vm.Facturas[pos];
            currentPosFacturas = pos;

            // A computed prompt-payment discount of zero means there is nothing to edit, so the
            // user is warned and no dialog opens. PuedeEditarDescPP applies the same rule to the
            // row command.
            if(fac.Factura.MontoDescEspecificoCalc == 0)
            {
                MainActivity.Main.Alert("Alerta", "No es posible aplicar descuento pronto pago a la factura");
                return;
            }

            AndroidX.Fragment.App.FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();

            var frag = new InputBoxDialog("Editar Descuento PP", "Descuento", fac.Factura.MontoDescEspecifico.ToString(), Android.Text.InputTypes.ClassNumber);
            frag.OnAceptar += new InputBoxDialog.OnAceptarDelegate(DialogEditarDescPP_OnAceptar);
            // The validator runs before OnAceptar, so the accept handler can parse the value again
            // without its own checks. Text that fails to parse becomes "Formato inválido.". A
            // value above the computed discount is rejected: with a computed 50.00, entering 60
            // gives "El monto no puede ser mayor que 50.00.", while 50 is accepted.
            frag.Validador = (valor) =>
            {
                decimal dsctoPP = 0;
                try { dsctoPP = Decimal.Parse(valor); }
                catch(Exception) { throw new FormatException("Formato inválido."); }

                // The row is looked up through currentPosFacturas, which was set before the dialog
                // was created.
                var facSel = vm.Facturas[currentPosFacturas];
                if (dsctoPP > facSel.Factura.MontoDescEspecificoCalc)
                    throw new FormatException(String.Format("El monto no puede ser mayor que {0:N2}.", facSel.Factura.MontoDescEspecificoCalc));
                return true;
            };
            frag.Show(transaction, "editar_desc_pp_dialog");

        }
        private void DialogEditarDescPP_OnAceptar(string valor)
        {
            // The input dialog is removed by its tag before the change is applied. The removal is
            // committed only when the fragment is still found.
            FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("editar_desc_pp_dialog");
            if (prev != null)
            {
                ft.Remove(prev);
                ft.Commit();
            }

            // The validator has already accepted this text, so it parses here. The amount is
            // stored on the invoice, and the view model then updates its prompt-payment discount.
            var dsctoPP = Decimal.Parse(valor);
            var detFac = vm.Facturas[currentPosFacturas];
            detFac.Factura.MontoDescEspecifico = dsctoPP;

            vm.ActualizarDescPPFactura(detFac);

            // The list is refreshed before the totals, so the adapter shows the updated row and
            // the footer reflects the new discount.
            RefrescarFacturas(true);
            RefrescarTotales();

            MainActivity.Main.Alert("Alerta", "El descuento pronto pago ha sido actualizado.");
        }
        bool IComandosReciboFacturaListener.PuedeEditarse(int pos)
        {
            // Edit and delete permissions do not depend on the row: they follow whether the whole
            // receipt is editable.
            return vm.EsEditable();
        }
        bool IComandosReciboFacturaListener.PuedeBorrarse(int pos)
        {
            return vm.EsEditable();
        }
        bool IComandosReciboFacturaListener.PuedeEditarDescPP(int pos)
        {
            // Combines receipt editability with a positive computed prompt-payment discount on
            // that row. This mirrors the guard in EditarDescuentoPP.
            return vm.EsEditable() && vm.Facturas[pos].Factura.MontoDescEspecificoCalc > 0;
        }

        void IComandosReciboFormaPago.Editar(int pos)
        {
            var pago = this.adapterFPs[pos];

            var fragTrans = FragmentManager.BeginTransaction();
            // Same flow as editing an invoice: the dialog edits the adapter's payment in place.
            // The callback recalculates totals and reloads the list only when something changed,
            // and it always removes the dialog by tag.
            var fragEditFP = new ReciboEdicionFormaPagoDialog(pago, (huboCambios) =>
            {
                if (huboCambios)
                {
                    RefrescarTotales();
                    adapterFPs.SetLista(vm.FPs);
                }
                FragmentTransaction fragDetailsTransaction = Activity.SupportFragmentManager.BeginTransaction();
                Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("edit_recibo_fp_dialog");
                fragDetailsTransaction.Remove(prev);
                fragDetailsTransaction.Commit();
            });
            fragEditFP.Show(fragTrans, "edit_recibo_fp_dialog");
        }
        void IComandosReciboFormaPago.Eliminar(int pos)
        {
            var pago = vm.FPs[pos];
            // Remembered for EliminarFormaPagoOk, which runs when ACEPTAR is pressed.
            this.currentPosFPs = pos;

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Confirmación");
            alert.SetMessage("¿Confirma que desea eliminar la forma de pago?");
            alert.SetPositiveButton("ACEPTAR", EliminarFormaPagoOk);
            alert.SetNegativeButton("CANCELAR", (senderAlert, args) => { });
            Dialog dialog = alert.Create();
            dialog.Show();
        }
        private void EliminarFormaPagoOk(object sender, DialogClickEventArgs e)
        {
            // The view model removes the payment, then totals are recalculated so the paid total
            // and its highlight update. The list and the "PAGOS" count label are refreshed last.
            var pago = vm.FPs[currentPosFPs];
            vm.EliminarFormaPago(pago);

            RefrescarTotales();

            RefrescarFPs(true);
        }
        bool IComandosReciboFormaPago.PuedeEditarse(int pos)
        {
            return vm.EsEditable();
        }
        bool IComandosReciboFormaPago.PuedeBorrarse(int pos)
        {
            return vm.EsEditable();
        }

        // Métodos de IComandosReciboND
        void IComandosReciboND.Editar(int pos)
        {
            var nd = this.adapterNDs[pos];

            var fragTrans = FragmentManager.BeginTransaction();
            // Debit-note editing follows the same pattern. On change, totals are recalculated and
            // the adapter reloads `vm.NDs`, then the dialog is removed by its tag.
            var fragEdtND = new ReciboEdicionNotaDebitoDialog(nd, (huboCambios) =>
            {
                if (huboCambios)
                {
                    RefrescarTotales();
                    adapterNDs.SetLista(vm.NDs);
                }
                FragmentTransaction fragDetailsTransaction = Activity.SupportFragmentManager.BeginTransaction();
                Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("edit_recibo_nd_dialog");
                fragDetailsTransaction.Remove(prev);
                fragDetailsTransaction.Commit();
            });
            fragEdtND.Show(fragTrans, "edit_recibo_nd_dialog");
        }
        void IComandosReciboND.Eliminar(int pos)
        {
            var nd = vm.NDs[pos];
            // Remembered for EliminarNDOk, which runs from the dialog button.
            this.currentPosNDs = pos;

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Confirmación");
            alert.SetMessage("¿Confirma que desea eliminar la nota de débito del recibo?");
            alert.SetPositiveButton("ACEPTAR", EliminarNDOk);
            alert.SetNegativeButton("CANCELAR", (senderAlert, args) => { });
            Dialog dialog = alert.Create();
            dialog.Show();
        }
        private void EliminarNDOk(object sender, DialogClickEventArgs e)
        {
            // Removes the confirmed debit note, recalculates totals and refreshes the debit-note
            // list and its count label.
            var nd = vm.NDs[currentPosNDs];
            vm.EliminarND(nd);

            RefrescarTotales();

            RefrescarNDs(true);
        }
        bool IComandosReciboND.PuedeEditarse(int pos)
        {
            return vm.EsEditable();
        }
        bool IComandosReciboND.PuedeBorrarse(int pos)
        {
            return vm.EsEditable();
        }

        // Métodos de IComandosReciboNC
        void IComandosReciboNC.Eliminar(int pos)
        {
            // Credit notes can only be deleted from their row, because this interface has no edit
            // command.
            var nc = vm.NCs[pos];
            this.currentPosNCs = pos;

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Confirmación");
            alert.SetMessage("¿Confirma que desea eliminar la nota de crédito del recibo?");
            alert.SetPositiveButton("ACEPTAR", EliminarNCOk);
            alert.SetNegativeButton("CANCELAR", (senderAlert, args) => { });
            Dialog dialog = alert.Create();
            dialog.Show();
        }
        private void EliminarNCOk(object sender, DialogClickEventArgs e)
        {
            // Removes the confirmed credit note, recalculates totals and refreshes the credit-note
            // list and label.
            var nc = vm.NCs[currentPosNCs];
            vm.EliminarNC(nc);

            RefrescarTotales();

            RefrescarNCs(true);
        }
        bool IComandosReciboNC.PuedeBorrarse(int pos)
        {
            return vm.EsEditable();
        }

        // Sobreescribe eventos de estrategia tabs
        private void TabPago_Click(object sender, EventArgs e)
        {
            // Each tab header click only switches the visible panel. No data is reloaded.
            MostrarTabFPs();
        }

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

        // Eventos varios
        private void ListViewFacturas_Touch(object sender, View.TouchEventArgs e)
        {
        }

        private ColorStateList getCurrentColor()
        {
            // Returns the text colors of the label of the tab that is active before the switch.
            // The Mostrar methods call it before they change currentTab. An unknown key returns
            // null.
            if (this.currentTab == "FACS") return this.txtLabelFacturas.TextColors;
            if (this.currentTab == "NDS") return this.txtLabelNDs.TextColors;
            if (this.currentTab == "NCS") return this.txtLabelNCs.TextColors;
            if (this.currentTab == "FPS") return this.txtLabelPago.TextColors;

            return null;
        }

        /// <summary>
        /// Moves the active marker to the invoices tab and makes it the only visible panel. The
        /// label colors are swapped. The colors the target label had (normally inactive) are saved
        /// first, the target label then takes the active label's colors, and every other label gets
        /// the saved colors. For example, when switching from NDS, the Facturas label takes the NDS
        /// label's active color and the NDS label takes the Facturas label's former color. On the
        /// first call from OnCreateView both colors come from the Facturas label.
        /// </summary>
        private void MostrarTabFacturas()
        {
            // colorActivo is the drawable taken from the Facturas indicator in the layout.
            // Clearing the other three indicators leaves exactly one tab marked.
            this.indicadorFacturas.Background = this.colorActivo;
            this.indicadorNCs.Background = null;
            this.indicadorNDs.Background = null;
            this.indicadorPago.Background = null;

            var normalColor = this.txtLabelFacturas.TextColors;
            this.txtLabelFacturas.SetTextColor(this.getCurrentColor());
            this.txtLabelFacturas.SetTypeface(null, TypefaceStyle.Bold);
            this.txtLabelNDs.SetTextColor(normalColor);
            this.txtLabelNDs.SetTypeface(null, TypefaceStyle.Normal);
            this.txtLabelNCs.SetTextColor(normalColor);
            this.txtLabelNCs.SetTypeface(null, TypefaceStyle.Normal);
            this.txtLabelPago.SetTextColor(normalColor);
            this.txtLabelPago.SetTypeface(null, TypefaceStyle.Normal);

            this.layPanelFacturas.Visibility = ViewStates.Visible;
            this.layPanelNCs.Visibility = ViewStates.Gone;
            this.layPanelNDs.Visibility = ViewStates.Gone;
            this.layPanelPago.Visibility = ViewStates.Gone;

            // Updated last, so getCurrentColor above still saw the previous tab.
            currentTab = "FACS";
        }

        /// <summary>
        /// Credit-notes version of MostrarTabFacturas. It uses the same color swap, shows only the
        /// credit-notes panel and sets the key to "NCS".
        /// </summary>
        private void MostrarTabNCs()
        {
            // Marca de tabs
            this.indicadorNCs.Background = this.colorActivo;
            this.indicadorFacturas.Background = null;
            this.indicadorNDs.Background = null;
            this.indicadorPago.Background = null;

            var normalColor = this.txtLabelNCs.TextColors;
            this.txtLabelNCs.SetTextColor(this.getCurrentColor());
            this.txtLabelNCs.SetTypeface(null, TypefaceStyle.Bold);

            this.txtLabelNDs.SetTextColor(normalColor);
            this.txtLabelNDs.SetTypeface(null, TypefaceStyle.Normal);
            this.txtLabelFacturas.SetTextColor(normalColor);
            this.txtLabelFacturas.SetTypeface(null, TypefaceStyle.Normal);
            this.txtLabelPago.SetTextColor(normalColor);
            this.txtLabelPago.SetTypeface(null, TypefaceStyle.Normal);

            this.layPanelFacturas.Visibility = ViewStates.Gone;
            this.layPanelNCs.Visibility = ViewStates.Visible;
            this.layPanelNDs.Visibility = ViewStates.Gone;
            this.layPanelPago.Visibility = ViewStates.Gone;

            currentTab = "NCS";
        }

        /// <summary>
        /// Debit-notes version of MostrarTabFacturas. Only the debit-notes panel stays visible, and
        /// the key becomes "NDS".
        /// </summary>
        private void MostrarTabNDs()
        {
            // Marca de tabs
            this.indicadorNDs.Background = this.colorActivo;
            this.indicadorFacturas.Background = null;
            this.indicadorNCs.Background = null;
            this.indicadorPago.Background = null;

            var normalColor = this.txtLabelNDs.TextColors;
            this.txtLabelNDs.SetTextColor(this.getCurrentColor());
            this.txtLabelNDs.SetTypeface(null, TypefaceStyle.Bold);

            this.txtLabelNCs.SetTextColor(normalColor);
            this.txtLabelNCs.SetTypeface(null, TypefaceStyle.Normal);
            this.txtLabelFacturas.SetTextColor(normalColor);
            this.txtLabelFacturas.SetTypeface(null, TypefaceStyle.Normal);
            this.txtLabelPago.SetTextColor(normalColor);
            this.txtLabelPago.SetTypeface(null, TypefaceStyle.Normal);

            this.layPanelFacturas.Visibility = ViewStates.Gone;
            this.layPanelNCs.Visibility = ViewStates.Gone;
            this.layPanelNDs.Visibility = ViewStates.Visible;
            this.layPanelPago.Visibility = ViewStates.Gone;

            currentTab = "NDS";
        }

        /// <summary>
        /// Payments version of MostrarTabFacturas. Only the payments panel stays visible, and the
        /// key becomes "FPS", which makes the "add" menu item open a new payment.
        /// </summary>
        private void MostrarTabFPs()
        {
            // Marca de tabs
            this.indicadorPago.Background = this.colorActivo;
            this.indicadorFacturas.Background = null;
            this.indicadorNCs.Background = null;
            this.indicadorNDs.Background = null;

            var normalColor = this.txtLabelPago.TextColors;
            this.txtLabelPago.SetTextColor(this.getCurrentColor());
            this.txtLabelPago.SetTypeface(null, TypefaceStyle.Bold);
            this.txtLabelNCs.SetTextColor(normalColor);
            this.txtLabelNCs.SetTypeface(null, TypefaceStyle.Normal);
            this.txtLabelFacturas.SetTextColor(normalColor);
            this.txtLabelFacturas.SetTypeface(null, TypefaceStyle.Normal);
            this.txtLabelNDs.SetTextColor(normalColor);
            this.txtLabelNDs.SetTypeface(null, TypefaceStyle.Normal);

            // Visualización de paneles
            this.layPanelFacturas.Visibility = ViewStates.Gone;
            this.layPanelNCs.Visibility = ViewStates.Gone;
            this.layPanelNDs.Visibility = ViewStates.Gone;
            this.layPanelPago.Visibility = ViewStates.Visible;

            currentTab = "FPS";
        }

        #region Métodos menú
        /// <summary>
        /// Inflates the receipt menu, keeps a reference for later visibility updates and applies
        /// the current visibility rules right away.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_recibo, menu);
            this._menu = menu;
            HabilitaMenus();
        }
        /// <summary>
        /// Recomputes the visibility of each item from the receipt's state. Actions that change the
        /// state (tax exemption, occasional discount, sending) call it again afterwards. Items not
        /// listed here keep the visibility set in the menu resource.
        /// </summary>
        private void HabilitaMenus()
        {
            // Inicializamos por defecto
            _menu.FindItem(Resource.Id.mnu_recibo_agregar).SetVisible(vm.EsEditable());
            // Sending stays available for a receipt in PAGADO_OFFLINE even when it is no longer
            // editable, so a receipt paid offline can still be sent.
            _menu.FindItem(Resource.Id.mnu_recibo_enviar).SetVisible(vm.EsEditable() || vm.Recibo.CodEstado == "PAGADO_OFFLINE");
            _menu.FindItem(Resource.Id.mnu_recibo_editar_notas).SetVisible(vm.EsEditable());
            _menu.FindItem(Resource.Id.mnu_recibo_pagar_todo).SetVisible(vm.EsEditable());
            _menu.FindItem(Resource.Id.mnu_recibo_pagar_monto).SetVisible(vm.EsEditable());
            // The three occasional-discount items depend on the authorization key and the
            // collector percentage. Request needs no key. Apply needs no key and a percentage of 0
            // or less. Remove needs a key or a positive percentage, so Apply and Remove are never
            // visible together.
            _menu.FindItem(Resource.Id.mnu_recibo_solic_desc_oca).SetVisible(vm.EsEditable() && String.IsNullOrWhiteSpace(vm.Recibo.ClaveAutorizaDescOca));
            _menu.FindItem(Resource.Id.mnu_recibo_aplic_desc_oca).SetVisible(vm.EsEditable() && String.IsNullOrWhiteSpace(vm.Recibo.ClaveAutorizaDescOca) && vm.Recibo.PorcDescOcaColector <= 0);
            _menu.FindItem(Resource.Id.mnu_desaplic_desc_oca).SetVisible(vm.EsEditable() && (!String.IsNullOrWhiteSpace(vm.Recibo.ClaveAutorizaDescOca) || vm.Recibo.PorcDescOcaColector > 0));
            // Exempt and charge tax are exclusive: the `Exento` flag shows exactly one of them
            // while the receipt is editable.
            _menu.FindItem(Resource.Id.mnu_recibo_exonerar).SetVisible(vm.EsEditable() && !vm.Recibo.Exento);
            _menu.FindItem(Resource.Id.mnu_recibo_cobrar_imp).SetVisible(vm.EsEditable() && vm.Recibo.Exento);

            // Según el estado el menú de impresión iniciará habilitado (IMPRIMIR) o no (REIMPRIMIR)
            _menu.FindItem(Resource.Id.mnu_recibo_imprimir).SetVisible(vm.Recibo.CodEstado == "PAGADO" || vm.Recibo.CodEstado == "PAGADO_OFFLINE");
        }
        /// <summary>
        /// Maps each menu item to its action and returns true when the item was handled. Ids not
        /// listed here return false, so the base handling can take them.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.mnu_recibo_agregar:
                    // The "add" command depends on the visible tab: invoice selector, new payment
                    // dialog, debit-note selector or credit-note selector.
                    if (currentTab == "FACS")
                        SeleccionarFactura();
                    if (currentTab == "FPS")
                        AgregarFormaPago();
                    if (currentTab == "NDS")
                        SeleccionarND();
                    if (currentTab == "NCS")
                        SeleccionarNC();
                    return true;
                case Resource.Id.mnu_recibo_enviar:
                    EnviarRecibo();
                    return true;
                case Resource.Id.mnu_recibo_editar_notas:
                    EditarNotas();
                    return true;
                case Resource.Id.mnu_recibo_pagar_todo:
                    PagarTodo();
                    return true;
                case Resource.Id.mnu_recibo_pagar_monto:
                    PagarMonto();
                    return true;
                case Resource.Id.mnu_recibo_solic_desc_oca:
                    SolicitarDescOca();
                    return true;
                case Resource.Id.mnu_recibo_aplic_desc_oca:
                    AplicarDescOca();
                    return true;
                case Resource.Id.mnu_desaplic_desc_oca:
                    DesAplicarDescOca();
                    return true;
                case Resource.Id.mnu_recibo_imprimir:
                    // Printing from the menu always passes true for reimpresion. The automatic
                    // print after sending passes false.
                    ImprimirRecibo(true);
                    return true;
                case Resource.Id.mnu_recibo_exonerar:
                    ExonerarImpuesto();
                    return true;
                case Resource.Id.mnu_recibo_cobrar_imp:
                    AplicarImpuesto();
                    return true;
                case Resource.Id.mnu_recibo_consultar_docs_otros_rocs:
                    ConsultarDocsEnOtrosRocs();
                    return true;
                case Resource.Id.mnu_recibo_consultar_costeo:
                    ConsultarDescuentos();
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Opens the discount costing screen only when a client is set and the receipt has at least
        /// one invoice. Otherwise an alert explains the missing step.
        /// </summary>
        private async void ConsultarDescuentos()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }
            if (vm.Facturas.Count == 0)
            {
                MainActivity.Main.Alert("Aviso", "Debe existir al menos una factura en el recibo para ver el costeo.");
                return;
            }
            await MainActivity.Main.ShowFragment<ReciboConsultaDescuentos>();
        }
        private async void ConsultarDocsEnOtrosRocs()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }
            // Asks CobroBL for documents of this client and branch that appear in other receipts,
            // passing this receipt's local id. It reads Globals.ReciboActual, the same object `vm`
            // was taken from in OnCreateView. The query screen opens only when the list is
            // non-empty.
            var docsOtrosRocs = CobroBL.TraerDocsEnOtrosRocs(
                Globals.ReciboActual.Cliente.Cliente.IdCliente,
                Globals.ReciboActual.Cliente.Cliente.IdSucursal,
                Globals.ReciboActual.Recibo.IdLocal);
            if (docsOtrosRocs.Count == 0)
            {
                MainActivity.Main.Alert("Aviso", "No hay documentos en otros recibos para este cliente.");
                return;
            }
            await MainActivity.Main.ShowFragment<ConsultaDocsEnRocs>();
        }
        #endregion

        // Eventos del ciclo de vida
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Set before the view is returned, so the host asks this fragment for its options
            // menu.
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            // Incializamos
            var view = inflater.Inflate(Resource.Layout.recibo_edicion, null);
            // Binds the shared view model before any view is filled. Every refresh and listener
            // below reads `vm`.
            this.vm = Globals.ReciboActual;

            // Cliente
            layPanelCliente = view.FindViewById<LinearLayout>(Resource.Id.layPanelCliente);
            layNombreCliente = view.FindViewById<LinearLayout>(Resource.Id.layNombreCliente);
            txtCliente = view.FindViewById<TextView>(Resource.Id.txtCliente);

            // Datos del encabezado
            txtFecha = view.FindViewById<TextView>(Resource.Id.txtFecha);
            txtRefencia = view.FindViewById<TextView>(Resource.Id.txtRefencia);
            txtNumero = view.FindViewById<TextView>(Resource.Id.txtNumero);

            // Totales del pie
            tvMtoFacturas = view.FindViewById<TextView>(Resource.Id.tvMtoFacturas);
            tvMtoMora = view.FindViewById<TextView>(Resource.Id.tvMtoMora);
            tvMtoDesc = view.FindViewById<TextView>(Resource.Id.tvMtoDesc);
            tvMtoOtros = view.FindViewById<TextView>(Resource.Id.tvMtoOtros);
            tvMtoNeto = view.FindViewById<TextView>(Resource.Id.tvMtoNeto);
            tvMtoND = view.FindViewById<TextView>(Resource.Id.tvMtoND);
            tvMtoNC = view.FindViewById<TextView>(Resource.Id.tvMtoNC);
            tvMtoRetencion = view.FindViewById<TextView>(Resource.Id.tvMtoRetencion);
            tvMtoExento = view.FindViewById<TextView>(Resource.Id.tvMtoExento);
            tvMtoTotal = view.FindViewById<TextView>(Resource.Id.tvMtoTotal);

            // Panel de listas
            listViewFacturas = view.FindViewById<ListView>(Resource.Id.listViewFacturas);
            listViewPago = view.FindViewById<ListView>(Resource.Id.listViewPago);
            listViewNDs = view.FindViewById<ListView>(Resource.Id.listViewNDs);
            listViewNCs = view.FindViewById<ListView>(Resource.Id.listViewNCs);

            // Tabs
            tabFacturas = view.FindViewById<LinearLayout>(Resource.Id.tabFacturas);
            tabNCs = view.FindViewById<LinearLayout>(Resource.Id.tabNCs);
            tabNDs = view.FindViewById<LinearLayout>(Resource.Id.tabNDs);
            tabPago = view.FindViewById<LinearLayout>(Resource.Id.tabPago);
            txtLabelFacturas = view.FindViewById<TextView>(Resource.Id.txtLabelFacturas);
            txtLabelPago = view.FindViewById<TextView>(Resource.Id.txtLabelPago);
            txtLabelNCs = view.FindViewById<TextView>(Resource.Id.txtLabelNCs);
            txtLabelNDs = view.FindViewById<TextView>(Resource.Id.txtLabelNDs);

            indicadorFacturas = view.FindViewById<LinearLayout>(Resource.Id.indicador_tab_facturas);
            indicadorNCs = view.FindViewById<LinearLayout>(Resource.Id.indicador_tab_ncs);
            indicadorNDs = view.FindViewById<LinearLayout>(Resource.Id.indicador_tab_nds);
            indicadorPago = view.FindViewById<LinearLayout>(Resource.Id.incicador_tab_pago);

            // Paneles de detalle (se muestra solo uno de estos cuatro paneles: facturas, NDs, NCs y pagos)
            layPanelFacturas = view.FindViewById<RelativeLayout>(Resource.Id.layPanelFacturas);
            layPanelNDs = view.FindViewById<RelativeLayout>(Resource.Id.layPanelNDs);
            layPanelNCs = view.FindViewById<RelativeLayout>(Resource.Id.layPanelNCs);
            layPanelPago = view.FindViewById<RelativeLayout>(Resource.Id.layPanelPago);

            // Establecemos la altura del panel de contenidos (NDS, FPs, FACS y NCS)
            layPanelFacturas.LayoutParameters.Height = -1;
            layPanelNDs.LayoutParameters.Height = -1;
            layPanelNCs.LayoutParameters.Height = -1;
            layPanelPago.LayoutParameters.Height = -1;

            // Ocultamos todos los paneles excepto facturas
            layPanelNDs.Visibility = ViewStates.Gone;
            layPanelNCs.Visibility = ViewStates.Gone;
            layPanelPago.Visibility = ViewStates.Gone;

            // Indexamos la clase de indicador en una variable
            this.colorActivo = this.indicadorFacturas.Background;

            // Inicializamos eventos
            this.tabFacturas.Click += new EventHandler(this.TabFacturas_Click);
            this.tabNCs.Click += new EventHandler(this.TabNCs_Click);
            this.tabNDs.Click += new EventHandler(this.TabNDs_Click);
            this.tabPago.Click += new EventHandler(this.TabPago_Click);
            this.layNombreCliente.Click += TxtCliente_Click;
            // When a client is already chosen, the client panel is tinted with the accent color,
            // and the shortcuts to the client profile and accounts receivable appear.
            if (vm.Cliente != null) this.layPanelCliente.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorAccent));

            imgFichaCliente = view.FindViewById<ImageView>(Resource.Id.imgFichaCliente);
            imgCxC = view.FindViewById<ImageView>(Resource.Id.imgCxC);
            imgFichaCliente.Visibility = vm.Cliente == null ? ViewStates.Gone : ViewStates.Visible;
            imgCxC.Visibility = vm.Cliente == null ? ViewStates.Gone : ViewStates.Visible;
            // Both shortcuts put a new ClienteFichaVM of the receipt's client into
            // Globals.ClienteFichaActual before navigating, so the target screen has a client to
            // show.
            imgFichaCliente.Click += async (sender, e) =>
            {
                Globals.ClienteFichaActual = new ClienteFichaVM(vm.Cliente.Cliente);
                await MainActivity.Main.ShowFragment<FichaCliente>();
            };
            imgCxC.Click += async (sender, e) =>
            {
                Globals.ClienteFichaActual = new ClienteFichaVM(vm.Cliente.Cliente);
                await MainActivity.Main.ShowFragment<ConsultaCxC>();
            };

            // Uses vm.Editable(), while the row commands and menus use vm.EsEditable().
            txtCliente.Enabled = vm.Editable();

            // Fills the header fields and, through RefrescarEncabezado, the totals footer.
            RefrescarEncabezado();

            // Each adapter is built with the view model's list and this fragment as its command
            // listener. The refresh call after it passes false because the adapter already holds
            // the list, so only the tab's count label is set.
            adapterFacturas = new ReciboFacturaAdapter(inflater, vm.Facturas, this);
            listViewFacturas.Adapter = adapterFacturas;
            RefrescarFacturas(false);

            adapterNDs = new ReciboNotaDebitoAdapter(inflater, vm.NDs, this);
            listViewNDs.Adapter = adapterNDs;
            RefrescarNDs(false);

            adapterNCs = new ReciboNotaCreditoAdapter(inflater, vm.NCs, this);
            listViewNCs.Adapter = adapterNCs;
            RefrescarNCs(false);

            adapterFPs = new ReciboFormaPagoAdapter(inflater, vm.FPs, this);
            listViewPago.Adapter = adapterFPs;
            RefrescarFPs(false);

            // Por default se muestra la primera pestaña
            if (string.IsNullOrWhiteSpace(currentTab)) { currentTab = "FACS"; }

            if (currentTab == "FACS") MostrarTabFacturas();
            if (currentTab == "NDS") MostrarTabNDs();
            if (currentTab == "NCS") MostrarTabNCs();
            if (currentTab == "FPS") MostrarTabFPs();

            return view;
        }

        /// <summary>
        /// Requires a client, then asks for confirmation. The DGI authorization is requested only
        /// after the user accepts.
        /// </summary>
        private void ExonerarImpuesto()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }
            MainActivity.Main.Confirm("Confirmación",
                "¿Confirma que desea exoneral el impuesto?",
                ExonerarImpuestoOK);
        }
        private void ExonerarImpuestoOK(object sender, DialogClickEventArgs e)
        {
            // Collects the authorization text. FrmExonerarImpuesto_OnAceptar receives it and
            // removes the dialog by the tag "recibo_exonerar_impuesto".
            var frag = new InputBoxDialog("Autorización DGI", "Autorización:");
            frag.OnAceptar += new InputBoxDialog.OnAceptarDelegate(FrmExonerarImpuesto_OnAceptar);
            AndroidX.Fragment.App.FragmentTransaction transaction = base.Activity.SupportFragmentManager.BeginTransaction();
            frag.Show(transaction, "recibo_exonerar_impuesto");
        }
        private async void FrmExonerarImpuesto_OnAceptar(string valor)
        {
            Fragment prev = base.Activity.SupportFragmentManager.FindFragmentByTag("recibo_exonerar_impuesto");
            if (prev != null)
            {
                FragmentTransaction ft = base.Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }

            // The view-model call runs on a worker thread while the wait dialog is shown. Once it
            // completes, the lists, totals and menus are refreshed. With `Exento` set, the menu
            // then offers charging tax instead of exempting.
            var pd = new WaitDialog(this.Activity, "Procesando", "Por favor espere...");
            pd.Show();
            try
            {
                await System.Threading.Tasks.Task.Run(() => vm.ExonerarImpuesto(valor));

                RefrescarFacturas(true);
                RefrescarTotales();

                this.HabilitaMenus();
            }
            finally
            {
                // The finally hides the wait dialog even when the exemption throws. In that case
                // the exception leaves the method and the success alert below is skipped.
                pd.Hide();
            }

            MainActivity.Main.Alert("Alerta", "El impuesto ha sido exonerado.");
        }
        private void AplicarImpuesto()
        {
            // No client check here, unlike exemption: this item is only visible for an exempt
            // editable receipt.
            MainActivity.Main.Confirm("Confirmación",
                "¿Confirma que desea cobrar el impuesto?",
                AplicarImpuestoOK);
        }
        private async void AplicarImpuestoOK(object sender, DialogClickEventArgs e)
        {
            // The tax is reapplied on a worker thread without a wait dialog. Invoices, totals and
            // menus are then refreshed so the exempt item reappears.
            await System.Threading.Tasks.Task.Run(() => vm.AplicarImpuesto());

            RefrescarFacturas(true);
            RefrescarTotales();

            this.HabilitaMenus();
        }

        private void DesAplicarDescOca()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }
            MainActivity.Main.Confirm("Confirmación",
                "¿Confirma que desea desaplicar el descuento ocasional?",
                DesaplicarDescOcaOK);
        }
        private void DesaplicarDescOcaOK(object sender, DialogClickEventArgs e)
        {
            try
            {
                // Runs synchronously on the UI thread. RefrescarEncabezado also recalculates the
                // totals, and the invoice list is reloaded to drop the discount. Any failure is
                // reported as an error alert, and the menus are left as they were.
                vm.DesaplicarDescOca();

                RefrescarEncabezado();
                RefrescarFacturas(true);

                MainActivity.Main.Alert("Aviso", "El descuento ocasional ha sido desaplicado.");
                this.HabilitaMenus();
            }
            catch (Exception exc)
            {
                MainActivity.Main.Alert("Error", "Error al desaplicar descuento.\r\n" + exc.Message);
            }
        }

        private async void AplicarDescOca()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }
            // Applying the discount needs a client and at least one overdue invoice paid, as
            // checked by the view model. Service availability only decides the mode and does not
            // block the action.
            if (!vm.PuedeAplicarDescOca())
            {
                MainActivity.Main.Alert("Aviso", "Debe cancelar al menos una factura vencida para aplicar descuento ocasional.");
                return;
            }

            // Verificamos si el servicio está o no disponible
            var srvDisponible = false;
            var pd = new WaitDialog(Activity, "Verificando Conexión", "Por favor espere...");
            pd.Show();
            try
            {
                // The wait dialog is hidden in finally even when the availability check throws.
                srvDisponible = await DorraNex.App.Srv.IsServiceAvailable();
            }
            finally
            {
                pd.Hide();
            }

            var fragTrans = FragmentManager.BeginTransaction();
            // The first argument is true when the service is unreachable, so the dialog works
            // offline. In its callback the chosen percentage and key are stored and the receipt is
            // saved. A percentage of exactly 100 or offline mode reports "habilitada", any other
            // case reports "autorizada". The dialog is then removed by its tag, and the menus are
            // refreshed so Apply hides and Remove shows.
            var fragEditFP = new ReciboEdicionAplicDescOca(!srvDisponible, (offl, prc, clave) =>
            {
                vm.Recibo.PorcDescOcaColector = prc;
                vm.Recibo.ClaveAutorizaDescOca = clave;
                vm.SalvarRecibo();

                if (vm.Recibo.PorcDescOcaColector == 100 || offl)
                    MainActivity.Main.Alert("Aviso", "La aplicación de descuento ocasional ha sido habilitada.");
                else
                    MainActivity.Main.Alert("Aviso", "La aplicación de descuento ocasional ha sido autorizada.");

                FragmentTransaction fragDetailsTransaction = Activity.SupportFragmentManager.BeginTransaction();
                Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("edit_recibo_aplic_desc_oca");
                fragDetailsTransaction.Remove(prev);
                fragDetailsTransaction.Commit();

                HabilitaMenus();
            });
            fragEditFP.Show(fragTrans, "edit_recibo_aplic_desc_oca");
        }

        private async void SolicitarDescOca()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }

            // Verificamos si el servicio está o no disponible
            var srvDisponible = false;
            var pd = new WaitDialog(Activity, "Verificando Conexión", "Por favor espere...");
            pd.Show();
            try
            {
                srvDisponible = await DorraNex.App.Srv.IsServiceAvailable();
            }
            finally
            {
                pd.Hide();
            }

            // Unlike applying, requesting the discount needs the service: without coverage the
            // request stops here, before the overdue-invoice rule is checked.
            if (!srvDisponible)
            {
                MainActivity.Main.Alert("Aviso", "La operación no puede ser realizada ya que está fuera de cobertura.");
                return;
            }
            if (!vm.PuedeAplicarDescOca())
            {
                MainActivity.Main.Alert("Aviso", "Debe cancelar al menos una factura vencida para aplicar descuento ocasional.");
                return;
            }

            // Pedimos la nota de la solicitud
            AndroidX.Fragment.App.FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            // The text entered here becomes the request notes, sent in
            // DialogSolicitarDescOca_OnAceptar.
            var frag = new InputBoxMemo("Solicitar Descuento Ocasional", "Notas Solicitud", "");
            frag.OnAceptar += new InputBoxMemo.OnAceptarDelegate(DialogSolicitarDescOca_OnAceptar);
            frag.Show(transaction, "solic_desc_oca_dialog");
        }
        private async void DialogSolicitarDescOca_OnAceptar(string valor)
        {
            FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("solic_desc_oca_dialog");
            if (prev != null)
            {
                ft.Remove(prev);
                ft.Commit();
            }

            var pd = new WaitDialog(this.Activity, "Enviando Solicitud", "Por favor espere...");
            pd.Show();
            try
            {
                // The request is awaited while the wait dialog is shown. Failures are reported
                // through the error alert.
                await vm.SolicitarDescuentoOcasional(valor);
                MainActivity.Main.Alert("Aviso", "La solicitud ha sido enviada exitosamente.");
                // The menus are refreshed after a successful request, because the view model may
                // have changed the state that HabilitaMenus reads.
                HabilitaMenus();
            }
            catch (Exception exc)
            {
                MainActivity.Main.Alert("Error", "Error al enviar solicitud.\r\n" + exc.Message);
            }
            finally
            {
                pd.Hide();
            }
        }

        /// <summary>
        /// The view model validates first. A BusinessException message is shown as a notice, any
        /// other failure as an error, and the confirmation dialog appears only when validation
        /// passes.
        /// </summary>
        private void EnviarRecibo()
        {
            try
            {
                vm.ValidarEnvio();

                MainActivity.Main.Confirm("Confirmación",
                    "¿Confirma que desea enviar el recibo al servidor de Selridor?",
                    EnviarReciboOK);

            }
            catch (BusinessException exc)
            {
                MainActivity.Main.Alert("Aviso", exc.Message);
            }
            catch (Exception exc)
            {
                MainActivity.Main.Alert("Error", exc.Message);
            }
        }
        private async void EnviarReciboOK(object sender, DialogClickEventArgs e)
        {
            var imprimir = false;
            var pd = new WaitDialog(Activity, "Enviando Recibo", "Por favor espere...");
            pd.Show();
            try
            {
                // The view model sends the receipt and returns whether it should be printed.
                // Printing runs only after the wait dialog is gone and the state message has been
                // shown.
                imprimir = await vm.EnviarRecibo();

                // Sending can change the number, the state and every detail list, so all four
                // lists, the header and totals, and the menus are refreshed.
                RefrescarEncabezado();
                RefrescarFacturas(true);
                RefrescarNDs(true);
                RefrescarNCs(true);
                RefrescarFPs(true);

                HabilitaMenus();

                // The wait dialog is hidden before the result alert appears. The finally below
                // hides it only if an exception path skipped this.
                pd.Hide();

                // The message follows the resulting state. PAGADO shows the assigned number.
                // PAGADO_OFFLINE means the receipt is saved pending sending, and the menu keeps
                // Send and Print visible. Any other state is shown by its code.
                if (vm.Recibo.CodEstado == "PAGADO")
                    MainActivity.Main.Alert("Aviso", String.Format("El recibo ha sido enviado al servidor, se le ha asignado el número {0}.", vm.Recibo.Numero));
                else if (vm.Recibo.CodEstado == "PAGADO_OFFLINE")
                    MainActivity.Main.Alert("Aviso", "El recibo ha sido pagado offline por falta de covertura o disponibilidad del servidor y quedó pendiente de enviarse.");
                else
                    MainActivity.Main.Alert("Aviso", String.Format("El recibo no ha sido podido ser enviado al servidor. Estado: {0}.", vm.Recibo.CodEstado));
            }
            catch (BusinessException exc)
            {
                pd.Hide();
                MainActivity.Main.Alert("Aviso", exc.Message);
            }
            catch (Exception exc)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", exc.Message);
            }
            finally
            {
                if (pd.IsShowing) { pd.Hide(); }
            }

            // Runs after every dialog is closed and with reimpresion false. It is skipped when
            // sending threw, because `imprimir` is then still false.
            if (imprimir) ImprimirRecibo(false);
        }

        private async void ImprimirRecibo(bool reimpresion)
        {
            WaitDialog pd = new WaitDialog(this.Activity, "Imprimiendo Recibo", "Por favor espere...");
            pd.Show();
            try
            {
                // Printing runs on a worker thread. On success the alert is raised first and the
                // finally then hides the wait dialog. On failure the dialog is hidden before the
                // alert, with business errors as a warning and others as an error.
                await System.Threading.Tasks.Task.Run(() => vm.ImprimirRecibo(reimpresion));
                MainActivity.Main.Alert("Aviso", "El recibo ha sido enviado a la impresora.");
            }
            catch (BusinessException exc)
            {
                pd.Hide();
                MainActivity.Main.Alert("Advertencia", exc.Message);
            }
            catch (Exception exc)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", "Error al imprimir.\r\n" + exc.Message);
            }
            finally
            {
                if (pd.IsShowing) { pd.Hide(); }
            }
        }

        private void PagarMonto()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }

            // Invocamos el diálogo
            AndroidX.Fragment.App.FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            // The input accepts numbers with a decimal part. The validator rejects text that does
            // not parse and any amount of zero or less: "0" fails with the must-be-greater
            // message, "150.75" passes.
            var frag = new InputBoxDialog("Pagar Monto", "Monto", "", Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal);
            frag.OnAceptar += new InputBoxDialog.OnAceptarDelegate(DialogPagarMonto_OnAceptar);
            frag.Validador = (valor) =>
            {
                decimal monto = 0;
                try { monto = Decimal.Parse(valor); }
                catch (Exception) { throw new FormatException("Formato inválido."); }

                if (monto <= 0)
                    throw new FormatException("El monto debe ser mayor que cero");
                return true;
            };
            frag.Show(transaction, "recibo_pagar_monto");
        }
        private async void DialogPagarMonto_OnAceptar(string valor)
        {
            Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("recibo_pagar_monto");
            if (prev != null)
            {
                FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }

            // Pagamos el monto
            var pd = new WaitDialog(this.Activity, "Procesando", "Por favor espere...");
            pd.Show();
            try
            {
                // The text has already passed the validator. The amount is applied on a worker
                // thread, then invoices, debit notes and totals are refreshed. The success alert
                // is skipped if the payment throws.
                var monto = Decimal.Parse(valor);
                await System.Threading.Tasks.Task.Run(() => vm.PagarMonto(monto));

                RefrescarFacturas(true);
                RefrescarNDs(true);
                RefrescarTotales();
            }
            finally
            {
                pd.Hide();
            }

            MainActivity.Main.Alert("Alerta", "El pago del monto especificado ha sido aplicado.");
        }

        private void PagarTodo()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Confirmación");
            // Pays every document with a balance for the client, after the user confirms.
            alert.SetMessage("¿Confirma que desea pagar todos los documentos con saldo del cliente?");
            alert.SetPositiveButton("ACEPTAR", PagarTodoOk);
            alert.SetNegativeButton("CANCELAR", (senderAlert, args) => { });
            Dialog dialog = alert.Create();
            dialog.Show();
        }
        private async void PagarTodoOk(object sender, DialogClickEventArgs e)
        {
            WaitDialog pd = new WaitDialog(this.Activity, "Procesando", "Por favor espere...");
            pd.Show();
            try
            {
                // After the view model pays everything on a worker thread, the header (which also
                // recalculates totals), invoices and debit notes are refreshed. Credit notes and
                // payments are not reloaded here.
                await System.Threading.Tasks.Task.Run(() => vm.PagarTodo());
                RefrescarEncabezado();
                RefrescarFacturas(true);
                RefrescarNDs(true);
            }
            finally
            {
                pd.Hide();
            }
        }

        private void EditarNotas()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }

            // Invocamos el diálogo
            AndroidX.Fragment.App.FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            // The title and the final flag depend on the state: "Editar Notas" with false for a
            // REGISTRADO receipt, and "Notas" with true for any other state.
            var frag = new InputBoxMemo(vm.CodEstado == "REGISTRADO" ? "Editar Notas" : "Notas", "Notas", vm.Recibo.Notas, vm.CodEstado != "REGISTRADO");
            frag.OnAceptar += new InputBoxMemo.OnAceptarDelegate(DialogEditarNotas_OnAceptar);
            frag.Show(transaction, "editar_notas_roc_dialog");
        }
        private void DialogEditarNotas_OnAceptar(string valor)
        {
            FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("editar_notas_roc_dialog");
            if (prev != null)
            {
                ft.Remove(prev);
                ft.Commit();
            }

            // Establecemos las notas en el objeto y salvamos
            vm.Recibo.Notas = valor;
            vm.SalvarRecibo();

            MainActivity.Main.Alert("Alerta", "Las notas han sido actualizadas.");
        }

        private async void SeleccionarNC()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }
            // The note and invoice selectors open as separate screens, and only after a client is
            // set, because their choices depend on the client.
            await MainActivity.Main.ShowFragment<ReciboEdicionSelectorNC>();
        }

        private async void SeleccionarND()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }

            await MainActivity.Main.ShowFragment<ReciboEdicionSelectorND>();
        }

        /// <summary>
        /// The same dialog class edits existing payments. This constructor takes no payment and a
        /// callback without a change flag, so the view is always refreshed after it closes. Totals
        /// are recalculated, the list is reloaded and the "PAGOS" label gets its count. The dialog
        /// is then removed by the tag "edit_recibo_fp_dialog".
        /// </summary>
        private void AgregarFormaPago()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }

            // Invocamos la pantalla de ingreso de un item de pago
            var fragTrans = FragmentManager.BeginTransaction();
            var fragEditFP = new ReciboEdicionFormaPagoDialog(() =>
            {
                RefrescarTotales();

                adapterFPs.SetLista(vm.FPs);
                txtLabelPago.Text = "PAGOS";
                if (vm.FPs.Count > 0) txtLabelPago.Text = String.Format("PAGOS ({0:N0})", vm.FPs.Count);

                FragmentTransaction fragDetailsTransaction = Activity.SupportFragmentManager.BeginTransaction();
                Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("edit_recibo_fp_dialog");
                fragDetailsTransaction.Remove(prev);
                fragDetailsTransaction.Commit();
            });
            fragEditFP.Show(fragTrans, "edit_recibo_fp_dialog");
        }

        private async void SeleccionarFactura()
        {
            if (vm.Cliente == null)
            {
                MainActivity.Main.Alert("Aviso", "Seleccione primero el cliente del recibo.");
                return;
            }
            await MainActivity.Main.ShowFragment<ReciboEdicionSelectorFactura>();
        }

        private async void TxtCliente_Click(object sender, EventArgs e)
        {
            // Only invoices block changing the client. The check does not look at debit notes,
            // credit notes or payments.
            if (vm.Facturas.Count > 0)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this.Activity);
                alert.SetTitle("Alerta");
                alert.SetMessage("No es posible cambiar el cliente a un recbo que ya tiene detalles.");
                alert.SetPositiveButton("ACEPTAR", (senderAlert, args) => {  });
                Dialog dialog = alert.Create();
                dialog.Show();
                return;
            }

            var frag = new ClientesSelector();
            // The selector sets the chosen client on the view model.
            frag.ClienteSeleccionado += (cli) =>
            {
                vm.Cliente = cli;
            };
            await MainActivity.Main.ShowFragment(frag);
        }

        // Establece los datos del encabezado del recibo
        public void RefrescarEncabezado()
        {
            // The date is written as day, month and two-digit year. A reference or number of 0
            // shows as empty. Other values are zero-padded to the width in parameter
            // CerosRellenoReciboCol, so 42 with a width of 8 becomes "00000042".
            txtFecha.Text = vm.Fecha.ToString("dd/MM/yy");
            txtRefencia.Text = vm.Recibo.Referencia == 0 ? "" : vm.Recibo.Referencia.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoReciboCol"].Valor), '0');
            txtNumero.Text = vm.Recibo.Numero == 0 ? "" : vm.Recibo.Numero.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoReciboCol"].Valor), '0');
            txtCliente.Text = "";
            if (vm.Cliente != null)
                txtCliente.Text = String.Format("{0} - {1}", vm.Cliente.Codigo, vm.Cliente.NombreCliente);
            // The header refresh ends with a totals refresh, so callers that refresh the header do
            // not have to recalculate totals separately.
            RefrescarTotales();
        }

        /// <summary>
        /// With setLista true, the adapter receives the current invoice list. With false, only the
        /// label changes, as on the first bind, when the adapter already holds the list. The label
        /// shows the count in the current culture: 0 gives "FACS", 3 gives "FACS (3)".
        /// </summary>
        private void RefrescarFacturas(bool setLista)
        {
            if (setLista)
                adapterFacturas.SetLista(vm.Facturas);

            txtLabelFacturas.Text = "FACS";
            if (vm.Facturas.Count > 0) txtLabelFacturas.Text = String.Format("FACS ({0:N0})", vm.Facturas.Count);
        }

        /// <summary>
        /// Debit-note version of RefrescarFacturas: an empty list gives "NDS", 2 notes give "NDS
        /// (2)".
        /// </summary>
        private void RefrescarNDs(bool setLista)
        {
            if (setLista)
                adapterNDs.SetLista(vm.NDs);

            txtLabelNDs.Text = "NDS";
            if (vm.NDs.Count > 0) txtLabelNDs.Text = String.Format("NDS ({0:N0})", vm.NDs.Count);
        }

        /// <summary>
        /// Credit-note version of RefrescarFacturas, with label "NCS" and the count in parentheses
        /// when it is positive.
        /// </summary>
        private void RefrescarNCs(bool setLista)
        {
            if (setLista)
                adapterNCs.SetLista(vm.NCs);

            txtLabelNCs.Text = "NCS";
            if (vm.NCs.Count > 0) txtLabelNCs.Text = String.Format("NCS ({0:N0})", vm.NCs.Count);
        }

        /// <summary>
        /// Payments version of RefrescarFacturas, with label "PAGOS" and, for example, "PAGOS (1)"
        /// after one payment.
        /// </summary>
        private void RefrescarFPs(bool setLista)
        {
            if (setLista)
                adapterFPs.SetLista(vm.FPs);

            txtLabelPago.Text = "PAGOS";
            if (vm.FPs.Count > 0) txtLabelPago.Text = String.Format("PAGOS ({0:N0})", vm.FPs.Count);
        }

        private void RefrescarTotales()
        {
            // The view model recalculates first, so every footer field below reads fresh totals.
            // Amounts use the invariant culture with two decimals, so 1234.5 shows as "1,234.50"
            // whatever the device language.
            vm.CalcularTotales();

            tvMtoFacturas.Text = vm.Recibo.TotalFacturas.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoMora.Text = vm.Recibo.TotalInteres.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoDesc.Text = vm.Recibo.TotalDesc.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoOtros.Text = vm.Recibo.TotalOtrasDed.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoND.Text = vm.Recibo.TotalND.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoNC.Text = vm.Recibo.TotalNC.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoRetencion.Text = vm.Recibo.TotalRetenido.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoExento.Text = vm.Recibo.TotalImpuestoExonerado.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoNeto.Text = vm.Recibo.TotalRecibo.ToString("N2", CultureInfo.InvariantCulture);

            // The total paid is shown apart from the receipt's net total and is normally drawn in
            // the accent color on a transparent background.
            tvMtoTotal.Text = vm.TotalPagoRecibo.ToString("N2", CultureInfo.InvariantCulture);
            tvMtoTotal.SetTextColor(this.Resources.GetColor(Resource.Color.colorAccent));
            tvMtoTotal.SetBackgroundColor(Color.Transparent);
            // The paid total is highlighted only when at least one of the two totals exceeds 0.01
            // and they differ. A net of 100.00 with 90.00 paid is highlighted, 100.00 against
            // 100.00 is not, and 0.005 against 0 is not because neither exceeds 0.01.
            if ((vm.Recibo.TotalRecibo > 0.01m) || (vm.TotalPagoRecibo > 0.01m))
                if (vm.Recibo.TotalRecibo != vm.TotalPagoRecibo)
                {
                    tvMtoTotal.SetTextColor(Color.ParseColor("#FFFFFFFF"));
                    tvMtoTotal.SetBackgroundColor(Color.ParseColor("#FFFFA500"));
                }
        }
    }
}
