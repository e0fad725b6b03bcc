/*
 * Dialog that lists the names of the printers returned by Bluetooth.GetPrinters and reports the
 * chosen name through the SelectDoneHandler event. When no printers are found, the list is hidden,
 * the message text view is shown, and no click handler is attached. Printers keeps the names in
 * the same order as the adapter, so a clicked position indexes it directly.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using BraviRia.Adapters;
using BraviRia.Helpers;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using MobileDataModel.DTO;
using AndroidX.Fragment;
using AndroidX.Fragment.App;

namespace BraviRia.Fragments
{
    public class SeleccionImpresoraDialog : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Callback signature for the selection; it receives only the printer name.
        /// </summary>
        public delegate void SelectDone(string printerName);
        public event SelectDone SelectDoneHandler;

        List<string> Printers;
        ListView listViewPrinters;
        TextView txtMensaje;
        PrintersAdapter printersAdapter;
        Dialog dialog;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.dialog_seleccion_impresora, container, false);

            listViewPrinters = view.FindViewById<ListView>(Resource.Id.listViewPrinters);
            txtMensaje = view.FindViewById<TextView>(Resource.Id.txtMensaje);

            var lista = Bluetooth.GetPrinters();

            if (lista.Count == 0)
            {
                listViewPrinters.Visibility = ViewStates.Gone;
                txtMensaje.Visibility = ViewStates.Visible;
                return view;
            }

            txtMensaje.Visibility = ViewStates.Gone;

            Printers = lista.Select(x => x.Name).ToList();
            printersAdapter = new PrintersAdapter(inflater, Printers);
            listViewPrinters.Adapter = printersAdapter;

            listViewPrinters.ItemClick += ListViewPrinters_ItemClick;

            return view;
        }

        /// <summary>
        /// Looks up the name by row position. If nothing is subscribed to SelectDoneHandler, the
        /// click does nothing and the dialog stays open.
        /// </summary>
        private void ListViewPrinters_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = Printers[e.Position];
            if (SelectDoneHandler != null)
            {
                SelectDoneHandler(item);
                Dismiss();
            }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The dialog is kept after creation; the item click handler dismisses the fragment.
            dialog = base.OnCreateDialog(savedInstanceState);
            dialog.SetTitle("Seleccionar Impresora");
            return dialog;
        }
    }
}
