/*
 * Shows a dialog for entering how much of a debit note's balance to pay on the current receipt,
 * either adding a new receipt line or editing one already on it. The first constructor builds the
 * line from a NotaDebitoVM, adding late-payment interest to the balance and defaulting the payment
 * to the full total; the second takes an existing line. OnCreateView fills the labels and focuses
 * the amount field. The accept handler validates the amount, writes it to the line, hands the line
 * to ReciboActual, then calls the caller back and closes.
 */
using System;
using System.Globalization;
using System.Threading;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Content;
using MobileDataModel.DTO;
using BraviRia.Helpers;
using static DorraNex.Globals;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.ViewModel;
using DorraNex.Utils;

namespace BraviRia.Fragments
{
    public class ReciboEdicionNotaDebitoDialog : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Receipt line being edited; in add mode it is built here and reaches ReciboActual through
        /// AgregarND only when the amount is accepted.
        /// </summary>
        private ReciboNotaDebitoVM _reciboND;
        Dialog dialog;
        /// <summary>
        /// True for the add constructor; it picks the header text and whether accept calls
        /// AgregarND or ActualizarND.
        /// </summary>
        private bool _nuevo;
        ImageView imgAceptar;
        EditText txtMtoPagar;
        /// <summary>
        /// _ndAgregada is set only by the add constructor and _ndEditada only by the edit one; the
        /// other stays null, hence the ?.Invoke calls on accept.
        /// </summary>
        private Action _ndAgregada;
        private Action<bool> _ndEditada;

        public ReciboEdicionNotaDebitoDialog(NotaDebitoVM _nd, Action ndAgregada)
        {
            _ndAgregada = ndAgregada;

            // Copies the note's id, number, dates, amount and balance into a new line, with
            // interest computed by CobroBL from the due date and the balance.
            _reciboND = new ReciboNotaDebitoVM() {

                ND = new SccReciboDetND() {
                    ObjNotaDebitoID = _nd.ND.Id,
                    Numero = _nd.ND.Numero,
                    Fecha = _nd.ND.Fecha,
                    FechaVence = _nd.ND.FechaVence,
                    EsAbono = false,
                    MontoInteres = CobroBL.GetInteresMoratorio(
                                    _nd.ND.FechaVence.ToDate(),
                                    _nd.ND.Saldo),
                    InteresMoratorio = Convert.ToDecimal(Params["PorcInteresMoratorio"].Valor),
                    MontoND = _nd.ND.Monto,
                    SaldoND = _nd.ND.Saldo
                }
            };

            // Total owed is balance plus interest, and the payment starts at that total: a balance
            // of 100.00 with 5.00 interest gives SaldoTotal 105.00 and MontoPagar 105.00.
            _reciboND.ND.SaldoTotal = _reciboND.ND.SaldoND + _reciboND.ND.MontoInteres;
            _reciboND.ND.MontoPagar = _reciboND.ND.SaldoTotal;

            _nuevo = true;
        }

        /// <summary>
        /// Edit mode keeps the caller's line object, so the values written on accept land on that
        /// same object.
        /// </summary>
        public ReciboEdicionNotaDebitoDialog(ReciboNotaDebitoVM reciboND, Action<bool> ndEditada)
        {
            _reciboND = reciboND;
            _ndEditada = ndEditada;
            _nuevo = false;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            // Drops the title bar because the layout has its own header; a window feature has to
            // be requested before content is attached.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.recibo_dialog_nota_debito, container, false);

            var tvEncabezado = view.FindViewById<TextView>(Resource.Id.tvEncabezado);

            if (_nuevo) {
                tvEncabezado.Text = "Agregar ND";
            }
            else {
                tvEncabezado.Text = "Editar ND";
            }

            var tvNDLbl = view.FindViewById<TextView>(Resource.Id.tvND);
            var tvSaldoNDLbl = view.FindViewById<TextView>(Resource.Id.tvSaldoND);
            var tvMontoInteres = view.FindViewById<TextView>(Resource.Id.tvMontoInteres);
            var tvSaldoTotal = view.FindViewById<TextView>(Resource.Id.tvSaldoTotal);
            txtMtoPagar = view.FindViewById<EditText>(Resource.Id.txtMtoPagar);

            tvNDLbl.Text = string.Format("ND: {0}", _reciboND.ND.Numero);
            tvSaldoNDLbl.Text = string.Format("Saldo: {0}", _reciboND.ND.SaldoND.ToString("N2", CultureInfo.InvariantCulture));
            tvMontoInteres.Text = _reciboND.ND.MontoInteres.ToString("N2", CultureInfo.InvariantCulture);
            tvSaldoTotal.Text = _reciboND.ND.SaldoTotal.ToString("N2", CultureInfo.InvariantCulture);            
            // The prefilled amount uses invariant N2, so 1234.5 shows as "1,234.50", which the
            // invariant Currency parse on accept reads back as 1234.50.
            txtMtoPagar.Text = _reciboND.ND.MontoPagar.ToString("N2", CultureInfo.InvariantCulture);

            // Interest and total are display-only, shown disabled and greyed.
            tvMontoInteres.Enabled = tvSaldoTotal.Enabled = false;
            tvMontoInteres.SetTextColor(Color.DimGray);
            tvSaldoTotal.SetTextColor(Color.DimGray);

            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgViewAceptar);
            imgAceptar.Click += CmdAceptar_Click;

