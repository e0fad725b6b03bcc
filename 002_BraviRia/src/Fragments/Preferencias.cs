using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using BraviRia.Activities;
using DorraNex;
using DorraNex.Database;

namespace BraviRia.Fragments {
    /// <summary>
    /// Preferences screen. It needs no configuration, sync or authentication, so it can be opened
    /// before the app is set up.
    /// </summary>
    public class Preferencias : AndroidX.Fragment.App.Fragment, ISelridorFragment {
        public async Task<bool> Inicializar() {
            await Task.Run(new Action(() => { System.Threading.Thread.Sleep(1); }));
            return true;
        }
        public int TitleId {
            get { return Resource.String.menu_preferencias; }
        }
        public bool RequiereConfig {
            get { return false; }
        }

        public bool RequiereSyncro {
            get { return false; }
        }

        public bool RequiereAutenticacion {
            get { return false; }
        }

        public bool OnBackPressed() {
            return true;
        }

        private TextView txtPrinter;
        private Spinner spinTipoImpresora;
        private Button cmdCfgGuardar;
        private PreferenciasDTO prefs;
        private ArrayAdapter adapterTipoImpresora;

        #region Lifecycle
        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.fragment_preferencias, null);
            txtPrinter = view.FindViewById<TextView>(Resource.Id.txtPrinter);
            spinTipoImpresora = view.FindViewById<Spinner>(Resource.Id.spinTipoImpresora);
            cmdCfgGuardar = view.FindViewById<Button>(Resource.Id.cmdCfgGuardar);

            //Inicializar combo impresoras
            txtPrinter.Click += TxtPrinter_Click;
            cmdCfgGuardar.Click += CmdCfgGuardar_Click;

            //Inicializar combo tipos de impresora
            adapterTipoImpresora = ArrayAdapter.CreateFromResource(this.Activity, Resource.Array.tipoImpresoraArray, Android.Resource.Layout.SimpleSpinnerItem);
            adapterTipoImpresora.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            this.spinTipoImpresora.Adapter = adapterTipoImpresora;
            this.spinTipoImpresora.ItemSelected += spinTipoImpresora_ItemSelected;

            // Only the first row of the preferences table is used. With no row, a new DTO is kept
            // in memory and inserted on the first save.
            prefs = App.Db.Table<PreferenciasDTO>().FirstOrDefault();
            if (prefs == null) {
                prefs = new PreferenciasDTO();
            } else {
                this.txtPrinter.Text = prefs.PrinterName;
                if (!String.IsNullOrWhiteSpace(prefs.TipoImpresora)) {
                    // ArrayAdapter.GetPosition returns -1 when the stored type is not an entry of
                    // tipoImpresoraArray.
                    this.spinTipoImpresora.SetSelection(adapterTipoImpresora.GetPosition(prefs.TipoImpresora));
                }
            }

            return view;
        }

        /// <summary>
        /// A selection only changes the in-memory DTO. Nothing is written until the save is
        /// confirmed.
        /// </summary>
        private void spinTipoImpresora_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e) {
            string spinnerVal = (string)e.Parent.GetItemAtPosition(e.Position);
            prefs.TipoImpresora = spinnerVal;
        }

        private void CmdCfgGuardar_Click(object sender, EventArgs e) {
            GuardarPreferencias();
        }

        private void GuardarPreferencias() {
            if (String.IsNullOrWhiteSpace(txtPrinter.Text)) {
                MainActivity.Main.Alert("Alerta", "Por favor seleccione la impresora.");
            } else if (String.IsNullOrWhiteSpace(prefs.TipoImpresora) || prefs.TipoImpresora == "Seleccione el Tipo") {
                MainActivity.Main.Alert("Alerta", "Por favor seleccione el tipo de impresora.");
            } else {
                MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea guardar las preferencias?", (sender, e) =>
                    GuardarPrefs(sender, e), null);
            }
        }

        /// <summary>
        /// Runs from the confirm dialog. The printer name is read from the text box at save time,
        /// not when it was picked.
        /// </summary>
        private void GuardarPrefs(object sender, DialogClickEventArgs e) {
            if (prefs == null) {
                prefs = new PreferenciasDTO();
            }
            prefs.PrinterName = txtPrinter.Text;

            // An IdLocal of 0 means the row was never inserted. Any other value updates the
            // existing row.
            if (prefs.IdLocal == 0) {
                App.Db.Insert(prefs);
            } else {
                App.Db.Update(prefs);
            }

            MainActivity.Main.GoBack();
        }

        private void TxtPrinter_Click(object sender, EventArgs e) {
            var trans = MainActivity.Main.SupportFragmentManager.BeginTransaction();
            SeleccionImpresoraDialog diag = new SeleccionImpresoraDialog();
            diag.SelectDoneHandler += Diag_SelectDoneHandler;
            diag.Show(trans, "select_printer_dialog");
        }

        /// <summary>
        /// Closes the dialog by the tag it was shown with in TxtPrinter_Click. Both tags must stay
        /// identical.
        /// </summary>
        private void Diag_SelectDoneHandler(string printerName) {
            this.txtPrinter.Text = printerName;

            var trans = this.Activity.SupportFragmentManager.BeginTransaction();
            var prev = this.Activity.SupportFragmentManager.FindFragmentByTag("select_printer_dialog");
            trans.Remove(prev);
            trans.Commit();
        }
        #endregion
    }
}
