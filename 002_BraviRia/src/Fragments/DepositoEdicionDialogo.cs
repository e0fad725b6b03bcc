/*
 * Dialog for creating or editing a bank deposit: the user picks a bank and a currency, types the
 * amount, exchange rate, slip number and date, and attaches a photo of the deposit slip.
 * OnCreateView fills the widgets from a DepositoBancoVM. After that, spinner selections and text
 * edits write back into that same view model, and RecalcularMontoNacional derives the national
 * amount from amount times rate whenever either text changes. Two flags, _cargando and _recalcMto,
 * stop that recalculation while the code itself is writing the fields. The slip photo, from the
 * camera or the gallery, is kept on the deposit as a hex string. Accepting runs ValidarDatos,
 * copies the final text values into the view model, calls Salvar, fires the add or edit callback
 * and closes the dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;

using Android.Content;
using Android.Content.PM;
using Javax.Security.Auth;
using DorraNex.ViewModel;
using BraviRia.Adapters;
using DorraNex.Utils;
using DorraNex.Database;
using DorraNex.BL;
using DorraNex;
using Android.Text;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace BraviRia.Fragments
{
    public class DepositoEdicionDialogo : AndroidX.Fragment.App.DialogFragment
    {
        #region Campos

        /// <summary>
        /// View model that every handler reads and writes; it is what gets saved when the user
        /// accepts.
        /// </summary>
        private DepositoBancoVM _deposito;
        Dialog dialog;
        /// <summary>
        /// Chooses the title, whether the number/reference row is shown, and which of the two
        /// callbacks runs after saving.
        /// </summary>
        bool _nuevo = false;

        ImageView imgAceptar;
        ImageView imgCamera;
        ImageView imgAtach;
        ImageView imageMinutaChk;

        /// <summary>
        /// Invoked after saving a new deposit; set only by the add constructor.
        /// </summary>
        System.Action _depAgregado;
        /// <summary>
        /// Invoked with true after saving an edited deposit; set only by the edit constructor.
        /// </summary>
        System.Action<bool> _depEditado;

        decimal _montoPorPagar = 0;

        Spinner spinMoneda;
        LinearLayout layNumeroRef;
        Spinner spinEntidadBancaria;

        EditText txtNumero;
        EditText txtReferencia;
        EditText txtMinuta;
        EditText txtFecha;
        EditText txtTasa;
        EditText txtMtoPagar;
        EditText txtMontoNacional;

        /// <summary>
        /// Bank code used to preselect the bank spinner; "NOSEL" when the deposit has no bank yet.
        /// </summary>
        string codEntidad;
        /// <summary>
        /// Bank descriptions in spinner order; a selected description is mapped back to its bank by
        /// matching this text.
        /// </summary>
        string[] entidades;
        #endregion Campos

        #region Constructores

        /// <summary>
        /// Add mode: starts from a fresh DepositoBancoVM and reports back through the parameterless
        /// callback.
        /// </summary>
        public DepositoEdicionDialogo(System.Action depAgregado)
        {
            _depAgregado = depAgregado;
            _nuevo = true;

            _deposito = new DepositoBancoVM();
        }

        /// <summary>
        /// Edit mode: works on the deposit that is passed in and reports back through the bool
        /// callback.
        /// </summary>
        public DepositoEdicionDialogo(DepositoBancoVM deposito, System.Action<bool> depEditado)
        {
            _deposito = deposito;
            _depEditado = depEditado;

            _nuevo = false;
        }




        #endregion Constructores

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Hands the permission result to Xamarin.Essentials, which needs it to complete
            // permission requests it started, such as those made by the media plugin.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }



        #region Eventos

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The dialog is kept so CmdAceptar_Click can close it. The title feature has to be
            // requested before the dialog's content is set, which is why it is done here and not
            // in OnCreateView.
            dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }
        bool _cargando = true;
        private readonly string[] permissionGroup = new string[]
                {
                 Android.Manifest.Permission.ReadExternalStorage,
                 Android.Manifest.Permission.WriteExternalStorage,
                 Android.Manifest.Permission.Camera
                };
        bool _recalcMto = true;// cuando se carga el spinner de moneda forza el recalculo del monto nacional y saltará lo que suceda
                               // en los eventos AfterTextChanged

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Xamarin.Essentials needs the current activity before its platform calls, such as the
            // permission flow, can be used.
            Xamarin.Essentials.Platform.Init(Activity, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_add_deposito, container, false);

            TextView gtitulo = view.FindViewById<TextView>(Resource.Id.lblTitulo);
            if (_nuevo)
            {
                gtitulo.Text = "Agregar Depósito";
            }
            else
            {
                gtitulo.Text = "Editar Depósito";
            }

            spinEntidadBancaria = view.FindViewById<Spinner>(Resource.Id.spinEntidadBancaria);
            spinMoneda = view.FindViewById<Spinner>(Resource.Id.spinMoneda);

            txtNumero = view.FindViewById<EditText>(Resource.Id.txtNumero);
            txtReferencia = view.FindViewById<EditText>(Resource.Id.txtReferencia);
            txtMinuta = view.FindViewById<EditText>(Resource.Id.txtMinuta);
            txtFecha = view.FindViewById<EditText>(Resource.Id.txtFecha);
            txtTasa = view.FindViewById<EditText>(Resource.Id.txtTasa);
            txtTasa.AfterTextChanged += TxtTasa_AfterTextChanged;
            txtMtoPagar = view.FindViewById<EditText>(Resource.Id.txtMtoPagar);
            txtMtoPagar.AfterTextChanged += TxtMtoPagar_AfterTextChanged; ;
            txtMontoNacional = view.FindViewById<EditText>(Resource.Id.txtMontoPagarNac);
            // The national amount is shown but never typed; it only changes through
            // RecalcularMontoNacional or SpinMoneda_ItemSelected.
            txtMontoNacional.Enabled = false;
            txtMontoNacional.SetTextColor(Color.DimGray);
            txtNumero.Enabled = false;
            txtReferencia.Enabled = false;
            layNumeroRef = view.FindViewById<LinearLayout>(Resource.Id.LayNumRef);
            // The number/reference row only means something for a deposit that already exists, so
            // it is shown only in edit mode.
            layNumeroRef.Visibility = ViewStates.Gone;

            if (!_nuevo)
            {
                layNumeroRef.Visibility = ViewStates.Visible;
            }

            // The spinner shows currency descriptions only. SpinMoneda_ItemSelected maps the
            // chosen text back with FirstOrDefault, so if two currencies share a description, the
            // first one wins.
            var districtList = Globals.Monedas.ToList().Select(x => x.Value.Descripcion).ToArray();
            ArrayAdapter<String> districtAdapter = new ArrayAdapter<String>(base.Activity, Android.Resource.Layout.SimpleSpinnerItem, districtList);
            spinMoneda.Adapter = districtAdapter;
            spinMoneda.ItemSelected += SpinMoneda_ItemSelected;

            entidades = Globals.EntidadesBancarias.ToList().Select(x => x.Value.Descripcion).ToArray();
            ArrayAdapter<String> districtAdapter2 = new ArrayAdapter<String>(base.Activity, Android.Resource.Layout.SimpleSpinnerItem, entidades);
            spinEntidadBancaria.Adapter = districtAdapter2;
            spinEntidadBancaria.ItemSelected += SpinEntidadBancaria_ItemSelected;

            //codigo inicial de la entidad, si es nuevo no hay codigo pues _deposito.banco es null, mientras que cuando es edicion sí
            codEntidad = _deposito.Banco != null ? _deposito.Banco.Codigo : "NOSEL";

            //data inicial
            txtNumero.Text = "LOCAL";
            // A Numero of 0 is shown as "LOCAL"; otherwise the number is left-padded to the width
            // given by the CerosRellenoNumPedido parameter.
            txtNumero.Text = _deposito.Numero == 0 ? "LOCAL" : _deposito.Numero.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoNumPedido"].Valor));
            // The reference is zero-padded to the width in CerosRellenoNumRefPedido; for example,
            // 42 with a width of 6 shows as "000042".
            txtReferencia.Text = _deposito.Referencia.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoNumRefPedido"].Valor), '0');
            txtFecha.Text = "";
            txtFecha.Text = _deposito.Fecha.ToString("dd/MM/yyyy");
            // N2 with the invariant culture writes values like "1,234.50"; the parses in this
            // class use NumberStyles.Currency, which accepts the thousands separator, so these
            // texts read back to the same value.
            txtMtoPagar.Text = _deposito.Monto.ToString("N2", CultureInfo.InvariantCulture);
            txtMontoNacional.Text = _deposito.MontoNacional.ToString("N2", CultureInfo.InvariantCulture);
            txtMinuta.Text = _deposito.NumeroMinuta;
            txtTasa.Text = _deposito.Deposito.TasaCambio.ToString("N2", CultureInfo.InvariantCulture);

            txtTasa.Enabled = _deposito.Moneda.Codigo != "COR";

            // The currency code is turned into its description, then into its index in the spinner
            // list, so the spinner opens on the deposit's currency.
            int pos = districtList.ToList().IndexOf(Globals.Monedas.ToList().Where(x => x.Value.Codigo == _deposito.Moneda.Codigo).FirstOrDefault().Value.Descripcion);
            spinMoneda.SetSelection(pos);

            // Same lookup for the bank, driven by codEntidad, so a new deposit opens on the
            // "NOSEL" entry.
            int pose = entidades.ToList().IndexOf(Globals.EntidadesBancarias.ToList().Where(x => x.Value.Codigo == codEntidad).FirstOrDefault().Value.Descripcion);
            spinEntidadBancaria.SetSelection(pose);


            ConfiguraCampos();

            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);
            imgAceptar.Click += CmdAceptar_Click;

            imgCamera = view.FindViewById<ImageView>(Resource.Id.imgCamera);
            imgAtach = view.FindViewById<ImageView>(Resource.Id.imgAtach);
            imageMinutaChk = view.FindViewById<ImageView>(Resource.Id.imageMinutaChk);
            imgCamera.Click += ImgCamera_Click;
            imgAtach.Click += ImgAtach_Click;
            // Asks for storage and camera access up front (request code 0); the answer arrives in
            // OnRequestPermissionsResult.
            RequestPermissions(permissionGroup, 0);
            // A stored photo is hex text; it is turned back into bytes and decoded so the preview
            // shows the existing slip.
            if (!string.IsNullOrWhiteSpace(_deposito.Deposito.Imagen))
            {
                var photoBytes = MobileDataModel.HexUtils.HexStringToByteArray(_deposito.Deposito.Imagen);
                Bitmap bm = BitmapFactory.DecodeByteArray(photoBytes, 0, photoBytes.Length);
                imageMinutaChk.SetImageBitmap(bm);
            }
            txtMtoPagar.RequestFocus();
            ShowSoftKeyboard(txtMtoPagar, true);
            // Cleared only after every field has been filled, so the text assignments above do not
            // trigger RecalcularMontoNacional.
            _cargando = false;

            return view;
        }

        /// <summary>
        /// An exception from an async void handler cannot be awaited by any caller, so gallery
        /// failures are caught here and shown as an alert instead.
        /// </summary>
        private async void ImgAtach_Click(object sender, EventArgs e)
        {
            try
            {
                await PickPhoto();
            }
            catch (Exception ex)
            {
                BraviRia.Activities.MainActivity.Main.Alert("Aviso", "Ha ocurrido un error al acceder a la galería: " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as ImgAtach_Click, but for the camera.
        /// </summary>
        private async void ImgCamera_Click(object sender, EventArgs e)
        {
            try
            {
                await TakePhoto();
            }
            catch (Exception ex)
            {
                BraviRia.Activities.MainActivity.Main.Alert("Aviso", "Ha ocurrido un error al acceder a la cámara: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes a photo, shows it in the preview and stores its bytes hex-encoded on the deposit,
        /// replacing any earlier image.
        /// </summary>
        private async Task TakePhoto()
        {
            await CrossMedia.Current.Initialize();

            // Stops with a toast when the device has no camera or cannot take photos, before any
            // capture is tried.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                Toast.MakeText(Activity, "Cámara no disponible.", ToastLength.Short).Show();
                return;
            }

            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 40,
                Name = "fpago.jpg",
                Directory = "fpagos"
            });
            // A null file means no photo was taken, and the existing image and preview stay as
            // they are.
            if (file == null)
            {
                return;
            }

            // The compressed JPEG saved by the plugin is read back from disk; these bytes are both
            // the preview source and the stored value.
            var photoBytes = File.ReadAllBytes(file.Path);

            Bitmap bm = BitmapFactory.DecodeByteArray(photoBytes, 0, photoBytes.Length);
            imageMinutaChk.SetImageBitmap(bm);

            _deposito.Deposito.Imagen = MobileDataModel.HexUtils.ByteArrayToHexString(photoBytes);


        }

        /// <summary>
        /// Gallery counterpart of TakePhoto: there is no availability check, and the same size and
        /// compression settings are used.
        /// </summary>
        private async Task PickPhoto()
        {
            await CrossMedia.Current.Initialize();
            var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            { PhotoSize = PhotoSize.Medium, CompressionQuality = 40 });
            if (file == null)
            {
                return;
            }

            var photoBytes = File.ReadAllBytes(file.Path);

            Bitmap bm = BitmapFactory.DecodeByteArray(photoBytes, 0, photoBytes.Length);
            imageMinutaChk.SetImageBitmap(bm);

            
            _deposito.Deposito.Imagen = MobileDataModel.HexUtils.ByteArrayToHexString(photoBytes);
        }

        /// <summary>
        /// Both the amount and rate edits funnel into RecalcularMontoNacional, which reads both
        /// fields again and ignores which one changed.
        /// </summary>
        private void TxtMtoPagar_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
           
            RecalcularMontoNacional();
        }

        private void TxtTasa_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            
            RecalcularMontoNacional();
        }

        private void SpinEntidadBancaria_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Resolves the selected description back to its bank entry; picking the "NOSEL" entry
            // stores that entry, which ValidarDatos then rejects.
            string valor = (string)e.Parent.GetItemAtPosition(e.Position);
            var fpago = Globals.EntidadesBancarias.ToList().Where(x => x.Value.Descripcion == valor).FirstOrDefault().Value;
            _deposito.Banco = fpago;
        }

        /// <summary>
        /// Repositions amount, rate and national amount for the chosen currency. Example with no
        /// prior conversion: amount 100 and TasaCambio 0, a switch to a non-COR currency whose rate
        /// today is 36.50 gives tasa 36.50 and a national amount of 3,650.00. If no rate is found
        /// (0), min becomes 0 and the toast at the end warns. For COR, the rate is set to 0.1 and
        /// the national amount equals the amount.
        /// </summary>
        private void SpinMoneda_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            string valor = (string)e.Parent.GetItemAtPosition(e.Position);
            var m = Globals.Monedas.ToList().Where(x => x.Value.Descripcion == valor).FirstOrDefault().Value;
            // Another currency takes its own rate of today, not the previous currency's.
            if (_deposito.Moneda.Codigo != m.Codigo)
                _deposito.Deposito.TasaCambio = 0;

            _deposito.Moneda = m;
            _deposito.Deposito.objMonedaID = m.Id;

            // min is the amount in the deposit's currency and monto is the national amount; both
            // start from the view model's amount and are overridden below by values already stored
            // on the Deposito record.
            decimal monto = _deposito.Monto;
            decimal min = monto;
            decimal tasa = 0.1M;
            if (_deposito.Deposito.TasaCambio > 0)
            {
                tasa = _deposito.Deposito.TasaCambio;
            }

            //ya se habia hecho la conversion a nacional
            if (_deposito.Deposito.Monto > 0)
            {
                min = _deposito.Deposito.Monto;
            }
            //ya se le habia recalculado
            if (_deposito.Deposito.MontoNacional > 0)
            {
                monto = _deposito.Deposito.MontoNacional;
            }

            if (_deposito.Moneda.Codigo != "COR")
            {
                // A rate of 0 or 0.1 triggers a lookup of today's rate. The 0.1 case covers a
                // deposit coming from COR, which stores 0.1 as its rate.
                if (_deposito.Deposito.TasaCambio == 0 || _deposito.Deposito.TasaCambio == 0.1M)
                {

                    tasa = CobroBL.GetTasaCambioHoy(_deposito.Moneda.Codigo);
                    if (tasa > 0)
                        monto = min * tasa;
                    else
                        min = 0;
                }
                else
                    monto = min * tasa;
            }
            else
            {
                tasa = .1M;
                monto = min;
            }

            _deposito.Deposito.TasaCambio = tasa;
            _deposito.Monto = min;
            _deposito.MontoNacional = monto;
            // Recalculation is switched off while the three fields are written. Otherwise writing
            // txtTasa would recompute from the old txtMtoPagar text and overwrite the values just
            // set. The previous flag value is then restored.
            var oldval = _recalcMto;
            _recalcMto = false;
            txtTasa.Text = tasa.ToString("N2", CultureInfo.InvariantCulture);
            txtMontoNacional.Text = monto.ToString("N2", CultureInfo.InvariantCulture);
            txtMtoPagar.Text = min.ToString("N2", CultureInfo.InvariantCulture);
            _recalcMto = oldval;
            ConfiguraCampos();

            if (tasa == 0)
            {
                Toast.MakeText(base.Activity, "No hay tasa de cambio registrada", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Reads rate and amount from the text fields, computes the national amount, and writes all
        /// three back to the view model. For example, rate "36.50" and amount "100.00" give
        /// 3,650.00. For COR the amount passes through unchanged.
        /// </summary>
        private void RecalcularMontoNacional()
        {
            // Skipped while SpinMoneda_ItemSelected is writing fields, and while OnCreateView is
            // still loading.
            if (!_recalcMto) return;

            if (_cargando) return;
            decimal monto = 0;
            decimal tasa = 0;

            if (txtTasa.Text.Trim() != "")
            {
                try
                {
                    // A text that does not parse leaves the value at 0, so a cleared field yields
                    // a national amount of 0 instead of keeping the old one.
                    decimal.TryParse(txtTasa.Text.Trim(),
                                     NumberStyles.Currency,
                                     CultureInfo.InvariantCulture,
                                     out tasa);
                }
                catch { /* Ignorar */ }
            }

            if (txtMtoPagar.Text.Trim() != "")
            {
                try
                {
                    decimal.TryParse(txtMtoPagar.Text.Trim(),
                                     NumberStyles.Currency,
                                     CultureInfo.InvariantCulture,
                                     out monto);
                }
                catch { /* Ignorar */ }
            }

            // Rounded to 2 decimals so the stored value matches the N2 text shown in
            // txtMontoNacional. COR carries the 0.1 placeholder rate and needs no conversion.
            decimal montoNac = _deposito.Moneda.Codigo == "COR" ? monto : Math.Round(tasa * monto, 2);

            // Margen de 0.01
            decimal dif = _montoPorPagar - montoNac;
            if (Math.Abs(dif) < 0.01m)
            {
                if (dif > 0)
                {
                    montoNac = montoNac + dif;
                }
                if (dif < 0)
                {
                    montoNac = montoNac - dif;
                }
            }

            txtMontoNacional.Text = montoNac.ToString("N2", CultureInfo.InvariantCulture);

            // Storing the parsed values keeps the view model in step with the text, so
            // ValidarDatos's zero-rate check and the next currency switch see what the user typed.
            _deposito.Deposito.TasaCambio = tasa;
            _deposito.Monto = monto;
            _deposito.MontoNacional = montoNac;
        }

        /// <summary>
        /// Makes the rate editable only for currencies other than COR, and greys it out otherwise;
        /// it is called after every currency change.
        /// </summary>
        private void ConfiguraCampos()
        {
            txtTasa.Enabled = _deposito.Moneda.Codigo != "COR";
            if (txtTasa.Enabled)
            {
                txtTasa.SetTextColor(Color.Black);
            }
            else
            {
                txtTasa.SetTextColor(Color.DimGray);
            }
        }

        /// <summary>
        /// Optionally selects all the text, so typing replaces the prefilled amount, then shows the
        /// keyboard for the given EditText.
        /// </summary>
        private void ShowSoftKeyboard(View input, bool selectText)
        {
            if (selectText)
            {
                ((EditText)input).SelectAll();
            }

            // The keyboard request waits 100 ms on a pool thread so the newly created view can be
            // attached. It then returns to the UI thread, and it gives up if the fragment no
            // longer has an activity.
            ThreadPool.QueueUserWorkItem(s =>
            {
                System.Threading.Thread.Sleep(100);
                var activity = Activity;
                if (activity == null)
                    return;
                activity.RunOnUiThread(() =>
                {
                    ((InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService)).ShowSoftInput(input, ShowFlags.Implicit);
                });
            });
        }
        /// <summary>
        /// Checks the fields in order and stops at the first failure, which is shown with a toast
        /// or with an error on the field and focus moved to it. Returns true only when everything
        /// passes.
        /// </summary>
        bool ValidarDatos()
        {
            //Validar entidad bancaria
            if (_deposito.Banco == null || _deposito.Banco.Codigo == "NOSEL")
            {
                Toast.MakeText(base.Activity, "Seleccione la entidad bancaria.", ToastLength.Short).Show();
                return false;
            }

            if (txtMtoPagar.Text.Trim() == "")
            {
                txtMtoPagar.SetError("Ingrese el monto del depósito.", null);
                txtMtoPagar.RequestFocus();
                return false;
            }

            decimal monto = 0;
            try
            {
                // TryParse does not throw on bad text; it leaves monto at 0, so an unreadable
                // amount is rejected by the greater-than-zero check below.
                decimal.TryParse(txtMtoPagar.Text,
                                        NumberStyles.Currency,
                                        CultureInfo.InvariantCulture,
                                        out monto);
            }
            catch
            {
                txtMtoPagar.SetError("Formato inválido. Favor verificar.", null);
                txtMtoPagar.RequestFocus();
                return false;
            }

            if (monto <= 0)
            {
                txtMtoPagar.SetError("El monto del depósito debe ser mayor que cero.", null);
                txtMtoPagar.RequestFocus();
                return false;
            }

            //Validar numero de minuta
            if (txtMinuta.Text.Trim() == "")
            {
                txtMinuta.SetError("Ingrese el número de minuta.", null);
                txtMinuta.RequestFocus();
                return false;
            }

            //Validar Fecha
            if (txtFecha.Text.Trim() == "")
            {
                txtFecha.SetError("Ingrese la fecha.", null);
                txtFecha.RequestFocus();
                return false;
            }
            DateTime fechaActual = DateTime.Now;

            DateTime fecha;

            try
            {
                // DateHelper.ParseDate signals a bad date with a FormatException, whose message
                // becomes the field error.
                fecha = DateHelper.ParseDate(txtFecha.Text);
            }
            catch (FormatException fe)
            {
                txtFecha.SetError(fe.Message, null);
                return false;
            }

            if (fecha > fechaActual)
            {
                txtFecha.SetError("La fecha del documento no debe ser mayor a la fecha actual.", null);
                txtFecha.RequestFocus();
                return false;
            }

            // Reads the stored rate, not the text, which RecalcularMontoNacional and
            // SpinMoneda_ItemSelected keep equal to what is shown.
            if ((_deposito.Moneda.Codigo != "COR") && (_deposito.Deposito.TasaCambio == 0))
            {
                txtTasa.SetError("La tasa de cambio no puede ser cero.", null);
                txtTasa.RequestFocus();
                return false;
            }

            //Validar foto
            if (string.IsNullOrWhiteSpace(_deposito.Deposito.Imagen))
            {
                Toast.MakeText(base.Activity, "Favor capturar o adjuntar foto de la minuta de depósito.", ToastLength.Short).Show();
                return false;
            }

            return true;
        }

        /// <summary>
        /// After validation, the final text values are copied into the view model, it is saved, the
        /// caller is notified and the dialog closes. If anything fails, a toast is shown and the
        /// dialog stays open with its data.
        /// </summary>
        private void CmdAceptar_Click(object sender, EventArgs e)
        {
            if (!ValidarDatos())
            {
                return;
            }

            try
            {
                _deposito.NumeroMinuta = txtMinuta.Text;
                _deposito.Fecha = DateHelper.ParseDate(txtFecha.Text);
                decimal monto = 0;
                decimal montoNac = 0;

                decimal.TryParse(txtMtoPagar.Text, NumberStyles.Currency,
                                        CultureInfo.InvariantCulture,
                                        out monto);

                _deposito.Monto = monto;

                // The national amount is taken from the displayed N2 text, so what is saved
                // matches what the user saw.
                decimal.TryParse(txtMontoNacional.Text, NumberStyles.Currency,
                                        CultureInfo.InvariantCulture,
                                        out montoNac);
                _deposito.MontoNacional = montoNac;

                // The bank's Id is copied onto the Deposito record before Salvar, since the
                // spinner only set the Banco object.
                _deposito.Deposito.objEntidadID = _deposito.Banco.Id;
                _deposito.Salvar();

                // The callback runs only after Salvar has returned without throwing, so the caller
                // is notified only of a deposit that was saved.
                if (_nuevo)
                {
                    _depAgregado();
                }
                else
                {
                    _depEditado(true);
                }

                dialog.Hide();
                dialog.Dismiss();
            }
            catch (Exception ex)
            {
                Toast.MakeText(base.Activity, "Error al salvar depósito: " + ex.Message + ".", ToastLength.Short).Show();
            }
        }
        #endregion Eventos
    }
}
