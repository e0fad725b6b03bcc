/*
 * Shows a modal single-line text prompt with a title and hint, and passes the entered value to
 * OnAceptar subscribers. The caller builds it with the title, hint, initial text and an optional
 * keyboard input type, then subscribes to OnAceptar and optionally sets Validador. OnCreateDialog
 * runs first and keeps the dialog, OnCreateView builds the form and pops the keyboard, and the
 * accept icon checks the text and then hides the dialog. Title, hint, text and input type go into
 * the saved-instance bundle so the prompt can be rebuilt after recreation.
 */
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Google.Android.Material.TextField;
using AndroidX.Fragment.App;
using Resource = BraviRia.Resource;

namespace BraviRia.Fragments
{
    public class InputBoxDialog : AndroidX.Fragment.App.DialogFragment
    {
        private string _hint;
        private string _titulo;
        private TextView txtTitulo;
        private ImageView imgAceptar;
        private EditText txtInput;
        private Dialog dialog;
        /// <summary>
        /// Left at its default by the three-argument constructor; that default equals
        /// InputTypes.Null (0), so OnCreateView keeps the layout's own input type.
        /// </summary>
        private InputTypes _inputType;
        private TextInputLayout tiInput;

        public delegate void OnAceptarDelegate(string valor);

        public event OnAceptarDelegate OnAceptar;
        public string Texto { get; set; }

        /// <summary>
        /// Rejects input by throwing FormatException, whose message is shown on the field; the bool
        /// it returns is not read by CmdAceptar_Click.
        /// </summary>
        public Func<string, bool> Validador { get; set; }

        /// <summary>
        /// Parameterless constructor the fragment manager uses when it recreates the dialog; the
        /// fields then come from the bundle in OnCreateView.
        /// </summary>
        public InputBoxDialog()
        {
        }


        public InputBoxDialog(string titulo, string hint, string texto = "")
        {
            _hint = hint;
            _titulo = titulo;
            Texto = texto;
        }

        public InputBoxDialog(string titulo, string hint, string texto, InputTypes inputType)
        {
            _hint = hint;
            _titulo = titulo;
            Texto = texto;
            _inputType = inputType;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.dialog_input_box, container, false);
            // After recreation the bundle written by OnSaveInstanceState replaces whatever the
            // constructor left, which is nothing for the parameterless one.
            if (savedInstanceState != null)
            {
                _titulo = savedInstanceState.GetString("titulo");
                _hint = savedInstanceState.GetString("hint");
                Texto = savedInstanceState.GetString("texto");
                _inputType = (InputTypes) savedInstanceState.GetInt("inputType");
            }
            tiInput = view.FindViewById<TextInputLayout>(Resource.Id.tiIpBox);
            tiInput.Hint = _hint;
            txtTitulo = view.FindViewById<TextView>(Resource.Id.txtTituloInput);
            txtTitulo.Text = _titulo;
            txtInput = view.FindViewById<EditText>(Resource.Id.txtInput);
            txtInput.Hint = _hint;
            txtInput.Text = Texto;
            if (_inputType != InputTypes.Null)
                txtInput.InputType = _inputType;
            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);
            imgAceptar.Click += CmdAceptar_Click;
            ShowSoftKeyboard(txtInput, true);
            return view;
        }

        /// <summary>
        /// Selects the text at once, then waits 100 ms on a pool thread before asking for the
        /// keyboard, giving the view time to attach; the request is dropped if the fragment has no
        /// activity by then, and it runs on the UI thread.
        /// </summary>
        private void ShowSoftKeyboard(View input, bool selectText)
        {
            if (selectText)
                ((EditText) input).SelectAll();
            ThreadPool.QueueUserWorkItem(s =>
            {
                Thread.Sleep(100);
                var activity = Activity;
                if (activity == null)
                    return;
                activity.RunOnUiThread(() =>
                {
                    ((InputMethodManager) activity.GetSystemService(Android.Content.Context.InputMethodService))
                        .ShowSoftInput(input, ShowFlags.Forced);
                });
            });
        }

        private void CmdAceptar_Click(object sender, EventArgs e)
        {
            // Only null or empty text is refused here; whitespace-only text gets through to
            // Validador and OnAceptar.
            if (string.IsNullOrEmpty(txtInput.Text))
            {
                txtInput.SetError("Por favor ingrese un valor.", null);
                txtInput.RequestFocus();
                return;
            }


            if (Validador != null)
            {
                try
                {
                    // The validator sees trimmed text, but subscribers get the raw text: for "  12
                    // " Validador gets "12" and OnAceptar gets "  12 ".
                    Validador(txtInput.Text.Trim());
                }
                catch (FormatException ex)
                {
                    txtInput.SetError(ex.Message, null);
                    txtInput.RequestFocus();
                    return;
                }
            }

            OnAceptar?.Invoke(txtInput.Text);
            // Uses the dialog kept by OnCreateDialog.
            dialog.Hide();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            // The dialog returned by the base call has no content yet, which a window feature
            // request needs.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString("titulo", _titulo);
            outState.PutString("hint", _hint);
            // Stores the Texto property and not the field's current contents.
            outState.PutString("texto", Texto);
            outState.PutInt("inputType", (int) _inputType);
        }
    }
}