            // Focuses the amount field with its text selected, so typing replaces the prefilled
            // value.
            txtMtoPagar.RequestFocus();
            ShowSoftKeyboard(txtMtoPagar, true);
            return view;
        }

        /// <summary>
        /// Selects the field's text when asked, then waits 100 ms on a pool thread before asking
        /// InputMethodManager, back on the UI thread, to show the keyboard for that view.
        /// </summary>
        private void ShowSoftKeyboard(View input, bool selectText)
        {
            if (selectText)
            {
                (input as EditText).SelectAll();
            }

            ThreadPool.QueueUserWorkItem(o => {
                Thread.Sleep(100);

                Activity.RunOnUiThread(() => {
                        (Activity.GetSystemService(Context.InputMethodService) as InputMethodManager)
                            .ShowSoftInput(input, ShowFlags.Implicit);
                    }
                );
            });
        }

        /// <summary>
        /// Accepts the amount only if it is greater than zero and at most SaldoTotal; each
        /// rejection sets an error on the field, refocuses it and leaves the dialog open.
        /// </summary>
        private void CmdAceptar_Click(object sender, EventArgs e)
        {
            var cambioMonto = false;
            if (string.IsNullOrWhiteSpace(txtMtoPagar.Text))
            {
                txtMtoPagar.SetError("Ingrese el monto a pagarse.", null);
                txtMtoPagar.RequestFocus();
                return;
            }
            decimal nuevoMonto = 0;
            try
            {
                // Text that doesn't parse makes TryParse leave nuevoMonto at 0, so the zero check
                // below reports it.
                decimal.TryParse(txtMtoPagar.Text, NumberStyles.Currency, CultureInfo.InvariantCulture, out nuevoMonto);
            }
            catch
            {
                txtMtoPagar.SetError("Formato inválido. Favor verificar.", null);
                txtMtoPagar.RequestFocus();
                return;
            }

            if (nuevoMonto <= 0)
            {
                txtMtoPagar.SetError("El monto debe ser mayor que cero.", null);
                txtMtoPagar.RequestFocus();
                return;
            }
            else if (nuevoMonto > _reciboND.ND.SaldoTotal)
            {
                txtMtoPagar.SetError(string.Format("El monto debe menor o igual que {0}", _reciboND.ND.SaldoTotal.ToString("N2", CultureInfo.InvariantCulture)), null);
                txtMtoPagar.RequestFocus();
                return;
            }

            // Compared before overwriting, so the edit callback learns whether the amount actually
            // changed.
            cambioMonto = nuevoMonto != _reciboND.ND.MontoPagar;

            _reciboND.ND.MontoPagar = nuevoMonto;
            // A payment below the total marks the line as partial: paying 60.00 of 105.00 sets
            // EsAbono true, paying 105.00 sets it false.
            _reciboND.ND.EsAbono = nuevoMonto < _reciboND.ND.SaldoTotal;

            if (_nuevo)
            {
                // AgregarND reports a rejection as a non-empty message; the dialog then stays
                // open, with the amount already written to the line.
                var error = ReciboActual.AgregarND(_reciboND);

                if (!string.IsNullOrWhiteSpace(error))
                {
                    Activities.MainActivity.Main.Alert("Alerta", error);
                    return;
                }
                else
                {
                    _ndAgregada?.Invoke();
                }
            }
            else
            {
                // Edit mode checks no result here, so the callback runs right after the update
                // with the changed flag.
                ReciboActual.ActualizarND(_reciboND);
                _ndEditada?.Invoke(cambioMonto);
            }

            // The callbacks above run before the dialog closes itself.
            dialog.Hide();
            dialog.Dismiss();
        }
    }
}
