/*
 * Adds a product line to the current order, or edits an existing line of that order, through a
 * dialog. One constructor takes an existing line and the other takes a product to add.
 * OnCreateView fills the form and decides which fields the user may touch. For a new line,
 * CmdAceptar_Click validates the quantity, passes it to AgregarProducto and fires
 * ProductoNuevoAgregado. For an edited line, it recomputes bonus and price when the quantity
 * changes, or checks the typed bonus and price against the user's permissions when it does not,
 * then calls ActualizarDetalle and fires EdicionFinalizada.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Google.Android.Material.TextField;
using MobileDataModel.DTO;
using DorraNex;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.ViewModel;
using System;
using System.Globalization;
using System.Threading;
using AndroidX.Fragment.App;
using Debug = System.Diagnostics.Debug;

namespace BraviRia.Fragments
{
    public class EditDetPedidoDialog : DialogFragment
    {
        private PedidoVM _pedido;
        private ProductoDTO _producto;
        private PedidoDetalleVM _detalle;
        private ImageView imgAceptar;
        private TextView txtNombreProducto;
        private EditText txtCantidad;
        private CheckBox chkViaPrecio;
        private EditText txtCantidadBonificada;
        private EditText txtPrecio;
        private TextInputLayout tiCantidad;
        private TextInputLayout tiCantidadBonificada;
        private TextInputLayout tiPrecio;
        private Dialog dialog;
        /// <summary>
        /// True selects the add path in CmdAceptar_Click; when false, _detalle is the line being
        /// edited and is written in place.
        /// </summary>
        private bool _nuevo;
        /// <summary>
        /// Raised only at the end of the edit path, and every edit path that reaches it has already
        /// set huboCambio to true.
        /// </summary>
        public delegate void EdicionFinalizadaHandler(bool huboCambio);
        public event EdicionFinalizadaHandler EdicionFinalizada;
        /// <summary>
        /// Invoked after AgregarProducto on the add path, which returns before EdicionFinalizada is
        /// raised.
        /// </summary>
        public Action ProductoNuevoAgregado;
        private IMenu _menu;

        /// <summary>
        /// The order is the global current order at construction time, and the product is loaded
        /// from VentasBL using the line's product id.
        /// </summary>
        public EditDetPedidoDialog(PedidoDetalleVM detalle)
        {
            _pedido = Globals.PedidoActual;
            _producto = VentasBL.GetProducto(detalle.Detalle.objProductoID);
            _detalle = detalle;
            _nuevo = _detalle == null;
        }

        /// <summary>
        /// Used for adding, so there is no line yet and the dialog always starts in new mode.
        /// </summary>
        public EditDetPedidoDialog(ProductoDTO producto)
        {
            _pedido = Globals.PedidoActual;
            _producto = producto;
            _detalle = null;
            _nuevo = true;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            // RequestFeature must run before the window gets content, so it is done here rather
            // than in OnCreateView; the layout supplies its own title text instead.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_editdetpedido, menu);
            _menu = menu;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Required so OnCreateOptionsMenu is called and menu_editdetpedido is inflated into
            // _menu.
            base.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.form_editpedidodetalle, container, false);
            TextView title = view.FindViewById<TextView>(Resource.Id.text_title);

            if (_detalle == null)
            {
                title.Text = "Agregar Producto";
            }
            else
            {
                title.Text = "Editar Producto";
            }

            txtNombreProducto = view.FindViewById<TextView>(Resource.Id.txtNombreProducto);
            chkViaPrecio = view.FindViewById<CheckBox>(Resource.Id.chkViaPrecio);
            txtCantidad = view.FindViewById<EditText>(Resource.Id.txtCantidad);
            txtCantidadBonificada = view.FindViewById<EditText>(Resource.Id.txtCantidadBonificada);
            txtPrecio = view.FindViewById<EditText>(Resource.Id.txtPrecio);
            tiCantidad = view.FindViewById<TextInputLayout>(Resource.Id.tiCantidad);
            tiCantidadBonificada = view.FindViewById<TextInputLayout>(Resource.Id.tiCantidadBonificada);
            tiPrecio = view.FindViewById<TextInputLayout>(Resource.Id.tiPrecio);
            
            // Shown as "Codigo - Nombre", for example "A12 - Agua".
            txtNombreProducto.Text = string.Format("{0} - {1}", _producto.Codigo, _producto.Nombre);

            if (!_nuevo)
            {
                // The values are formatted with InvariantCulture, for example 1234 as "1,234". The
                // accept handler parses them with NumberStyles.Currency and the same culture,
                // which accepts the thousands separator, so the value reads back as 1234.
                txtCantidad.Text = _detalle.Cantidad.ToString("N0",
                    CultureInfo.InvariantCulture);
                txtCantidadBonificada.Text = _detalle.Bonificacion.ToString("N0",
                    CultureInfo.InvariantCulture);
                txtPrecio.Text = _detalle.Precio.ToString("N2",
                    CultureInfo.InvariantCulture);
                // The field is enabled if the user may lower or raise the bonus; which direction
                // is allowed is checked only on accept.
                txtCantidadBonificada.Enabled = AutenticacionBL.Usuario.PuedeEditarBonifAbajo ||
                    AutenticacionBL.Usuario.PuedeEditarBonifArriba;
                txtPrecio.Enabled = AutenticacionBL.Usuario.PuedeEditarPrecioAbajo ||
                    AutenticacionBL.Usuario.PuedeEditarPrecioArriba;
            }
            else
            {
                // New lines take only a quantity, because AgregarProducto receives no bonus or
                // price.
                tiCantidadBonificada.Visibility = ViewStates.Gone;
                tiPrecio.Visibility = ViewStates.Gone;
            }

            // The checkbox appears only when the client's type id equals the
            // IdTipoClienteMayorista parameter. Its visibility later decides whether its state is
            // read at all.
            chkViaPrecio.Visibility = long.Parse(Globals.Params["IdTipoClienteMayorista"].Valor) ==
                _pedido.Cliente.Cliente.objTipoClienteID ? ViewStates.Visible : ViewStates.Gone;

            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);
            imgAceptar.Click += CmdAceptar_Click;

            // Puts the cursor in the quantity field with its text selected, so typing replaces the
            // value already shown.
            ShowSoftKeyboard(txtCantidad, true);
            return view;
        }


        /// <summary>
        /// The view has not yet been returned to the fragment when this is called, so showing the
        /// keyboard is delayed by 100 ms on a pool thread and then posted to the UI thread. If the
        /// fragment has lost its activity by then, nothing is shown.
        /// </summary>
        void ShowSoftKeyboard(View input, bool selectText)
        {
            if (selectText)
            {
                ((EditText)input).SelectAll();
            }
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate {
                Thread.Sleep(100);
                var activity = Activity;
                if (activity == null)
                    return;
                activity.RunOnUiThread(delegate
                {
                    InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                    imm.ShowSoftInput(input, ShowFlags.Implicit);
                });
            }));
        }

        private void CmdAceptar_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtCantidad.Text))
            {
                txtCantidad.SetError("Ingrese la cantidad ordenada.", null);
                return;
            }

            int cantidad = 0;
            try
            {
                // With Currency style, "1,200" parses to 1200. If parsing fails, cantidad stays 0
                // and the check below rejects it.
                int.TryParse(txtCantidad.Text, NumberStyles.Currency,
                CultureInfo.InvariantCulture, out cantidad);
            }
            catch
            {
                txtCantidad.SetError("Formato inválido. Favor verificar.", null);
                return;
            }

            if (cantidad <= 0)
            {
                txtCantidad.SetError("La cantidad ordenada debe ser mayor que cero.", null);
                return;
            }

            // Null means the checkbox is hidden. In that case the bonus is looked up and the
            // order's own price type is used. True skips the bonus lookup, and false switches the
            // price type to the general one.
            bool? chkViaPrecioChecked = null;
            if (chkViaPrecio.Visibility == ViewStates.Visible)
            {
                chkViaPrecioChecked = chkViaPrecio.Checked;
            }

            bool huboCambio = false;

            // The new-line path hides the dialog and returns without raising EdicionFinalizada.
            if (_nuevo)
            {
                _pedido.AgregarProducto(_producto, cantidad, chkViaPrecioChecked);

                if (ProductoNuevoAgregado != null)
                {
                    ProductoNuevoAgregado();
                }

                dialog.Hide();
                return;
            }
            else
            {
                // When the quantity changes, any earlier bonus and price edits are discarded and
                // both values are recomputed for the new quantity.
                if (cantidad != _detalle.Detalle.CantidadOrdenada) // Evaluar si realizo edicion. Si cambio cantidad, no hay razon para chequear cantidad bonificada y precio.
                {
                    // The bonus is cleared first, so a line with no matching bonus ends with zero
                    // bonus and no bonus id.
                    _detalle.Detalle.CantidadBonificadaEditada = _detalle.Detalle.CantidadBonificada = 0;
                    _detalle.Detalle.objBonificacionID = 0;
                    _detalle.Detalle.BonifEditada = false;

                    // The bonus lookup is skipped only when the checkbox is visible and checked.
                    if (!(chkViaPrecioChecked.HasValue && chkViaPrecioChecked.Value))
                    {
                        // Calcular bonificacion correspondiente
                        ProductoBonificacionDTO bonifOriginal = VentasBL.GetBonificacion(_producto,
                            _pedido.Cliente.Cliente.objCategoriaClienteID, cantidad);
                    
                        if (bonifOriginal != null)
                        {
                            _detalle.Detalle.CantidadBonificadaEditada = _detalle.Detalle.CantidadBonificada = bonifOriginal.Bonificacion;
                            _detalle.Detalle.objBonificacionID = bonifOriginal.objBonificacionID;
                            _detalle.Detalle.BonifEditada = false;
                        }
                    }

                    //Calcular precio correspondiente
                    long tipoPrecioOriginalID = _pedido.Pedido.objTipoPrecioVentaID;

                    // The price type is the order's own, unless the checkbox is visible and
                    // unchecked, in which case the IdTipoPrecioGeneral parameter is used instead.
                    if (chkViaPrecioChecked.HasValue && chkViaPrecioChecked.Value == false)
                    {
                        tipoPrecioOriginalID = long.Parse(Globals.Params["IdTipoPrecioGeneral"].Valor);
                    }

                    decimal precioOriginal = VentasBL.GetPrecioProducto(_producto, tipoPrecioOriginalID, cantidad);
                
                    // The computed price becomes both the base price and the edited price, and
                    // PrecioEditado is reset.
                    _detalle.Detalle.MontoPrecioEditado = _detalle.Detalle.Precio = precioOriginal;
                    _detalle.Detalle.PrecioEditado = false;

                    huboCambio = true;
                }
                else // La cantidad es la misma. Verificamos si hay cambios en bonificacion/precio.
                {
                    // With an unchanged quantity, the typed bonus and price are validated, and
                    // only the edited fields are written.
                    decimal precio = 0;
                    int bonificacion = 0;

                    try
                    {
                        decimal.TryParse(txtPrecio.Text, NumberStyles.Currency,
                        CultureInfo.InvariantCulture, out precio);
                    }
                    catch
                    {
                        txtPrecio.SetError("Formato inválido. Favor verificar.", null);
                        return;
                    }

                    // Text that fails to parse also leaves precio at 0, so it is rejected here as
                    // well.
                    if (precio == decimal.Zero)
                    {
                        txtPrecio.SetError("El precio debe ser mayor que cero.", null);
                        return;
                    }

                    try
                    {
                        int.TryParse(txtCantidadBonificada.Text, NumberStyles.Currency,
                        CultureInfo.InvariantCulture, out bonificacion);
                    }
                    catch
                    {
                        txtCantidadBonificada.SetError("Formato inválido. Favor verificar.", null);
                        return;
                    }

                    // Checked only when the field is enabled. The typed bonus is compared with the
                    // bonus recomputed for this quantity, not with the stored one. For example, if
                    // the recomputed bonus is 2 and the user types 1 without
                    // PuedeEditarBonifAbajo, the field reverts to CantidadBonificadaEditada and
                    // the handler stops.
                    if (txtCantidadBonificada.Enabled)
                    {
                        int bonificacionOriginal = 0;

                        if (!(chkViaPrecioChecked.HasValue && chkViaPrecioChecked.Value))
                        {
                            ProductoBonificacionDTO bonifOriginal = VentasBL.GetBonificacion(_producto,
                                _pedido.Cliente.Cliente.objCategoriaClienteID, cantidad);

                            if (bonifOriginal != null)
                            {
                                bonificacionOriginal = bonifOriginal.Bonificacion;
                            }
                        }

                        if (!AutenticacionBL.Usuario.PuedeEditarBonifAbajo && bonificacion < bonificacionOriginal)
                        {
                            txtCantidadBonificada.Text = _detalle.Detalle.CantidadBonificadaEditada.ToString();

                            txtCantidadBonificada.SetError("No tiene permiso para bajar la cantidad bonificada. El cambio ha sido revertido.", null);
                            return;
                        }

                        if (!AutenticacionBL.Usuario.PuedeEditarBonifArriba && bonificacion > bonificacionOriginal)
                        {
                            txtCantidadBonificada.Text = _detalle.Detalle.CantidadBonificadaEditada.ToString();

                            txtCantidadBonificada.SetError("No tiene permiso para subir la cantidad bonificada. El cambio ha sido revertido.", null);
                            return;
                        }
                    }

                    // Same price-type rule as the changed-quantity path. The typed price is
                    // compared with the recomputed price, and a forbidden direction reverts the
                    // field to MontoPrecioEditado.
                    if (txtPrecio.Enabled)
                    {
                        long tipoPrecioOriginalID = _pedido.Pedido.objTipoPrecioVentaID;

                        if (chkViaPrecioChecked.HasValue && chkViaPrecioChecked.Value == false)
                        {
                            tipoPrecioOriginalID = long.Parse(Globals.Params["IdTipoPrecioGeneral"].Valor);
                        }

                        decimal precioOriginal = VentasBL.GetPrecioProducto(_producto, tipoPrecioOriginalID, cantidad);

                        if (!AutenticacionBL.Usuario.PuedeEditarPrecioAbajo && precio < precioOriginal)
                        {
                            txtPrecio.Text = _detalle.Detalle.MontoPrecioEditado.ToString(CultureInfo.InvariantCulture);

                            txtPrecio.SetError("No tiene permiso para bajar el precio. El cambio ha sido revertido.", null);
                            return;
                        }

                        if (!AutenticacionBL.Usuario.PuedeEditarPrecioArriba && precio > precioOriginal)
                        {
                            txtPrecio.Text = _detalle.Detalle.MontoPrecioEditado.ToString(CultureInfo.InvariantCulture);

                            txtPrecio.SetError("No tiene permiso para subir el precio. El cambio ha sido revertido.", null);
                            return;
                        }
                    }

                    // Only the edited fields are written. Precio, CantidadBonificada and the
                    // BonifEditada and PrecioEditado flags keep their earlier values.
                    _detalle.Detalle.CantidadBonificadaEditada = bonificacion;
                    _detalle.Detalle.MontoPrecioEditado = precio;

                    huboCambio = true;
                }

                if (huboCambio)
                {
                    // The quantity is stored, and discount and tax fields are zeroed before the
                    // line and product are handed to ActualizarDetalle.
                    _detalle.Detalle.CantidadOrdenada = cantidad;
                    _detalle.Detalle.Descuento = decimal.Zero;
                    _detalle.Detalle.Impuesto = decimal.Zero;
                    _detalle.Detalle.PorcImpuesto = decimal.Zero;

                    _pedido.ActualizarDetalle(_detalle, _producto);
                }
            }

            if (EdicionFinalizada != null)
            {
                EdicionFinalizada(huboCambio);
            }

            // The dialog is hidden, then dismissed, once EdicionFinalizada has been raised.
            dialog.Hide();
            dialog.Dismiss();
        }        
    }
}
