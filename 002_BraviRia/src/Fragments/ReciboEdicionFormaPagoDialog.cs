/*
 * Shows the dialog where the user adds a new payment line or edits an existing one on the current
 * receipt (Globals.ReciboActual), holding the entry in a ReciboFormaPagoVM. The constructor chosen
 * sets the mode: one starts a cash COR line for the whole remaining balance, the other edits a
 * given line and adds its own national amount back into the balance. OnCreateView fills the
 * widgets from that entry and hooks the handlers. From then on, spinner picks, typed amounts, date
 * pickers and photo capture write straight into the same entry. Accepting runs ValidarDatos,
 * copies the remaining text fields, and passes the entry to the receipt and then to the caller's
 * callback.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.TextField;
using MobileDataModel;
using DorraNex;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.Utils;
using DorraNex.ViewModel;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace BraviRia.Fragments
{
    /// <summary>
    /// Edits one payment line. _montoPorPagar is the balance the line may cover, and the spinner
    /// and text handlers all write into the same _reciboFP.FP object that Aceptar finally hands to
    /// the receipt.
    /// </summary>
    public class ReciboEdicionFormaPagoDialog : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// The entry being edited; in edit mode this is the caller's own object, so changes reach
        /// it before Aceptar is pressed.
        /// </summary>
        private ReciboFormaPagoVM _reciboFP;
        private Dialog dialog;
        /// <summary>
        /// True for the add constructor; this picks the title, the over-balance check and whether
        /// Aceptar calls AgregarFormaPago or ActualizarFormaPago.
        /// </summary>
        private bool _nuevo;

        private ImageView imgAceptar;
        private ImageView imgCamera;
        private ImageView imgAtach;
        private ImageView imageMinutaChk;

        /// <summary>
        /// Callback for add mode; the edit callback below takes a bool, and Aceptar always passes
        /// true.
        /// </summary>
        private Action _fpAgregada;
        private Action<bool> _fpEditada;
        /// <summary>
        /// Remaining receipt balance in national currency, worked out once in the constructor;
        /// currency changes and the amount rounding are both measured against it.
        /// </summary>
        private decimal _montoPorPagar;

        private LinearLayout layHeader;
        private Spinner spinFormaPago;
        private Spinner spinMoneda;
        private LinearLayout layEntidadBancaria;
        private LinearLayout layNumeroFecha;
        private Spinner spinEntidadBancaria;
        private EditText txtNumero;
        private EditText txtFecha;
        private EditText txtTasa;
        private EditText txtMtoPagar;
        private EditText txtMontoNacional;
        private EditText txtNumeroSerie;
        private EditText txtFechaPagoChk;
        private TextInputLayout tiFechaPagoChk;
        private LinearLayout layNumeroSerie;

        /// <summary>
        /// Entity code stored on the entry at open, or "NOSEL" when it has none; a later switch to
        /// a non-cash form re-selects this entity.
        /// </summary>
        private string codEntidad;
        private string[] entidades;

        /// <summary>
        /// True while OnCreateView fills the widgets; RecalcularMontoNacional and the currency
        /// handler do nothing until it is cleared.
        /// </summary>
        private bool _cargando = true;
        /// <summary>
        /// Requested as a group in OnCreateView with request code 0, before the camera or gallery
        /// can be used.
        /// </summary>
        readonly string[] permissionGroup = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera };

        /// <summary>
        /// Cleared for a moment by the currency handler while it writes the rate and amount fields,
        /// so their text-changed handlers do not recompute from half-written values.
        /// </summary>
        private bool _recalcMto = true;

        /// <summary>
        /// Add mode: defaults to cash in COR at rate 1 for the whole balance. For example, with a
        /// receipt total of 500 and 200 already paid, Monto and MontoNacional both start at 300.
        /// </summary>
        public ReciboEdicionFormaPagoDialog(Action fpAgregada)
        {
            _fpAgregada = fpAgregada;
            _nuevo = true;
            // Balance left on the receipt, before this new line is added.
            _montoPorPagar = Globals.ReciboActual.Recibo.TotalRecibo - CobroBL.GetTotalPagoRecibo(Globals.ReciboActual);
            _reciboFP = new ReciboFormaPagoVM();
            _reciboFP.FP = new SccReciboDetFormaPago
            {
                CodFormaPago = "EFEC",
                CodMoneda = TiposMonedaEnum.COR.ToString(),
                Monto = _montoPorPagar,
                TasaCambio = 1.0M,
            };
            // At rate 1 the national amount equals the entered amount.
            _reciboFP.FP.MontoNacional = _reciboFP.FP.Monto;
            // Copies description and id from the catalog entries whose code matches, so the entry
            // carries the same data a spinner pick would set.
            var fp = Globals.FormasPago.Where(x => x.Value.Codigo == _reciboFP.FP.CodFormaPago).FirstOrDefault().Value;
            _reciboFP.FP.DescFormaPago = fp.Descripcion;
            _reciboFP.FP.ObjFormaPagoID = fp.Id;
            var mon = Globals.Monedas.Where(x => x.Value.Codigo == _reciboFP.FP.CodMoneda).FirstOrDefault().Value;
            _reciboFP.FP.DescMoneda = mon.Descripcion;
            _reciboFP.FP.ObjMonedaID = mon.Id;
        }

        /// <summary>
        /// Edit mode: keeps the caller's entry and callback, and leaves the entry's own fields as
        /// they are.
        /// </summary>
        public ReciboEdicionFormaPagoDialog(ReciboFormaPagoVM reciboFP, Action<bool> fpEditada)
        {
            _reciboFP = reciboFP;
            // When editing, this payment's own national amount is added back, because the paid
            // total still counts it; this keeps the edited entry from being counted against itself.
            _montoPorPagar = Globals.ReciboActual.Recibo.TotalRecibo - CobroBL.GetTotalPagoRecibo(Globals.ReciboActual) + reciboFP.FP.MontoNacional;
            _fpEditada = fpEditada;
            _nuevo = false;
        }

        /// <summary>
        /// Builds the dialog and removes its title bar, since the layout has its own title label.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            // Android only accepts a window feature request before content is set, so it is made
            // here rather than in OnCreateView.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }

        /// <summary>
        /// Forwards the result to Xamarin.Essentials so that any permission request it is waiting
        /// on can complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Xamarin.Essentials is initialized with the host activity before any of its calls are
            // used.
            Xamarin.Essentials.Platform.Init(Activity, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.form_forma_pago, container, false);

            TextView titulo = view.FindViewById<TextView>(Resource.Id.label_titulo);
            if (_nuevo)
                titulo.Text = "Agregar Pago";
            else
                titulo.Text = "Editar Pago";

            layHeader = view.FindViewById<LinearLayout>(Resource.Id.lay_header);

            spinFormaPago = view.FindViewById<Spinner>(Resource.Id.spinFormaPago);
            spinMoneda = view.FindViewById<Spinner>(Resource.Id.spinMoneda);
            spinEntidadBancaria = view.FindViewById<Spinner>(Resource.Id.spinEntidadBancaria);
            txtNumero = view.FindViewById<EditText>(Resource.Id.txtNumero);
            txtFecha = view.FindViewById<EditText>(Resource.Id.txtFecha);
            txtTasa = view.FindViewById<EditText>(Resource.Id.txtTasa);
            txtTasa.AfterTextChanged += TxtTasa_AfterTextChanged;
            txtMtoPagar = view.FindViewById<EditText>(Resource.Id.txtMtoPagar);
            txtMtoPagar.AfterTextChanged += TxtMtoPagar_AfterTextChanged;
            txtMontoNacional = view.FindViewById<EditText>(Resource.Id.txtMontoNacional);
            txtMontoNacional.Enabled = false;
            txtMontoNacional.SetTextColor(Color.DimGray);
            txtNumeroSerie = view.FindViewById<EditText>(Resource.Id.txtNumeroSerie);
            layEntidadBancaria = view.FindViewById<LinearLayout>(Resource.Id.layEntidadBancaria);
            layNumeroFecha = view.FindViewById<LinearLayout>(Resource.Id.layNumeroFecha);
            layNumeroSerie = view.FindViewById<LinearLayout>(Resource.Id.layNumeroSerie);
            txtFechaPagoChk = view.FindViewById<EditText>(Resource.Id.txtFechaPagoChk);
            tiFechaPagoChk = view.FindViewById<TextInputLayout>(Resource.Id.tiFechaPagoChk);
            // The "NC" form is left out of the list, so spinner positions do not match catalog
            // order; positions are always found by description.
            var formasPago = Globals.FormasPago.Where(x => x.Value.Codigo != "NC").Select(x => x.Value.Descripcion).ToList().ToArray();
            spinFormaPago.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerItem, formasPago);
            spinFormaPago.ItemSelected += SpinFormaPago_ItemSelected;
            var monedas = Globals.Monedas.Select(x => x.Value.Descripcion).ToList().ToArray();
            spinMoneda.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerItem, monedas);
            spinMoneda.ItemSelected += SpinMoneda_ItemSelected;
            entidades = Globals.EntidadesBancarias.Select(x => x.Value.Descripcion).ToList().ToArray();
            spinEntidadBancaria.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerItem, entidades);
            spinEntidadBancaria.ItemSelected += SpinEntidadBancaria_ItemSelected;

            // A line with no entity is shown as the "NOSEL" catalog entry.
            codEntidad = _reciboFP.FP.CodEntidad ?? "NOSEL";
            txtNumero.Text = _reciboFP.FP.Numero;
            txtFecha.Text = "";
            // Dates are stored as integers through ToInt and ToDate; 0 means no date, which leaves
            // the field blank.
            if (_reciboFP.FP.Fecha > 0)
            {
                txtFecha.Text = _reciboFP.FP.Fecha.ToDate().ToString("dd/MM/yyyy");
            }
            // The field opens a date picker instead of the keyboard; the picker starts on the
            // stored date, or on its own default when none is stored, and writes both the text and
            // the stored integer.
            txtFecha.Click += (sender, e) =>
            {
                DateTime? p = null;
                if (_reciboFP.FP.Fecha > 0)
                    p = _reciboFP.FP.Fecha.ToDate();

                DatePickerFragment.NewInstance(p, delegate (DateTime time)
                {
                    txtFecha.Text = time.ToString("dd/MM/yyyy");
                    _reciboFP.FP.Fecha = time.ToInt();
                }).Show(Activity.SupportFragmentManager, DatePickerFragment.TAG);
            };
            txtFecha.ShowSoftInputOnFocus = false;
            // Amounts are shown with invariant culture and two decimals, for example 1,234.50,
            // because every parse in this class also uses invariant culture with currency number
            // styles.
            txtMtoPagar.Text = _reciboFP.FP.Monto.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            txtMontoNacional.Text = _reciboFP.FP.MontoNacional.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            txtNumeroSerie.Text = _reciboFP.FP.SerieBilletes;
            txtTasa.Text = _reciboFP.FP.TasaCambio.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            // The rate can only be typed for a currency other than COR; ConfiguraCampos sets this
            // again and also sets the text color.
            txtTasa.Enabled = _reciboFP.FP.CodMoneda != TiposMonedaEnum.COR.ToString();

            if (_reciboFP.FP.FechaPagoChk > 0)
            {
                txtFechaPagoChk.Text = _reciboFP.FP.FechaPagoChk.ToDate().ToString("dd/MM/yyyy");
            }
            // Same picker pattern as the document date, for the cheque payment date.
            txtFechaPagoChk.Click += (sender, e) =>
            {
                DateTime? p = null;
                if (_reciboFP.FP.FechaPagoChk > 0)
                    p = _reciboFP.FP.FechaPagoChk.ToDate();

                DatePickerFragment.NewInstance(p, delegate (DateTime time)
                {
                    txtFechaPagoChk.Text = time.ToString("dd/MM/yyyy");
                    _reciboFP.FP.FechaPagoChk = time.ToInt();
                }).Show(Activity.SupportFragmentManager, DatePickerFragment.TAG);
            };
            txtFechaPagoChk.ShowSoftInputOnFocus = false;

            // Finds each stored code's description, then that description's position in the
            // adapter list, to put each spinner on the stored value.
            var posFPago = formasPago.ToList().IndexOf(Globals.FormasPago.Where(x => x.Value.Codigo == _reciboFP.FP.CodFormaPago).FirstOrDefault().Value.Descripcion);
            spinFormaPago.SetSelection(posFPago);

            var posMoneda = monedas.ToList().IndexOf(Globals.Monedas.Where(x => x.Value.Codigo == _reciboFP.FP.CodMoneda).FirstOrDefault().Value.Descripcion);
            spinMoneda.SetSelection(posMoneda);

            // Expects a catalog entity whose code equals codEntidad, including "NOSEL" when the
            // entry has no entity.
            var posEntidad = entidades.ToList().IndexOf(Globals.EntidadesBancarias.Where(x => x.Value.Codigo == codEntidad).FirstOrDefault().Value.Descripcion);
            spinEntidadBancaria.SetSelection(posEntidad);

            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);
            imgAceptar.Click += CmdAceptar_Click;
            imgCamera = view.FindViewById<ImageView>(Resource.Id.imgCamera);
            imgAtach = view.FindViewById<ImageView>(Resource.Id.imgAtach);
            imageMinutaChk = view.FindViewById<ImageView>(Resource.Id.imageMinutaChk);
            imgCamera.Click += ImgCamera_Click;
            imgAtach.Click += ImgAtach_Click;

            // Permissions are asked every time the view is created; the result arrives in
            // OnRequestPermissionsResult.
            RequestPermissions(permissionGroup, 0);

            // A stored photo is kept as a hex string and decoded back to a bitmap for the preview.
            if (!string.IsNullOrWhiteSpace(_reciboFP.FP.Imagen))
            {
                var imageAsBytes = _reciboFP.FP.Imagen.HexStringToByteArray();
                var drawable = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);
                imageMinutaChk.SetImageBitmap(drawable);
            }

            ConfiguraCampos();

            txtMtoPagar.RequestFocus();
            ShowSoftKeyboard(txtMtoPagar, true);

            // Until this point, text edits run while the view is being filled, and
            // RecalcularMontoNacional ignores them. The spinners report their first selection
            // later; their handlers ignore a report of the stored value, so the stored amounts,
            // rate and date are not overwritten on open.
            _cargando = false;
            return view;
        }

        /// <summary>
        /// Async void click handler, so any failure from the gallery is caught here and shown in an
        /// alert instead of escaping the event.
        /// </summary>
        private async void ImgAtach_Click(object sender, EventArgs e)
        {
            try
            {
                await PickPhoto();
            }
            catch (Exception ex)
            {
                Activities.MainActivity.Main.Alert("Aviso", "Ha ocurrido un error al acceder a la galería: " + ex.Message);
            }
        }

        private async void ImgCamera_Click(object sender, EventArgs e)
        {
            try
            {
                await TakePhoto();
            }
            catch (Exception ex)
            {
                Activities.MainActivity.Main.Alert("Aviso", "Ha ocurrido un error al acceder a la cámara: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes a photo with the camera and stores it on the entry as a hex string, also showing
        /// it in the preview.
        /// </summary>
        private async Task TakePhoto()
        {
            // Initialize camera
            await CrossMedia.Current.Initialize();

            // Chekc is camera is available
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                Toast.MakeText(Activity, "Cámara no disponible.", ToastLength.Short).Show();
                return;
            }

            // Medium size at compression quality 40, saved under the fpagos directory as
            // fpago.jpg.
            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions() { PhotoSize = PhotoSize.Medium, CompressionQuality = 40, Name = "fpago.jpg", Directory = "fpagos" });
            // A null file means the user cancelled; the stored image is then left as it was.
            if (file == null)
                return;

            var imageAsBytes = System.IO.File.ReadAllBytes(file.Path);
            var drawable = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);

            imageMinutaChk.SetImageBitmap(drawable);
            // The encoded bytes replace any earlier photo; Aceptar drops the image unless the form
            // is CK or MD.
            _reciboFP.FP.Imagen = imageAsBytes.ByteArrayToHexString();
        }

        /// <summary>
        /// Same as TakePhoto, but picks an existing image from the gallery with the same size and
        /// quality.
        /// </summary>
        private async Task PickPhoto()
        {
            // Initialize camera
            await CrossMedia.Current.Initialize();

            var media = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 40
            });

            if (media == null)
                return;

            // The file at the returned path is read whole, then decoded for the preview and
            // hex-encoded for the entry.
            var imageAsBytes = System.IO.File.ReadAllBytes(media.Path);
            var drawable = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);
            imageMinutaChk.SetImageBitmap(drawable);
            _reciboFP.FP.Imagen = imageAsBytes.ByteArrayToHexString();
        }

        private void TxtMtoPagar_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            RecalcularMontoNacional();
        }

        private void TxtTasa_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            RecalcularMontoNacional();
        }

        /// <summary>
        /// Writes the picked entity's code, description and id to the entry; a pick of the "NOSEL"
        /// entry stores its code, which Aceptar later clears.
        /// </summary>
        private void SpinEntidadBancaria_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            string valor = (string)((Spinner)e.Parent).GetItemAtPosition(e.Position);
            var entBanc = Globals.EntidadesBancarias.ToList().Where(x => x.Value.Descripcion == valor).FirstOrDefault().Value;

            // Validation reads the entity from here, not from the spinner.
            _reciboFP.FP.CodEntidad = entBanc.Codigo;
            _reciboFP.FP.DescEntidad = entBanc.Descripcion;
            _reciboFP.FP.ObjEntidadID = entBanc.Id;
        }

        /// <summary>
        /// A currency change works out the rate and amounts again. Switching to COR forces rate 1
        /// and resets both amounts to the full remaining balance. A foreign currency takes today's
        /// rate and converts the balance.
        /// </summary>
        private void SpinMoneda_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            string valor = (string)((Spinner)e.Parent).GetItemAtPosition(e.Position);
            var moneda = Globals.Monedas.ToList().Where(x => x.Value.Descripcion == valor).FirstOrDefault().Value;
            if (_cargando || moneda.Codigo == _reciboFP.FP.CodMoneda)
                return;
            // Another currency takes its own rate of today, not the previous currency's.
            _reciboFP.FP.TasaCambio = 0;

            // The new currency is stored before the checks below, which branch on the stored code.
            _reciboFP.FP.CodMoneda = moneda.Codigo;
            _reciboFP.FP.DescMoneda = moneda.Descripcion;
            _reciboFP.FP.ObjMonedaID = moneda.Id;

            // Defaults: both amounts are the balance, rate 1; each is replaced by the stored value
            // when that value is positive.
            decimal montoPagoRecibo = _montoPorPagar;
            decimal monto = montoPagoRecibo;
            decimal montoNac = montoPagoRecibo;
            decimal tasa = 1.0M;

            // The rate was just set to 0, so the default of 1 stays here and the branch below
            // always looks up today's rate for a foreign currency.
            if (_reciboFP.FP.TasaCambio > 0)
                tasa = _reciboFP.FP.TasaCambio;
            if (_reciboFP.FP.Monto > 0)
                monto = _reciboFP.FP.Monto;
            if (_reciboFP.FP.MontoNacional > 0)
                montoNac = _reciboFP.FP.MontoNacional;

            if (_reciboFP.FP.CodMoneda != TiposMonedaEnum.COR.ToString())
            {
                // Always taken for a foreign currency, because the rate was zeroed above.
                if (_reciboFP.FP.TasaCambio == 0 || _reciboFP.FP.TasaCambio == 1.0M)
                {
                    tasa = CobroBL.GetTasaCambioHoy(_reciboFP.FP.CodMoneda);
                    if (tasa > 0)
                    {
                        // Converts the balance into the foreign currency. For example, a balance
                        // of 3,662.50 at rate 36.625 gives 100.00; with no rate on record the
                        // amount becomes 0.
                        monto = Math.Round(montoPagoRecibo / tasa, 2);
                    }
                    else
                    {
                        monto = 0;
                    }
                }
            }
            else
            {
                // For COR both amounts are reset to the full balance, whatever was entered before.
                tasa = 1.0M;
                monto = montoPagoRecibo;
                montoNac = monto;
            }

            _reciboFP.FP.TasaCambio = tasa;
            _reciboFP.FP.Monto = monto;
            _reciboFP.FP.MontoNacional = montoNac;

            // Saves and restores the flag instead of setting it true, so an outer caller that had
            // it cleared keeps it cleared.
            bool recalcMtoSave = _recalcMto;
            _recalcMto = false;
            txtTasa.Text = tasa.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            txtMontoNacional.Text = montoNac.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            txtMtoPagar.Text = monto.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            _recalcMto = recalcMtoSave;

            ConfiguraCampos();

            // A zero rate is only reported here; ValidarDatos blocks saving a foreign currency
            // with a zero rate.
            if (tasa == 0)
                Toast.MakeText(Activity, "No hay tasa de cambio registrada", ToastLength.Short).Show();
        }

        /// <summary>
        /// Called on every text change of the amount or rate field. It parses both, multiplies
        /// them, snaps the product to the balance when they differ by less than 1, and writes all
        /// three values back to the entry.
        /// </summary>
        private void RecalcularMontoNacional()
        {
            if (!_recalcMto)
                return;

            if (_cargando)
                return;

            decimal monto = 0;
            decimal tasa = 0;
            // An empty or unparsable field leaves its value at 0, so the national amount becomes 0
            // until both fields hold a number.
            if (txtTasa.Text.Trim() != "")
            {
                try
                {
                    decimal.TryParse(txtTasa.Text.Trim(), System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out tasa);
                }
                catch { }
            }
            if (txtMtoPagar.Text.Trim() != "")
            {
                try
                {
                    decimal.TryParse(txtMtoPagar.Text.Trim(), System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out monto);
                }
                catch { }
            }

            // National amount = rate × amount, rounded to two decimals. For example, 36.62 × 100 =
            // 3,662.00.
            decimal montoNac = Math.Round(tasa * monto, 2);

            // Whenever the product is within 1 of the balance, both branches add the difference,
            // so the result equals the balance exactly. For example, balance 3,662.50 and product
            // 3,662.00 gives a difference of 0.50 and a result of 3,662.50.
            decimal dif = _montoPorPagar - montoNac;
            if (Math.Abs(dif) < 1.00M)
            {
                if (dif > 0)
                    montoNac += dif;

                if (dif < 0)
                    montoNac += dif;
            }

            // Setting this disabled field does not call back here; only the amount and rate fields
            // are hooked.
            txtMontoNacional.Text = montoNac.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);

            _reciboFP.FP.MontoNacional = montoNac;
            _reciboFP.FP.TasaCambio = tasa;
            _reciboFP.FP.Monto = monto;
        }

        /// <summary>
        /// Sets visibility and enabled state from the entry's form and currency; it reads only the
        /// entry, so callers update the entry first.
        /// </summary>
        private void ConfiguraCampos()
        {
            layNumeroFecha.Visibility = ViewStates.Gone;
            layEntidadBancaria.Visibility = ViewStates.Gone;

            // Any form other than cash shows the number, date and entity fields.
            if (_reciboFP.FP.CodFormaPago != "EFEC")
            {
                layNumeroFecha.Visibility = ViewStates.Visible;
                layEntidadBancaria.Visibility = ViewStates.Visible;
            }

            layNumeroSerie.Visibility = ViewStates.Gone;

            // Banknote serial numbers are asked for only for cash in a currency other than COR,
            // matching the check in ValidarDatos.
            if (_reciboFP.FP.CodFormaPago == "EFEC" && _reciboFP.FP.CodMoneda != TiposMonedaEnum.COR.ToString())
            {
                layNumeroSerie.Visibility = ViewStates.Visible;
            }

            txtTasa.Enabled = _reciboFP.FP.CodMoneda != TiposMonedaEnum.COR.ToString();
            if (txtTasa.Enabled)
                txtTasa.SetTextColor(Color.Black);
            else
                txtTasa.SetTextColor(Color.DimGray);

            tiFechaPagoChk.Visibility = ViewStates.Gone;
            if (_reciboFP.FP.CodFormaPago == TiposFormaPagoEnum.CK.ToString())
            {
                tiFechaPagoChk.Visibility = ViewStates.Visible;
            }

            // The buttons use Invisible, which keeps their space in the layout, while the preview
            // uses Gone; only CK and MD show them, the forms for which a photo is required.
            imgAtach.Visibility = ViewStates.Invisible;
            imgCamera.Visibility = ViewStates.Invisible;
            imageMinutaChk.Visibility = ViewStates.Gone;

            if (_reciboFP.FP.CodFormaPago == TiposFormaPagoEnum.CK.ToString() || _reciboFP.FP.CodFormaPago == TiposFormaPagoEnum.MD.ToString())
            {
                imgAtach.Visibility = ViewStates.Visible;
                imgCamera.Visibility = ViewStates.Visible;
                imageMinutaChk.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Applies a new payment form: copies its catalog data, sets up or clears the document
        /// fields, and updates the layout. A report of the form already stored returns at once,
        /// which also covers the first report after opening.
        /// </summary>
        private void SpinFormaPago_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            string valor = (string)((Spinner)e.Parent).GetItemAtPosition(e.Position);
            var formasPago = Globals.FormasPago.ToList().Where(x => x.Value.Descripcion == valor).FirstOrDefault().Value;
            // Forms are matched by description, since the adapter holds descriptions only.
            if (formasPago.Codigo == _reciboFP.FP.CodFormaPago)
                return;

            _reciboFP.FP.CodFormaPago = formasPago.Codigo;
            _reciboFP.FP.DescFormaPago = formasPago.Descripcion;
            _reciboFP.FP.ObjFormaPagoID = formasPago.Id;

            // For a non-cash form the entity spinner goes back to the entity stored at open, and
            // the document date defaults to today.
            if (_reciboFP.FP.CodFormaPago != "EFEC")
            {
                var posEntidad = entidades.ToList().IndexOf(Globals.EntidadesBancarias.Where(x => x.Value.Codigo == codEntidad).FirstOrDefault().Value.Descripcion);
                spinEntidadBancaria.SetSelection(posEntidad);

                _reciboFP.FP.Fecha = DateTime.Now.Date.ToInt();
                txtFecha.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            }
            else
            {
                // Cash carries no document, so number, date and entity are cleared on the entry as
                // well as in the fields.
                _reciboFP.FP.Numero = null;
                _reciboFP.FP.Fecha = 0;
                _reciboFP.FP.CodEntidad = null;
                _reciboFP.FP.ObjEntidadID = 0;
                _reciboFP.FP.DescEntidad = null;
                txtNumero.Text = "";
                txtFecha.Text = "";
            }

            // The cheque payment date applies only to CK.
            if (_reciboFP.FP.CodFormaPago != TiposFormaPagoEnum.CK.ToString())
            {
                _reciboFP.FP.FechaPagoChk = 0;
            }

            ConfiguraCampos();
        }

        /// <summary>
        /// Optionally selects all text, then waits 100 ms on a worker thread and shows the keyboard
        /// on the UI thread; showing it right away can fail while the view is still being attached.
        /// </summary>
        private void ShowSoftKeyboard(View input, bool selectText)
        {
            if (selectText)
                ((EditText)input).SelectAll();

            // The wait runs on the thread pool so the UI thread is not blocked.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(100);
                var activity = Activity;
                // If the fragment has been detached during the wait, Activity is null and nothing
                // is shown.
                if (activity == null)
                    return;
                activity.RunOnUiThread(() =>
                {
                    ((InputMethodManager)activity.GetSystemService(Context.InputMethodService)).ShowSoftInput(input, ShowFlags.Implicit);
                });
            });
        }

        /// <summary>
        /// Checks the fields in a set order and stops at the first failure, marking that field with
        /// an error or showing a toast; it returns true only when every check passes.
        /// </summary>
        private bool ValidarDatos()
        {
            if (txtMtoPagar.Text.Trim() == "")
            {
                txtMtoPagar.SetError("Ingrese el monto a pagar.", null);
                txtMtoPagar.RequestFocus();
                return false;
            }

            // TryParse leaves 0 on bad input, so bad text is caught by the greater-than-zero check
            // below.
            decimal montoRefPago = 0;
            try
            {
                decimal.TryParse(txtMtoPagar.Text, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out montoRefPago);
            }
            catch
            {
                txtMtoPagar.SetError("Formato inválido. Favor verificar.", null);
                txtMtoPagar.RequestFocus();
                return false;
            }

            if (montoRefPago <= 0)
            {
                txtMtoPagar.SetError("El monto a pagar debe ser mayor que cero.", null);
                txtMtoPagar.RequestFocus();
                return false;
            }

            // Only a new line is held to the balance; in edit mode the balance already includes
            // this line's own amount. The check uses the national amount that
            // RecalcularMontoNacional last stored.
            if (_nuevo && _reciboFP.FP.MontoNacional > _montoPorPagar)
            {
                txtMtoPagar.SetError($"El monto a pagar no debe ser mayor al faltante de pago del recibo ({_montoPorPagar.ToString("N2", System.Globalization.CultureInfo.InvariantCulture)}).", null);
                txtMtoPagar.RequestFocus();
                return false;
            }

            if (_reciboFP.FP.CodFormaPago != "EFEC")
            {
                // A non-cash line needs a real entity; the "NOSEL" entry counts as none.
                if (string.IsNullOrWhiteSpace(_reciboFP.FP.CodEntidad) || _reciboFP.FP.CodEntidad == "NOSEL")
                {
                    Toast.MakeText(Activity, "Seleccione la entidad bancaria.", ToastLength.Short).Show();
                    return false;
                }

                if (txtNumero.Text.Trim() == "")
                {
                    txtNumero.SetError($"Ingrese el número de {_reciboFP.FP.DescFormaPago}.", null);
                    txtNumero.RequestFocus();
                    return false;
                }

                if (txtFecha.Text.Trim() == "")
                {
                    txtFecha.SetError("Ingrese la fecha.", null);
                    txtFecha.RequestFocus();
                    return false;
                }

                if (_reciboFP.FP.CodFormaPago == TiposFormaPagoEnum.CK.ToString())
                {
                    // Allowed window for the cheque date, in days before and after now, read from
                    // the global parameters.
                    int diasFechaPagoCheque = Convert.ToInt32(Globals.Params["MinDiasFechaCheque"].Valor);
                    int maxDiasFechaPagoCheque = Convert.ToInt32(Globals.Params["MaxDiasFechaCheque"].Valor);

                    DateTime hoy = DateTime.Now;
                    // For example, with 30 days back and 5 ahead, a cheque dated 40 days ago or 6
                    // days ahead is rejected.
                    DateTime min = hoy.AddDays((-1) * diasFechaPagoCheque);
                    DateTime max = hoy.AddDays(maxDiasFechaPagoCheque);

                    DateTime dFecha;
                    try
                    {
                        dFecha = DateHelper.ParseDate(txtFecha.Text);
                    }
                    catch (FormatException fex)
                    {
                        txtFecha.SetError(fex.Message, null);
                        txtFecha.RequestFocus();
                        return false;
                    }

                    if (dFecha < min)
                    {
                        txtFecha.SetError($"La fecha del cheque no debe ser menor que {min:d}", null);
                        txtFecha.RequestFocus();
                        return false;
                    }
                    if (dFecha > max)
                    {
                        txtFecha.SetError($"La fecha del cheque no debe ser mayor que {max:d}", null);
                        txtFecha.RequestFocus();
                        return false;
                    }

                    if (txtFechaPagoChk.Text.Trim() == "")
                    {
                        txtFechaPagoChk.SetError($"La fecha de pago del cheque es requerida.", null);
                        txtFechaPagoChk.RequestFocus();
                        return false;
                    }

                    DateTime dFechaPago;
                    try
                    {
                        dFechaPago = DateHelper.ParseDate(txtFechaPagoChk.Text);
                    }
                    catch (FormatException fex)
                    {
                        txtFechaPagoChk.SetError(fex.Message, null);
                        txtFechaPagoChk.RequestFocus();
                        return false;
                    }

                    if (dFechaPago.Date < dFecha.Date)
                    {
                        txtFechaPagoChk.SetError($"La fecha de pago no puede ser menor que la fecha del cheque.", null);
                        txtFechaPagoChk.RequestFocus();
                        return false;
                    }

                    // The client's own postdating limit replaces the global one when it is greater
                    // than 0.
                    int maxDiasChequePostfechado = Convert.ToInt32(Globals.Params["MaxDiasChequePostFechado"].Valor);
                    if (Globals.ReciboActual.Cliente.Cliente.MaxDiasChequePostFechado > 0)
                        maxDiasChequePostfechado = Globals.ReciboActual.Cliente.Cliente.MaxDiasChequePostFechado;

                    // Days from today to the payment date, rounded to a whole number. For example,
                    // a payment date 10 days ahead with a limit of 7 fails; past or same-day dates
                    // are never held to the limit.
                    int diasDif = Convert.ToInt32(dFechaPago.Subtract(DateTime.Now.Date).TotalDays);

                    txtFechaPagoChk.SetError(null, null);
                    // The earlier error on this field is cleared first, so it only shows again if
                    // this check fails.
                    if (diasDif > 0 && diasDif > maxDiasChequePostfechado)
                    {
                        txtFechaPagoChk.SetError($"La cantidad de dias para el pago del cheque ({diasDif}) no puede ser mayor a {maxDiasChequePostfechado} días.", null);
                        txtFechaPagoChk.RequestFocus();
                        return false;
                    }
                }
                else
                {
                    // Other non-cash documents may not be dated after now; since now includes the
                    // time of day, a document dated today still passes.
                    DateTime dFecha;
                    DateTime hoy = DateTime.Now;

                    try
                    {
                        dFecha = DateHelper.ParseDate(txtFecha.Text);
                    }
                    catch (FormatException fex)
                    {
                        txtFecha.SetError(fex.Message, null);
                        return false;
                    }

                    // Compares against the current moment, not the start of today.
                    if (dFecha > hoy)
                    {
                        txtFecha.SetError($"La fecha del documento no debe ser mayor a la fecha actual.", null);
                        txtFecha.RequestFocus();
                        return false;
                    }
                }
            }

            // Foreign cash needs banknote serial numbers.
            if (_reciboFP.FP.CodFormaPago == "EFEC"
                && _reciboFP.FP.CodMoneda != TiposMonedaEnum.COR.ToString()
                && txtNumeroSerie.Text.Trim() == "")
            {
                txtNumeroSerie.SetError("Ingrese los números de serie de los billetes.", null);
                txtNumeroSerie.RequestFocus();
                return false;
            }

            // The stored rate comes from the currency handler or the last recalculation.
            if (_reciboFP.FP.CodMoneda != TiposMonedaEnum.COR.ToString() && _reciboFP.FP.TasaCambio == 0)
            {
                txtTasa.SetError("La tasa de cambio no puede ser cero.", null);
                txtTasa.RequestFocus();
                return false;
            }

            // CK and MD lines must carry a photo, taken or attached, before they can be saved.
            if (_reciboFP.FP.CodFormaPago == TiposFormaPagoEnum.CK.ToString() || _reciboFP.FP.CodFormaPago == TiposFormaPagoEnum.MD.ToString())
            {
                if (string.IsNullOrWhiteSpace(_reciboFP.FP.Imagen))
                {
                    if (_reciboFP.FP.CodFormaPago == TiposFormaPagoEnum.CK.ToString())
                        Toast.MakeText(Activity, "Favor capturar o adjuntar foto del cheque.", ToastLength.Short).Show();
                    else
                        Toast.MakeText(Activity, "Favor capturar o adjuntar foto de la minuta de depósito.", ToastLength.Short).Show();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Saves only after ValidarDatos passes. It copies the remaining text fields into the
        /// entry, clears data that does not apply to the form, hands the entry to the receipt,
        /// calls the matching callback and closes the dialog.
        /// </summary>
        private void CmdAceptar_Click(object sender, EventArgs e)
        {
            if (!ValidarDatos())
                return;

            _reciboFP.FP.Numero = txtNumero.Text;
            // The typed date text is the source of the saved date; cash keeps the 0 set by the
            // form handler.
            if (_reciboFP.FP.CodFormaPago != "EFEC")
                _reciboFP.FP.Fecha = DateHelper.ParseDate(txtFecha.Text).ToInt();
            _reciboFP.FP.SerieBilletes = txtNumeroSerie.Text;
            // The "NOSEL" entity can only reach this point for cash, since validation rejects it
            // for other forms, and it is saved as no entity.
            if (_reciboFP.FP.CodEntidad == "NOSEL")
            {
                _reciboFP.FP.CodEntidad = null;
                _reciboFP.FP.ObjEntidadID = 0;
                _reciboFP.FP.DescEntidad = null;
            }

            // A photo taken while CK or MD was selected is dropped if the form was changed
            // afterwards.
            if (_reciboFP.FP.CodFormaPago != TiposFormaPagoEnum.CK.ToString() && _reciboFP.FP.CodFormaPago != TiposFormaPagoEnum.MD.ToString())
            {
                _reciboFP.FP.Imagen = null;
            }

            // A payment date that fails to parse is skipped, and the value already stored by the
            // picker is kept.
            if (txtFechaPagoChk.Text.Trim() != "")
            {
                try
                {
                    var dFechaPagoChk = DateHelper.ParseDate(txtFechaPagoChk.Text);
                    _reciboFP.FP.FechaPagoChk = dFechaPagoChk.ToInt();
                }
                catch
                {

                }
            }

            // A new line is added to the receipt; an edited line is updated in place, and its
            // callback always gets true.
            if (_nuevo)
            {
                Globals.ReciboActual.AgregarFormaPago(_reciboFP);

                if (_fpAgregada != null)
                    _fpAgregada.Invoke();
            }
            else
            {
                Globals.ReciboActual.ActualizarFormaPago(_reciboFP);

                if (_fpEditada != null)
                    _fpEditada.Invoke(true);
            }

            // The dialog is hidden, then dismissed, only after the receipt and the callback have
            // been updated.
            dialog.Hide();
            dialog.Dismiss();
        }

    }
}
