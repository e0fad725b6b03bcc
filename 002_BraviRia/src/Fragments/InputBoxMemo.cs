/*
 * Shows a modal multi-line text prompt that can also act as a read-only viewer, and passes the
 * accepted text to OnAceptar subscribers. The caller gives the title, hint, initial text and a
 * read-only flag, then subscribes to OnAceptar and may set Validador. OnCreate restores saved
 * state before OnCreateView fills the layout, so the restored values reach the view. The accept
 * icon checks and optionally validates the text, raises OnAceptar and hides the dialog that
 * OnCreateDialog kept.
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
    public class InputBoxMemo : AndroidX.Fragment.App.DialogFragment
    {
        private string _hint;
        private string _titulo;
        private TextView txtTitulo;
        private ImageView imgAceptar;
        private EditText txtInput;
        private Dialog dialog;
        private TextInputLayout tiInput;
        /// <summary>
        /// When true, OnCreateView disables the text field, so the text can be read but not
        /// changed.
        /// </summary>
        private bool _read_only;

        public delegate void OnAceptarDelegate(string valor);

        public event OnAceptarDelegate OnAceptar;
        public string Texto { get; set; }

        /// <summary>
        /// Signals rejection only by throwing FormatException, whose message is shown on the field;
        /// its bool result is ignored.
        /// </summary>
        public Func<string, bool> Validador { get; set; }


        public InputBoxMemo(string titulo, string hint, string texto, bool read_only = false)
        {
            _hint = hint;
            _titulo = titulo;
            Texto = texto;
            _read_only = read_only;
        }

        /// <summary>
        /// Parameterless constructor for fragment recreation; every field is then filled from the
        /// bundle in OnCreate.
        /// </summary>
        public InputBoxMemo()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Runs in OnCreate, before OnCreateView, so the restored title, hint, text and
            // read-only flag are in place when the view is built.
            if (savedInstanceState != null)
            {
                _titulo = savedInstanceState.GetString("titulo");
                _hint = savedInstanceState.GetString("hint");
                Texto = savedInstanceState.GetString("texto");
                _read_only = savedInstanceState.GetBoolean("read_only");
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString("titulo", _titulo);
            outState.PutString("hint", _hint);
            // Saves what the user has typed so far when the view exists, otherwise falls back to
            // the Texto property.
            outState.PutString("texto", txtInput != null ? txtInput.Text : Texto);
            outState.PutBoolean("read_only", _read_only);
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.dialog_input_memo, container, false);
            tiInput = view.FindViewById<TextInputLayout>(Resource.Id.tiIpBox);
            tiInput.Hint = _hint;
            txtTitulo = view.FindViewById<TextView>(Resource.Id.txtTituloInput);
            txtTitulo.Text = _titulo;
            txtInput = view.FindViewById<EditText>(Resource.Id.txtInput);
            txtInput.Hint = _hint;
            txtInput.Text = Texto;
            // A disabled field still holds text, so accepting in read-only mode passes the
            // unchanged text on to OnAceptar.
            txtInput.Enabled = !_read_only;
            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);
            imgAceptar.Click += CmdAceptar_Click;
            ShowSoftKeyboard(txtInput, true);
            return view;
        }

        /// <summary>
        /// Selects all text, then after a 100 ms pool-thread wait shows the keyboard on the UI
        /// thread, provided the fragment still has an activity.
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
                    ((InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService))
                        .ShowSoftInput(input, ShowFlags.Forced);
                });
            });
        }

        private void CmdAceptar_Click(object sender, EventArgs e)
        {
            // Empty text is refused even in read-only mode; text of only spaces passes this check.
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
                    // The trimmed text is validated, but OnAceptar below receives the text as
                    // typed, spaces included.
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
            dialog.Hide();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            // Must be requested before any content view is set, which is why it is done on the
            // dialog fresh from the base call.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }
    }
}
