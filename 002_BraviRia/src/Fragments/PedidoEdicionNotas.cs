/*
 * Lets the user edit the free-text note of the current order. Inicializar takes the order from
 * Globals.PedidoActual, and OnCreateView loads its Nota into the field, so Inicializar must run
 * first. A read-only order shows the note disabled and without buttons. Accept stores the trimmed
 * note and returns to the previous screen; cancel returns without changing it.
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
    public class PedidoEdicionNotas : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        /// <summary>
        /// Order view model shared through Globals; Accept writes into its Pedido directly.
        /// </summary>
        PedidoVM vm;

        EditText txtNotas;
        Button btnAceptar, btnCancelar;

        public async System.Threading.Tasks.Task<bool> Inicializar()
        {
            vm = Globals.PedidoActual;
            return true;
        }
        public int TitleId => Resource.String.editarNotas;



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
            View rootView = inflater.Inflate(Resource.Layout.fragment_pedidoEdicionNotas, null);
            txtNotas = rootView.FindViewById<EditText>(Resource.Id.txtNotas);
            btnAceptar = rootView.FindViewById<Button>(Resource.Id.btnAceptar);
            btnCancelar = rootView.FindViewById <Button>(Resource.Id.btnCancelar);

            txtNotas.Text = vm.Pedido.Nota;

            btnAceptar.Click += BtnAceptar_Click;
            btnCancelar.Click += BtnCancelar_Click;


            // Hiding both buttons means a read-only order's note cannot be written from here.
            if (!vm.Editable())
            {
                txtNotas.Enabled = false;
                btnAceptar.Visibility = ViewStates.Gone;
                btnCancelar.Visibility = ViewStates.Gone;
            }

            
            return rootView;
        }

        /// <summary>
        /// Returns without touching the order, so the edited text is lost.
        /// </summary>
        private void BtnCancelar_Click(object sender, System.EventArgs e)
        {
            MainActivity.Main.GoBack();
        }

        private void BtnAceptar_Click(object sender, System.EventArgs e)
        {
            // Trims before storing: "  llamar antes " becomes "llamar antes". Any text is
            // accepted, empty included, which clears the note.
            vm.Pedido.Nota = txtNotas.Text.Trim();
            MainActivity.Main.GoBack();
        }
    }
}
