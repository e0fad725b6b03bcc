/*
 * Lets the user edit three special conditions of the current order: a requested discount, a
 * condition text and a requested price. Inicializar takes the order from Globals.PedidoActual, and
 * OnCreateView fills the fields from it, so Inicializar has to run first. A read-only order gets
 * disabled fields and no buttons, and client permissions can hide the discount and price fields.
 * Accept writes each field back with its flag and returns; cancel returns without changing the
 * order.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Android.Util;
using BraviRia.Activities;
using DorraNex.ViewModel;
using DorraNex;

namespace BraviRia.Fragments
{
    public class PedidoEdicionCondiciones : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        /// <summary>
        /// Order view model shared through Globals; Accept changes its Pedido in place.
        /// </summary>
        PedidoVM vm;

        EditText txtBonifEspecial, txtPedidoCondicionado, txtPrecioEspecial;
        Button btnAceptar, btnCancelar;

        public async System.Threading.Tasks.Task<bool> Inicializar()
        {
            vm = Globals.PedidoActual;
            return true;
        }
        public int TitleId => Resource.String.editarCondiciones;



        public bool RequiereConfig => true;
        public bool RequiereSyncro => true;
        public bool RequiereAutenticacion => false;

        public bool OnBackPressed()
        {
            return true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View rootView = inflater.Inflate(Resource.Layout.fragment_pedidoEdicionCondiciones, null);
            txtBonifEspecial = rootView.FindViewById<EditText>(Resource.Id.txtBonifEspecial);
            txtPedidoCondicionado = rootView.FindViewById<EditText>(Resource.Id.txtPedidoCondicionado);
            
            txtPrecioEspecial = rootView.FindViewById<EditText>(Resource.Id.txtPrecioEspecial);
            btnAceptar = rootView.FindViewById<Button>(Resource.Id.btnAceptar);
            btnCancelar = rootView.FindViewById <Button>(Resource.Id.btnCancelar);

            txtBonifEspecial.Text = vm.Pedido.BonificacionSolicitada;
            txtPedidoCondicionado.Text = vm.Pedido.Condicion;
            txtPrecioEspecial.Text = vm.Pedido.PrecioSolicitado;

            btnAceptar.Click += BtnAceptar_Click;
            btnCancelar.Click += BtnCancelar_Click;


            // With the buttons gone, a read-only order has no way to write back from this screen.
            if (!vm.Editable())
            {
                txtBonifEspecial.Enabled = false;
                txtPedidoCondicionado.Enabled = false;
                
                txtPrecioEspecial.Enabled = false;

                btnAceptar.Visibility = ViewStates.Gone;
                btnCancelar.Visibility = ViewStates.Gone;
            }
            // When vm.Cliente is null neither check applies and both fields stay visible. A hidden
            // field is still enabled and keeps its loaded text, which Accept then writes back.
            if (vm.Cliente != null && !vm.Cliente.Cliente.PermiteBonifEspecial)
                txtBonifEspecial.Visibility = ViewStates.Gone;
            if (vm.Cliente != null && !vm.Cliente.Cliente.PermitePrecioEspecial)
                txtPrecioEspecial.Visibility = ViewStates.Gone;

            
            return rootView;
        }

        private void BtnCancelar_Click(object sender, System.EventArgs e)
        {
            MainActivity.Main.GoBack();
        }

        private void BtnAceptar_Click(object sender, System.EventArgs e)
        {
            // Each condition is first cleared and then set only from a non-blank enabled field, so
            // emptying a field clears its flag as well: "  5% " gives BonificacionEspecial true
            // and "5%", while "   " gives false and "".
            vm.Pedido.BonificacionEspecial = false;
            vm.Pedido.BonificacionSolicitada = "";
            if (txtBonifEspecial.Enabled && !string.IsNullOrWhiteSpace (txtBonifEspecial.Text))
            {
                vm.Pedido.BonificacionEspecial = true;
                vm.Pedido.BonificacionSolicitada = txtBonifEspecial.Text.Trim();
            }

            // Condition text follows the same clear-then-set rule, driving PedidoCondicionado.
            vm.Pedido.PedidoCondicionado = false;
            vm.Pedido.Condicion = "";
            if (txtPedidoCondicionado.Enabled && !string.IsNullOrWhiteSpace(txtPedidoCondicionado.Text))
            {
                vm.Pedido.PedidoCondicionado = true ;
                vm.Pedido.Condicion = txtPedidoCondicionado.Text.Trim();
            }

            // Requested price follows the same rule, driving PrecioEspecial.
            vm.Pedido.PrecioEspecial = false;
            vm.Pedido.PrecioSolicitado = "";
            if (txtPrecioEspecial.Enabled && !string.IsNullOrWhiteSpace(txtPrecioEspecial.Text))
            {
                vm.Pedido.PrecioEspecial = true;
                vm.Pedido.PrecioSolicitado = txtPrecioEspecial.Text.Trim();
            }
            // Leaves the screen only after all three values are written to the order.
            MainActivity.Main.GoBack();
        }
    }
}
