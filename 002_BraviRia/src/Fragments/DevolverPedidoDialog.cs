/*
 * Dialog that asks for the order or invoice number being returned and passes both, parsed, to the
 * caller's callback. When not online, a "recent" row opens a picker of recent orders for the
 * current client's branch and fills both fields. When online that row is hidden and the keyboard
 * opens on the order field. The accept button validates, calls back and hides the dialog.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using BraviRia.Activities;
using DorraNex;
using DorraNex.BL;
using DorraNex.ViewModel;
using System;
using System.Globalization;

namespace BraviRia.Fragments
{
    public class DevolverPedidoDialog : DialogFragment
    {
        private LinearLayout layReciente;
        private TextView tvReciente;
        private EditText tvPedido;
        private EditText tvFactura;
        private ImageView imgAceptar;
        /// <summary>
        /// Receives the order number and the invoice number, each 0 when left blank, plus whether a
        /// recent order was picked.
        /// </summary>
        private Action<int, int, bool> _onAceptar;
        private bool _online;
        private Android.App.Dialog dialog;

        public DevolverPedidoDialog(bool online, Action<int, int, bool> onAceptar)
        {
            _onAceptar = onAceptar;
            _online = online;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Kept in a field so ImgAceptar_Click can hide the dialog after calling back.
            dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.dev_devolver_pedido_layout, container, false);

            layReciente = view.FindViewById<LinearLayout>(Resource.Id.layReciente);
            tvReciente = view.FindViewById<TextView>(Resource.Id.tvReciente);

            if (_online)
                layReciente.Visibility = ViewStates.Gone;

            tvPedido = view.FindViewById<EditText>(Resource.Id.tvPedido);
            tvFactura = view.FindViewById<EditText>(Resource.Id.tvFactura);

            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);
            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);
            imgAceptar.Click += this.ImgAceptar_Click;

            // The row is visible only when _online is false. That case wires the picker, and the
            // online case opens the keyboard instead.
            if (layReciente.Visibility == ViewStates.Visible)
                tvReciente.Click += this.TvReciente_Click;
            else
                ShowSoftKeyboard(tvPedido, true);

            return view;
        }

        private void TvReciente_Click(object sender, EventArgs e)
        {
            // Reads the branch from Globals.DevolucionActual's client, so a current return with
            // its client must be set before this dialog opens.
            var pedidosRecientes = DevolucionesBL.TraerPedidosRecientes(Globals.DevolucionActual.Cliente.Cliente.IdSucursal);

            SelectorValorCatalogo selector = new SelectorValorCatalogo(pedidosRecientes, "Seleccione el Pedido", "Pedido", "Factura",
                50, 50, 
                (ValorCatalogoVM valor) => 
                {
                    tvReciente.Text = valor.Codigo;
                    tvPedido.Text = valor.Codigo;
                    tvFactura.Text = valor.Descripcion;
                    layReciente.Background = null;
                    // Removes the picker by the same tag it is shown with below.
                    MainActivity.Main.RemoveFragment("dev_buscar_pedido_reciente");
                }
            );

            var trans = this.FragmentManager.BeginTransaction();
            selector.Show(trans, "dev_buscar_pedido_reciente");
        }

        /// <summary>
        /// At least one of the three fields must be non-blank, and each non-blank number must parse
        /// as an invariant integer. Otherwise an error is shown on that field and the dialog stays
        /// open. Example: order "125" with a blank invoice calls back with (125, 0, false) when
        /// nothing was picked.
        /// </summary>
        private void ImgAceptar_Click(object sender, EventArgs e)
        {
            var ped = 0;
            var fac = 0;

            if (string.IsNullOrWhiteSpace(tvReciente.Text) && 
                string.IsNullOrWhiteSpace(tvPedido.Text) &&
                string.IsNullOrWhiteSpace(tvFactura.Text)
               )
            {
                Toast.MakeText(this.Activity, "Ingrese el número de pedido o factura que se desea devolver.", ToastLength.Short).Show();
                return;
            }

            if (!string.IsNullOrWhiteSpace(tvPedido.Text))
            {
                if (!int.TryParse(tvPedido.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out ped))
                {
                    tvPedido.SetError("Formato inválido. Favor verificar.", null);
                    return;
                }
            }

            if (!string.IsNullOrWhiteSpace(tvFactura.Text))
            {
                if (!int.TryParse(tvFactura.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out fac))
                {
                    tvFactura.SetError("Formato inválido. Favor verificar.", null);
                    return;
                }
            }

            if (_onAceptar != null)
                _onAceptar(ped, fac, !string.IsNullOrWhiteSpace(tvReciente.Text));

            dialog.Hide();
        }

        /// <summary>
        /// Selects the text, then after a 100 ms wait on a pool thread asks for the keyboard on the
        /// UI thread. If the fragment has lost its activity by then, it does nothing. selectText
        /// assumes input is an EditText.
        /// </summary>
        private void ShowSoftKeyboard(View input, bool selectText)
        {
            if (selectText)   
                ((EditText)input).SelectAll();

            System.Threading.ThreadPool.QueueUserWorkItem(s =>
            {
                System.Threading.Thread.Sleep(100);
                var activity = Activity;
                if (activity == null)
                    return;
                activity.RunOnUiThread(() =>
                {
                    ((InputMethodManager)activity.GetSystemService(Context.InputMethodService)).ShowSoftInput(input, ShowFlags.Implicit);
                });
            });
        }

    }
}
