/*
 * Sets how much of one invoice is paid within the current receipt, either adding a new invoice or
 * editing a line already on it. The constructor used fixes the mode: the FacturaVM one marks the
 * invoice as new and fills the dialog from that view model, while the ReciboFacturaVM one edits an
 * existing line and may reveal the occasional-discount and other-deduction inputs. _saldoTotal
 * holds the payment ceiling, and the interest handler recomputes it from the invoice balance
 * during edits. On accept the fields are checked in a fixed order. Then
 * Globals.ReciboActual.AgregarFactura or ActualizarFactura runs on a background task. Unless
 * adding returns a message, the matching callback fires and the dialog closes.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.TextField;
using DorraNex;
using DorraNex.Utils;
using MobileDataModel.DTO;
using BraviRia.Activities;
using DorraNex.ViewModel;
using DorraNex.BL;
using BraviRia.Helpers;

namespace BraviRia.Fragments
{
    public class ReciboEdicionFacDialog : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Only one of these two is set, depending on the constructor; OnCreateView branches on
        /// whether _factura is non-null.
        /// </summary>
        FacturaVM _factura;
        ReciboFacturaVM _reciboFac;

        Dialog dialog;

        /// <summary>
        /// True only for the add constructor; it picks the title, locks the interest field and
        /// chooses AgregarFactura over ActualizarFactura on accept.
        /// </summary>
        bool _nuevo;

        ImageView imgAceptar;
        EditText txtMtoPagar;
        EditText txtRetencionDGI;
        EditText txtRetencionIMI;
        EditText txtPrcDescOca;
        EditText txtOtro;
        EditText txtInteres;
        TextView txtSaldoTotal;

        Action _facturaAgregada;
        Action<bool> _facturaEditada;

        /// <summary>
        /// Upper bound for the amount to pay. It starts at the invoice's SaldoTotal and is replaced
        /// each time the interest text changes to a valid value.
        /// </summary>
        decimal _saldoTotal;

        /// <summary>
        /// Set only by the edit constructor; they decide whether the occasional-discount and
        /// other-deduction inputs can appear at all.
        /// </summary>
        bool _aplicandoDescOca;
        bool _aplicandoOtrasDeducciones;

        public ReciboEdicionFacDialog(FacturaVM factura, Action facturaAgregada)
        {
            _factura = factura;
            _facturaAgregada = facturaAgregada;
            _saldoTotal = _factura.SaldoTotal;

            _nuevo = true;
        }

        public ReciboEdicionFacDialog(ReciboFacturaVM reciboFac, bool aplicandoDescOca, bool aplicandoOtrasDeducciones, Action<bool> facturaEditada)
        {
            _reciboFac = reciboFac;
            _facturaEditada = facturaEditada;
            _saldoTotal = _reciboFac.Factura.SaldoTotal;

            _nuevo = false;

            _aplicandoDescOca = aplicandoDescOca;
            _aplicandoOtrasDeducciones = aplicandoOtrasDeducciones;
        }

        public override Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return dialog;
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.ReciboEdicionFac_Fragment, container, false);

            var tvTitulo = view.FindViewById<TextView>(Resource.Id.tvTitulo);

            if (_nuevo)
            {
                tvTitulo.Text = "Agregar Factura";
            }
            else
            {
                tvTitulo.Text = "Editar Factura";
            }

            var txtNumFac = view.FindViewById<TextView>(Resource.Id.txtNumFac);
            var txtTotFac = view.FindViewById<TextView>(Resource.Id.txtTotFac);
            var txtSaldoFac = view.FindViewById<TextView>(Resource.Id.txtSaldoFac);

            txtInteres = view.FindViewById<EditText>(Resource.Id.txtInteres);
            txtSaldoTotal = view.FindViewById<TextView>(Resource.Id.txtSaldoTotal);

            var tiRetencionDGI = view.FindViewById<TextInputLayout>(Resource.Id.tiRetencionDGI);
            var tiRetencionIMI = view.FindViewById<TextInputLayout>(Resource.Id.tiRetencionIMI);
            var tiPrcDescOca = view.FindViewById<TextInputLayout>(Resource.Id.tiPrcDescOca);
            var tiOtro = view.FindViewById<TextInputLayout>(Resource.Id.tiOtro);

            txtRetencionDGI = view.FindViewById<EditText>(Resource.Id.txtRetencionDGI);
            txtRetencionIMI = view.FindViewById<EditText>(Resource.Id.txtRetencionIMI);
            txtMtoPagar = view.FindViewById<EditText>(Resource.Id.txtMtoPagar);
            txtPrcDescOca = view.FindViewById<EditText>(Resource.Id.txtPrcDescOca);
            txtOtro = view.FindViewById<EditText>(Resource.Id.txtOtro);

            // All optional inputs start hidden. A new invoice never shows them, while edit mode
            // always shows both withholdings and shows the other two only under the conditions
            // below.
            tiRetencionDGI.Visibility = ViewStates.Gone;
            tiRetencionIMI.Visibility = ViewStates.Gone;
            tiPrcDescOca.Visibility = ViewStates.Gone;
            tiOtro.Visibility = ViewStates.Gone;

            if (_factura != null)
            {
                txtNumFac.Text = _factura.Factura.NoFactura;
                // N2 under invariant culture gives two decimals with comma grouping, so 1234.5
                // shows as 1,234.50. The later parses accept that form because
                // NumberStyles.Currency allows thousands separators.
                txtTotFac.Text = _factura.Factura.TotalFacturado.ToString("N2", CultureInfo.InvariantCulture);
                txtSaldoFac.Text = _factura.Factura.Saldo.ToString("N2", CultureInfo.InvariantCulture);
                txtInteres.Text = _factura.MtoMora.ToString("N2", CultureInfo.InvariantCulture);
                txtSaldoTotal.Text = _factura.SaldoTotal.ToString("N2", CultureInfo.InvariantCulture);
                // A new invoice defaults the payment to the full total balance, which is the
                // largest amount the accept check allows.
                txtMtoPagar.Text = _factura.SaldoTotal.ToString("N2", CultureInfo.InvariantCulture);
            }
            else
            {
                txtNumFac.Text = _reciboFac.Factura.Numero;
                txtTotFac.Text = _reciboFac.Factura.Totalfactura.ToString("N2", CultureInfo.InvariantCulture);
                txtSaldoFac.Text = _reciboFac.Factura.Saldofactura.ToString("N2", CultureInfo.InvariantCulture);
                txtInteres.Text = _reciboFac.Factura.MontoInteres.ToString("N2", CultureInfo.InvariantCulture);
                txtSaldoTotal.Text = _reciboFac.Factura.SaldoTotal.ToString("N2", CultureInfo.InvariantCulture);
                // An existing line shows the amount it already pays, not the balance.
                txtMtoPagar.Text = _reciboFac.Factura.Monto.ToString("N2", CultureInfo.InvariantCulture);
                txtRetencionDGI.Text = _reciboFac.Factura.MontoRetencionDGI.ToString("N2", CultureInfo.InvariantCulture);
                txtRetencionIMI.Text = _reciboFac.Factura.MontoRetencionIMI.ToString("N2", CultureInfo.InvariantCulture);
                txtPrcDescOca.Text = _reciboFac.Factura.PorcDescOcasional.ToString("N2", CultureInfo.InvariantCulture);
                txtOtro.Text = _reciboFac.Factura.MontoOtrasDeducciones.ToString("N2", CultureInfo.InvariantCulture);

                tiRetencionDGI.Visibility = ViewStates.Visible;
                tiRetencionIMI.Visibility = ViewStates.Visible;

                if (_aplicandoDescOca)
                {
                    // The discount field appears only once the discount date plus the configured
                    // slack days falls before today. For a date 10 days ago, a slack of 3 puts the
                    // cutoff 7 days ago, so the field shows; a slack of 12 puts it in the future,
                    // so it stays hidden.
                    DateTime fechaHolgura = DateHelper.ToDate(_reciboFac.Factura.FechaAplicaDescPP);

                    int days = Convert.ToInt32(Globals.Params["HolguraDiasAplicarDescPP"].Valor);
                    fechaHolgura = fechaHolgura.AddDays(days);

                    if (fechaHolgura < DateTime.Now.Date)
                    {
                        tiPrcDescOca.Visibility = ViewStates.Visible;
                    }
                }

                if (_aplicandoOtrasDeducciones)
                {
                    tiOtro.Visibility = ViewStates.Visible;
                }
            }

            // Balance and total balance are display-only and dimmed.
            txtSaldoFac.Enabled = txtSaldoTotal.Enabled = false;

            txtSaldoFac.SetTextColor(Color.DimGray);
            txtSaldoTotal.SetTextColor(Color.DimGray);

            // Interest can be changed only on an existing line; for a new invoice it stays at the
            // view model's late-payment amount.
            if (_nuevo)
            {
                txtInteres.Enabled = false;
                txtInteres.SetTextColor(Color.DimGray);
            }

            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);

            imgAceptar.Click += CmdAceptar_Click;
            // Attached after the fields are filled, so setting their initial text above does not
            // trigger a recalculation.
            txtInteres.AfterTextChanged += TxtInteres_AfterTextChanged;

            txtMtoPagar.RequestFocus();
            ShowSoftKeyboard(txtMtoPagar, true);

            return view;
        }

        private void TxtInteres_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            decimal mtoInteres = 0;

            // Empty interest counts as zero; text that cannot be parsed, or a negative value, sets
            // an error and leaves the totals as they were.
            if (string.IsNullOrWhiteSpace(txtInteres.Text))
            {
                mtoInteres = 0;
            }

            if (!string.IsNullOrWhiteSpace(txtInteres.Text))
            {
                try
                {
                    if (!decimal.TryParse(txtInteres.Text, NumberStyles.Currency, CultureInfo.InvariantCulture, out mtoInteres)) throw new FormatException();
                }
                catch
                {
                    txtInteres.SetError("Formato inválido. Favor verificar.", null);

                    return;
                }
            }

            if (mtoInteres < 0)
            {
                txtInteres.SetError("El monto debe ser mayor o igual a cero.", null);

                return;
            }

            // These update only the dialog; the line's model is written on accept.
            _saldoTotal = _reciboFac.Factura.Saldofactura + mtoInteres;

            // With an invoice balance of 500.00 and interest of 25, the total becomes 525.00 and
            // is written into the payment field too, replacing any amount typed there earlier.
            txtSaldoTotal.Text = _saldoTotal.ToString("N2", CultureInfo.InvariantCulture);
            txtMtoPagar.Text = _saldoTotal.ToString("N2", CultureInfo.InvariantCulture);
        }

        private void ShowSoftKeyboard(Android.Views.View input, bool selectText)
        {
            if (selectText)
            {
                ((EditText)input).SelectAll();
            }

            // Waits 100 ms on a pool thread, then shows the keyboard on the UI thread, and skips
            // it if the fragment has no activity by then.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                System.Threading.Thread.Sleep(100);

                var activity = Activity;
                if (activity == null)
                    return;
                activity.RunOnUiThread(() =>
                {
                    (activity.GetSystemService(Context.InputMethodService) as InputMethodManager).ShowSoftInput(input, ShowFlags.Implicit);
                });
            });
        }

        async void CmdAceptar_Click(object sender, EventArgs e)
        {
            bool huboCambio = false;

            if (string.IsNullOrWhiteSpace(txtMtoPagar.Text))
            {
                txtMtoPagar.SetError("Ingrese el monto a pagarse.", null);
                return;
            }

            decimal mtoPagar = 0;

            try
            {
                // If the text cannot be parsed, TryParse leaves mtoPagar at 0, and the
                // positive-amount check below then rejects it.
                decimal.TryParse(txtMtoPagar.Text, NumberStyles.Currency, CultureInfo.InvariantCulture, out mtoPagar);
            }
            catch
            {
                txtMtoPagar.SetError("Formato inválido. Favor verificar.", null);
                return;
            }

            if (mtoPagar <= 0)
            {
                txtMtoPagar.SetError("El monto debe ser mayor que cero.", null);
                return;
            }

            // The payment may not exceed _saldoTotal, which includes any interest edit; with
            // 525.00 available, 530 is refused.
            if (mtoPagar > _saldoTotal)
            {
                txtMtoPagar.SetError(string.Format("El monto debe menor o igual que {0:N2}", _saldoTotal), null);
                return;
            }

            if (_nuevo)
            {
                string msg = null;

                // AgregarFactura runs off the UI thread. A non-empty message means the invoice was
                // not added, so an alert is shown and the dialog stays open.
                await Task.Run(() =>
                {
                    msg = Globals.ReciboActual.AgregarFactura(_factura, mtoPagar);
                });

                if (!string.IsNullOrWhiteSpace(msg))
                {
                    MainActivity.Main.Alert("Alerta", msg);
                    return;
                }

                _facturaAgregada?.Invoke();
            }
            else
            {
                decimal saldoTotal;
                decimal mtoRetencionDGI = 0;
                decimal mtoRetencionIMI = 0;
                decimal prcDescOca = 0;
                decimal mtoOtro = 0;
                decimal mtoInteres = 0;

                // Each optional field follows the same pattern: blank counts as zero, while text
                // that cannot be parsed or a negative value sets an error on that field and stops
                // the accept.
                if (string.IsNullOrWhiteSpace(txtRetencionDGI.Text))
                {
                    mtoRetencionDGI = 0;
                }

                if (string.IsNullOrWhiteSpace(txtRetencionIMI.Text))
                {
                    mtoRetencionIMI = 0;
                }

                if(!string.IsNullOrWhiteSpace(txtRetencionDGI.Text))
                {
                    try
                    { 
                        if (!decimal.TryParse(txtRetencionDGI.Text, NumberStyles.Currency, CultureInfo.InvariantCulture, out mtoRetencionDGI)) throw new FormatException();
                    }
                    catch
                    {
                        txtRetencionDGI.SetError("Formato inválido. Favor verificar.", null);
                        return;
                    }

                    if (mtoRetencionDGI < 0)
                    {
                        txtRetencionDGI.SetError("El monto debe ser mayor o igual a cero.", null);
                        return;
                    }
                }

                if (!string.IsNullOrWhiteSpace(txtRetencionIMI.Text))
                {
                    try
                    {
                        if (!decimal.TryParse(txtRetencionIMI.Text, NumberStyles.Currency, CultureInfo.InvariantCulture, out mtoRetencionIMI)) throw new FormatException();
                    }
                    catch
                    {
                        txtRetencionIMI.SetError("Formato inválido. Favor verificar.", null);
                        return;
                    }

                    if (mtoRetencionIMI < 0)
                    {
                        txtRetencionIMI.SetError("El monto debe ser mayor o igual a cero.", null);
                        return;
                    }
                }

                // The two withholdings together are capped by the payment: 60 and 50 against a
                // payment of 100 flag both fields.
                if (mtoRetencionDGI + mtoRetencionIMI > mtoPagar)
                {
                    txtRetencionDGI.SetError("El monto retenido no puede ser mayor al monto a pagar.", null);
                    txtRetencionIMI.SetError("El monto retenido no puede ser mayor al monto a pagar.", null);
                    return;
                }

                if (string.IsNullOrWhiteSpace(txtPrcDescOca.Text))
                {
                    prcDescOca = 0;
                }

                if (!string.IsNullOrWhiteSpace(txtPrcDescOca.Text))
                {
                    try
                    {
                        // Unlike the amount fields, the percentage uses NumberStyles.Number, which
                        // does not accept a currency symbol; the result must then lie between 0
                        // and 100.
                        prcDescOca = decimal.Parse(txtPrcDescOca.Text, NumberStyles.Number, CultureInfo.InvariantCulture);
                    }
                    catch
                    {

                        txtPrcDescOca.SetError("Formato inválido. Favor verificar.", null);
                        return;
                    }
                }

                if (prcDescOca < 0)
                {
                    txtPrcDescOca.SetError("El % debe ser mayor o igual a cero.", null);
                    return;
                }
                else if (prcDescOca > 100)
                {
                    txtPrcDescOca.SetError("El % debe ser menor o igual a 100.", null);
                    return;
                }

                try
                {
                    // After the range check, CobroBL receives the receipt, the line and the
                    // percentage. A BusinessException it throws is shown on the percentage field
                    // and stops the accept. This also runs when the field is hidden, using the
                    // value loaded into it.
                    CobroBL.ValidarDescOca(Globals.ReciboActual, _reciboFac, prcDescOca);
                }
                catch (BusinessException ex)
                {
                    txtPrcDescOca.SetError(ex.Message, null);
                    return;
                }

                if (string.IsNullOrWhiteSpace(txtOtro.Text))
                {
                    mtoOtro = 0;
                }

                if (!string.IsNullOrWhiteSpace(txtOtro.Text))
                {
                    try
                    {
                        if (!decimal.TryParse(txtOtro.Text, NumberStyles.Currency, CultureInfo.InvariantCulture, out mtoOtro)) throw new FormatException();
                    }
                    catch
                    {
                        txtOtro.SetError("Formato inválido. Favor verificar.", null);
                        return;
                    }
                }

                // Other deductions are checked against the payment on their own, not added to the
                // withholdings.
                if (mtoOtro < 0)
                {
                    txtOtro.SetError("El monto debe ser mayor o igual a cero.", null);
                    return;
                }
                else if (mtoOtro > mtoPagar)
                {
                    txtOtro.SetError("El monto retenido no puede ser mayor al monto a pagar.", null);
                    return;
                }

                if (string.IsNullOrWhiteSpace(txtInteres.Text))
                {
                    mtoInteres = 0;
                }

                if (!string.IsNullOrWhiteSpace(txtInteres.Text))
                {
                    try
                    {
                        if (!decimal.TryParse(txtInteres.Text, NumberStyles.Currency, CultureInfo.InvariantCulture, out mtoInteres)) throw new FormatException();
                    }
                    catch
                    {
                        txtInteres.SetError("Formato inválido. Favor verificar.", null);
                        return;
                    }
                }

                if (mtoInteres < 0)
                {
                    txtInteres.SetError("El monto debe ser mayor o igual a cero.", null);
                    return;
                }

                saldoTotal = 0;

                try
                {
                    // The total balance is read back from its display text, so it includes any
                    // recalculation by the interest handler; N2 text such as 1,234.50 parses back
                    // to 1234.50.
                    decimal.TryParse(txtSaldoTotal.Text, NumberStyles.Currency, CultureInfo.InvariantCulture, out saldoTotal);
                }
                catch
                {
                    txtSaldoTotal.SetError("Formato inválido. Favor verificar.", null);
                    return;
                }

                // True when any submitted value differs from what the line held; it is passed to
                // the edit callback.
                huboCambio =
                    mtoPagar != _reciboFac.Factura.Monto
                    || mtoRetencionDGI != _reciboFac.Factura.MontoRetencionDGI
                    || mtoRetencionIMI != _reciboFac.Factura.MontoRetencionIMI
                    || prcDescOca != _reciboFac.Factura.PorcDescOcasional
                    || mtoOtro != _reciboFac.Factura.MontoOtrasDeducciones
                    || mtoInteres != _reciboFac.Factura.MontoInteres;

                // ActualizarFactura runs on a background task, and no result from it is checked;
                // the callback and dismissal follow once the task completes.
                await Task.Run(() =>
                {
                    Globals.ReciboActual.ActualizarFactura(_reciboFac, saldoTotal, mtoPagar, mtoRetencionDGI, mtoRetencionIMI, prcDescOca, mtoOtro, mtoInteres);
                });

                _facturaEditada?.Invoke(huboCambio);
            }

            // Reached only after a successful add or after an update; every failed check returns
            // earlier and keeps the dialog open.
            dialog.Hide();
            dialog.Dismiss();
        }
    }
}
