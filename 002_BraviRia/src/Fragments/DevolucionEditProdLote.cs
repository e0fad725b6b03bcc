/*
 * Runs a dialog for adding or editing the quantity, and optionally the lot, of one product in a
 * return. The constructor stores the return, its detail, an optional lot view model and two
 * callbacks. OnCreateView shows or hides sections depending on whether the entry is new, whether
 * the product needs a lot, whether a saved lot exists and whether the return refers to a
 * dispatched order. The lot, month and year pickers open SelectorValorCatalogo dialogs and leave
 * their choices in fields that only the accept handler reads. On accept, the checks run in a fixed
 * order, the quantity is written into the lot or the detail view model, and onAceptar decides
 * whether the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Google.Android.Material.TextField;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;

using DorraNex.ViewModel;
using DorraNex.Utils;
using DorraNex.BL;
using System.Globalization;
using System.Threading;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using AndroidX.Fragment.App;
using BraviRia.Activities;
using DorraNex;
using MobileDataModel.DTO;
using DorraNex.Database;

namespace BraviRia.Fragments
{
    /// <summary>
    /// Dialog fragment that edits the view models it is given in place. The caller reads the result
    /// through the onAceptar callback and does not get a copy back.
    /// </summary>
    public class DevolucionEditProdLote : AndroidX.Fragment.App.DialogFragment
    {
        DevolucionVM _dev;
        DevolucionDetalleVM _detDev;
        DevolucionDetalleLoteVM _detLote;
        /// <summary>
        /// Set only in OnCreateView when the return refers to a dispatched order. Otherwise it
        /// stays 0, and at accept a value of 0 turns off the "not more than dispatched" limit.
        /// </summary>
        int cantDespachada;
        /// <summary>
        /// Kept from OnCreateDialog so the accept handler can close the dialog once onAceptar
        /// succeeds.
        /// </summary>
        Dialog dialog;
        bool _nuevo;
        /// <summary>
        /// Stays null unless the bonus field is visible and enabled and the value typed differs
        /// from the detail's BonificacionVen. It is passed as the third argument of _onAceptar.
        /// </summary>
        int? _bonifManual;

        /// <summary>
        /// The lot selection is pre-filled only for a saved lot (IdLocal &gt; 0) that points to a
        /// catalogue lot (ObjLoteID &gt; 0). A saved lot with ObjLoteID 0 leaves _loteSeleccionado
        /// null, so OnCreateView shows no read-only lot number for it. ProductoId comes from the
        /// detail because the lot row does not carry it.
        /// </summary>
        public DevolucionEditProdLote(DevolucionVM dev, DevolucionDetalleVM detDev, DevolucionDetalleLoteVM detLote, bool nuevo, Action accionSelector, Func<DevolucionDetalleVM, DevolucionDetalleLoteVM, int?, bool> onAceptar)
        {
            _dev = dev;
            _detLote = detLote;
            _nuevo = nuevo;
            _onAceptar = onAceptar;
            _accionSelector = accionSelector;
            _detDev = detDev;

            if (_detLote != null && _detLote.Lote.IdLocal > 0)
            {
                if (_detLote.Lote.ObjLoteID > 0)
                {
                    _loteSeleccionado = new LoteDTO()
                    {
                        Id = (long)_detLote.Lote.ObjLoteID,
                        NumeroLote = _detLote.Lote.NumeroLote,
                        FechaVencimiento = _detLote.Lote.FechaVencimiento,
                        ProductoId = _detDev.Detalle.ObjProductoID
                    };
                }
            }
        }

        /// <summary>
        /// Builds the dialog from the base class and drops the title bar.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            // RequestFeature must be called before the window content is set, which is why it runs
            // here and not in OnCreateView.
            dialog.Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);

            return dialog;
        }

        ImageView imgAceptar;

        System.Action _accionSelector;
        /// <summary>
        /// Returns true when the caller accepted the data. Only then does the dialog run
        /// _accionSelector and close. On false it stays open with the view models already changed.
        /// </summary>
        Func<DevolucionDetalleVM, DevolucionDetalleLoteVM, int?, bool> _onAceptar;

        TextView txtTitulo;
        TextView txtNombreProducto;

        LinearLayout layLote;
        LinearLayout laySelectLote;
        TextView tvLote;

        LinearLayout layNumeroLote;
        TextInputLayout tiNumero;
        EditText tvNumero;

        LinearLayout layLoteVencimiento;
        LinearLayout laySelectMesVence;
        TextView tvMesVence;
        LinearLayout laySelectAnioVence;
        TextView tvAnioVence;

        LinearLayout layDespachado;
        TextInputLayout tiDespachado;
        TextView tvDespachado;

        TextInputLayout tiDevolver;
        EditText tvDevolver;

        /// <summary>
        /// _lotesOrig caches every catalogue lot of the product and is loaded on the first lot
        /// picker open. _lotes is the filtered subset rebuilt on every open.
        /// </summary>
        List<LoteDTO> _lotesOrig;
        List<LoteDTO> _lotes;
        /// <summary>
        /// Null means nothing chosen. Id 0 means the "OTRO" entry, whose number and expiry are
        /// typed by hand. Any other Id is a lot from _lotesOrig.
        /// </summary>
        LoteDTO _loteSeleccionado = null;

        /// <summary>
        /// A value of 0 means the month or year has not been picked yet. The accept handler rejects
        /// 0 when a manual lot is used.
        /// </summary>
        int _mesVence;
        int _anioVence;

        LinearLayout layBonificacion;
        EditText tvBonificacion;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.dev_edit_prod_lote, container, false);

            txtTitulo = view.FindViewById<TextView>(Resource.Id.txtTitulo);
            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);
            txtNombreProducto = view.FindViewById<TextView>(Resource.Id.txtNombreProducto);

            layLote = view.FindViewById<LinearLayout>(Resource.Id.layLote);
            laySelectLote = view.FindViewById<LinearLayout>(Resource.Id.laySelectLote);
            tvLote = view.FindViewById<TextView>(Resource.Id.tvLote);

            layNumeroLote = view.FindViewById<LinearLayout>(Resource.Id.layNumeroLote);
            tiNumero = view.FindViewById<TextInputLayout>(Resource.Id.tiNumero);
            tvNumero = view.FindViewById<EditText>(Resource.Id.tvNumero);

            layLoteVencimiento = view.FindViewById<LinearLayout>(Resource.Id.layLoteVencimiento);
            laySelectMesVence = view.FindViewById<LinearLayout>(Resource.Id.laySelectMesVence);
            tvMesVence = view.FindViewById<TextView>(Resource.Id.tvMesVence);
            laySelectAnioVence = view.FindViewById<LinearLayout>(Resource.Id.laySelectAnioVence);
            tvAnioVence = view.FindViewById<TextView>(Resource.Id.tvAnioVence);

            layDespachado = view.FindViewById<LinearLayout>(Resource.Id.layDespachado);
            tiDespachado = view.FindViewById<TextInputLayout>(Resource.Id.tiDespachado);
            tvDespachado = view.FindViewById<TextView>(Resource.Id.tvDespachado);

            tiDevolver = view.FindViewById<TextInputLayout>(Resource.Id.tiDevolver);
            tvDevolver = view.FindViewById<EditText>(Resource.Id.tvDevolver);
            layBonificacion = view.FindViewById<LinearLayout>(Resource.Id.layBonificacion);
            tvBonificacion = view.FindViewById<EditText>(Resource.Id.tvBonificacion);


            txtNombreProducto.Text = _detDev.Detalle.NombreProducto;
            // Every optional section starts hidden, and the blocks below reveal only the ones that
            // apply to this case.
            layNumeroLote.Visibility = ViewStates.Gone;
            layLoteVencimiento.Visibility = ViewStates.Gone;
            layDespachado.Visibility = ViewStates.Gone;
            layLote.Visibility = ViewStates.Gone;

            if (_nuevo)
            {
                txtTitulo.Text = "Agregar Producto - Lote";
                if (_detDev.Detalle.LoteRequerido)
                {
                    layLote.Visibility = ViewStates.Visible;

                    // The pickers are wired only for a new entry that needs a lot. When editing,
                    // the lot cannot be changed from this dialog.
                    laySelectLote.Click += LaySelectLote_Click;
                    laySelectMesVence.Click += LaySelectMesVence_Click;
                    laySelectAnioVence.Click += LaySelectAnioVence_Click;
                }
            }
            else
            {
                txtTitulo.Text = "Editar Producto - Lote";
            }

            // For a saved lot, the stored returned quantity is shown. When it points to a
            // catalogue lot, the lot is shown as read-only "number - dd/MM/yyyy".
            if (_detLote != null && _detLote.Lote.IdLocal > 0)
            {
                tvDevolver.Text = _detLote.Lote.CantidadDevuelta.ToString();
                if (_loteSeleccionado != null)
                {
                    layNumeroLote.Visibility = ViewStates.Visible;

                    tvNumero.Text = string.Format("{0} - {1}",
                        _loteSeleccionado.NumeroLote,
                        DateHelper.ToDate(_loteSeleccionado.FechaVencimiento).ToString("dd/MM/yyyy"));
                    tvNumero.Enabled = false;
                    tvNumero.Focusable = false;
                }

            }

            // Editing a product with no lot view model takes the quantity from the detail itself.
            if (!_nuevo && _detLote == null)
            {
                tvDevolver.Text = _detDev.Detalle.CantidadDevolver.ToString();
            }

            layBonificacion.Visibility = ViewStates.Gone;
            // The bonus field appears only when editing a saved detail (IdLocal > 0) without a
            // saved lot. If that product needs a lot, the quantity is locked here.
            if (!_nuevo)
            {
                if (_detLote == null || _detLote.Lote.IdLocal == 0)
                {
                    if (_detDev.Detalle.IdLocal > 0)
                    {
                        layBonificacion.Visibility = ViewStates.Visible;
                        tvBonificacion.Text = _detDev.Detalle.BonificacionVen.ToString();

                        if (_detDev.Detalle.LoteRequerido)
                        {
                            tvDevolver.Enabled = false;
                            tvDevolver.Focusable = false;
                        }
                    }
                }
            }

            // For a return tied to a dispatched order, the dispatched quantity is shown read-only.
            // It comes from the lot when the product needs a lot and a lot view model exists, and
            // from TotalProducto otherwise. With "N0" and the invariant culture, 1500 is shown as
            // "1,500".
            if (_dev.Devolucion.ObjPedidoDevueltoID > 0)
            {
                layDespachado.Visibility = ViewStates.Visible;
                tvDespachado.Enabled = false;
                tvDespachado.Focusable = false;


                // When the product needs a lot but no lot view model exists yet, this falls back
                // to the detail total.
                if (_detDev.Detalle.LoteRequerido && _detLote != null)
                    cantDespachada = _detLote.Lote.CantidadDespachada;
                else
                    cantDespachada = _detDev.Detalle.TotalProducto;

                tvDespachado.Text = cantDespachada.ToString("N0", CultureInfo.InvariantCulture);
            }

            imgAceptar.Click += ImgAceptar_Click;

            return view;
        }

        /// <summary>
        /// The checks run in order and stop at the first failure with a toast or field error.
        /// Checks after a failure do not run, and the view models change only when every check
        /// passes.
        /// </summary>
        private void ImgAceptar_Click(object sender, EventArgs e)
        {

            // Lot checks apply only to new entries that need a lot, since only those can pick a
            // lot here.
            if (_nuevo && _detDev.Detalle.LoteRequerido)
            {
                if (_loteSeleccionado == null)
                {
                    Toast.MakeText(Activity, "Seleccione el lote a devolver.", ToastLength.Short).Show();
                    return;
                }

                // Id 0 is the "OTRO" choice, so number, month and year must all be entered before
                // the lot is complete.
                if (_loteSeleccionado.Id == 0)
                {
                    if (string.IsNullOrWhiteSpace(tvNumero.Text))
                    {
                        Toast.MakeText(Activity, "Ingrese el número de lote.", ToastLength.Short).Show();
                        return;
                    }

                    if (_mesVence == 0)
                    {
                        Toast.MakeText(Activity, "Seleccione el mes de vencimiento.", ToastLength.Short).Show();
                        return;
                    }

                    if (_anioVence == 0)
                    {
                        Toast.MakeText(Activity, "Seleccione el año de vencimiento.", ToastLength.Short).Show();
                        return;
                    }

                    // Expiry is set to the last day of the chosen month. Month 4 gives day 30, and
                    // month 2 in a leap year gives day 29.
                    DateTime fechaVence = new DateTime(Convert.ToInt32(_anioVence), Convert.ToInt32(_mesVence), DateTime.DaysInMonth(_anioVence, _mesVence));

                    // The date is stored in the integer form that DateHelper converts to and from,
                    // the same form the catalogue lots use.
                    _loteSeleccionado.FechaVencimiento = DateHelper.ToInt(fechaVence);
                    _loteSeleccionado.NumeroLote = tvNumero.Text.Trim();
                }

                // A new lot view model is created only when none was passed in. Either way, it
                // takes the id, expiry and number of the selected lot.
                if (_detLote == null)
                {
                    _detLote = new DevolucionDetalleLoteVM()
                    {
                        Lote = new SivDevolucionProductoLote()
                    };
                }
                _detLote.Lote.ObjLoteID = _loteSeleccionado.Id;
                _detLote.Lote.FechaVencimiento = _loteSeleccionado.FechaVencimiento;
                _detLote.Lote.NumeroLote = _loteSeleccionado.NumeroLote;
            }

            // An empty quantity is rejected before parsing.
            if (string.IsNullOrWhiteSpace(tvDevolver.Text))
            {
                Toast.MakeText(Activity, "Ingrese la cantidad a devolver.", ToastLength.Short).Show();
                return;
            }

            int cantDevolucion = 0;

            // If the text does not parse, TryParse leaves cantDevolucion at 0, and the
            // greater-than-zero check below then rejects it.
            try
            {
                int.TryParse(tvDevolver.Text
                    , NumberStyles.Integer
                    , CultureInfo.InvariantCulture, out cantDevolucion);
            }
            catch
            {
                tvDevolver.SetError("Formato inválido. Favor verificar.", null);
                return;
            }

            // The bonus is read only when its field is both visible and enabled. A bonus equal to
            // the current BonificacionVen leaves _bonifManual null.
            if (layBonificacion.Visibility == ViewStates.Visible && tvBonificacion.Enabled)
            {
                int bonifManual = 0;

                try
                {
                    int.TryParse(tvBonificacion.Text
                        , NumberStyles.Integer
                        , CultureInfo.InvariantCulture, out bonifManual);
                }
                catch
                {
                    tvBonificacion.SetError("Formato inválido. Favor verificar.", null);
                    return;
                }

                // A changed bonus may not exceed the quantity being returned. With a quantity of
                // 3, a bonus of 5 is rejected and a bonus of 3 is kept.
                if (bonifManual != _detDev.Detalle.BonificacionVen)
                {
                    if (bonifManual > cantDevolucion)
                    {
                        tvBonificacion.SetError("La cantidad bonificada no puede ser mayor a la cantidad a devolver.", null);
                        return;
                    }

                    _bonifManual = bonifManual;
                }
            }

            // This check runs after the bonus check, so a bad bonus is reported first even when
            // the quantity is also invalid.
            if (cantDevolucion <= 0)
            {
                tvDevolver.SetError("La cantidad a devolver debe ser mayor que cero.", null);
                return;
            }

            // The limit applies only when a dispatched quantity was loaded. With 10 dispatched,
            // returning 12 is rejected and returning 10 is accepted.
            if (cantDespachada > 0 && cantDevolucion > cantDespachada)
            {
                tvDevolver.SetError("La cantidad a devolver no puede ser mayor que la cantidad despachada.", null);
                return;
            }

            // The product row is needed for the expiry policy below. First expects it to exist in
            // the local table.
            ProductoDTO prod = App.Db.Table<ProductoDTO>().First(x => x.Id == _detDev.Detalle.ObjProductoID);
            // In an ordinary return, a lot that is anything other than PROD_BUENO is refused, and
            // the user is sent to the expired-returns flow.
            if (!_dev.Devolucion.DeVencido &&
                _detDev.Detalle.LoteRequerido && _detLote != null)
            {
                int politica = DevolucionesBL.GetPoliticaVencido(prod, _detLote.Lote);

                if (politica != DevolucionesBL.PROD_BUENO)
                {
                    if (politica == DevolucionesBL.PROD_PROXIMO_VENCERSE)
                    {
                        Toast.MakeText(Activity, "El producto está próximo a vencerse.\nDebe ingresarse desde devoluciones de vencidos.", ToastLength.Short).Show();
                        return;
                    }
                    else
                    {
                        Toast.MakeText(Activity, "El producto está vencido.\nDebe ingresarse desde devoluciones de vencidos.", ToastLength.Short).Show();
                        return;
                    }
                }
            }

            // In an expired-products return, the policy is enforced only when the parameter's
            // Valor is exactly the string "true". The lot must then be near expiry or expired
            // within the policy.
            if (_dev.Devolucion.DeVencido &&
                _detDev.Detalle.LoteRequerido && _detLote != null)
            {
                if (Globals.Params["PoliticaVencidosObligatoria"].Valor == "true")
                {
                    int politica = DevolucionesBL.GetPoliticaVencido(prod, _detLote.Lote);

                    if (politica != DevolucionesBL.PROD_PROXIMO_VENCERSE
                      && politica != DevolucionesBL.PROD_VENCIDO_CUMPLE_POLITICA)
                    {
                        Toast.MakeText(Activity, "El producto no cumple la política de vencidos.", ToastLength.Short).Show();
                        return;
                    }
                }

                // A pre-registration that has no NumeroCentral yet accepts only lots that are
                // about to expire, whatever the parameter says.
                if (_dev.Devolucion.PreRegistro && _dev.Devolucion.NumeroCentral == 0)
                {
                    int politica = DevolucionesBL.GetPoliticaVencido(prod, _detLote.Lote);
                    if (politica != DevolucionesBL.PROD_PROXIMO_VENCERSE)
                    {
                        Toast.MakeText(Activity, "En un preregistro solo se aceptan productos próximos a vencerse.", ToastLength.Short).Show();
                        return;
                    }
                }
            }

            // The quantity goes to the lot when there is one, and to the detail otherwise. This
            // happens before the callback, so a rejected callback still leaves the new value in
            // the view model.
            if (_detLote != null)
            {
                _detLote.Lote.CantidadDevuelta = cantDevolucion;
            }
            else
            {
                _detDev.Detalle.CantidadDevolver = cantDevolucion;
            }

            // With no onAceptar callback, the dialog never closes from this button.
            if (_onAceptar != null)
            {
                if (_onAceptar(_detDev, _detLote, _bonifManual))
                {
                    if (_accionSelector != null)
                    {
                        _accionSelector();
                    }

                    // The dialog is hidden and then dismissed through the Dialog kept in
                    // OnCreateDialog.
                    dialog.Hide();
                    dialog.Dismiss();
                }
            }
        }

        /// <summary>
        /// Builds the expiry-year list. Expired returns offer the current year and the 12 years
        /// before it, and other returns offer the current year and the 12 after it, so each list
        /// has 13 entries.
        /// </summary>
        private void LaySelectAnioVence_Click(object sender, EventArgs e)
        {
            List<ValorCatalogoVM> valores = new List<ValorCatalogoVM>();

            int anioInicio = DateTime.Now.Year;
            int anioFin = DateTime.Now.Year;

            if (_dev.Devolucion.DeVencido)
            {
                anioInicio = DateTime.Now.Year - 12;
                anioFin = DateTime.Now.Year;
            }
            else
            {
                anioInicio = DateTime.Now.Year;
                anioFin = DateTime.Now.Year + 12;
            }

            // Codigo is just a running position starting at 1, while Id holds the year itself.
            int cont = 1;
            for (int x = anioInicio; x <= anioFin; x++)
            {
                valores.Add(new ValorCatalogoVM()
                {
                    Id = x,
                    Codigo = cont.ToString(),
                    Descripcion = x.ToString()
                });
                cont += 1;
            }

            // The callback stores the year, clears the highlight background of the picker row and
            // removes the selector by the same tag used in Show below.
            SelectorValorCatalogo dlgSelector = new SelectorValorCatalogo(valores, "Seleccione el Año",
                "No", "Año", 20, 80, (ValorCatalogoVM valor) =>
                {
                    _anioVence = Convert.ToInt32(valor.Id);
                    tvAnioVence.Text = valor.Descripcion;
                    laySelectAnioVence.Background = null;
                    MainActivity.Main.RemoveFragment("dev_edit_det_prod_lote_sel_aniovence");
                });

            var trans = FragmentManager.BeginTransaction();
            dlgSelector.Show(trans, "dev_edit_det_prod_lote_sel_aniovence");
        }

        /// <summary>
        /// Month list from 1 to 12. The Id is used directly as the month in the DateTime
        /// constructor at accept.
        /// </summary>
        private void LaySelectMesVence_Click(object sender, EventArgs e)
        {
            List<ValorCatalogoVM> valores = new List<ValorCatalogoVM>();

            valores.Add(new ValorCatalogoVM() { Id = 1, Codigo = "1", Descripcion = "Enero" });
            valores.Add(new ValorCatalogoVM() { Id = 2, Codigo = "2", Descripcion = "Febrero" });
            valores.Add(new ValorCatalogoVM() { Id = 3, Codigo = "3", Descripcion = "Marzo" });
            valores.Add(new ValorCatalogoVM() { Id = 4, Codigo = "4", Descripcion = "Abril" });
            valores.Add(new ValorCatalogoVM() { Id = 5, Codigo = "5", Descripcion = "Mayo" });
            valores.Add(new ValorCatalogoVM() { Id = 6, Codigo = "6", Descripcion = "Junio" });
            valores.Add(new ValorCatalogoVM() { Id = 7, Codigo = "7", Descripcion = "Julio" });
            valores.Add(new ValorCatalogoVM() { Id = 8, Codigo = "8", Descripcion = "Agosto" });
            valores.Add(new ValorCatalogoVM() { Id = 9, Codigo = "9", Descripcion = "Septiembre" });
            valores.Add(new ValorCatalogoVM() { Id = 10, Codigo = "10", Descripcion = "Octubre" });
            valores.Add(new ValorCatalogoVM() { Id = 11, Codigo = "11", Descripcion = "Noviembre" });
            valores.Add(new ValorCatalogoVM() { Id = 12, Codigo = "12", Descripcion = "Diciembre" });

            // Mirrors the year picker. The tag passed to RemoveFragment must match the tag used in
            // Show.
            SelectorValorCatalogo dlgSelector = new SelectorValorCatalogo(valores, "Seleccione el Mes",
                "No", "Mes", 20, 80, (ValorCatalogoVM valor) =>
                {
                    _mesVence = Convert.ToInt32(valor.Id);
                    tvMesVence.Text = valor.Descripcion;
                    laySelectMesVence.Background = null;
                    MainActivity.Main.RemoveFragment("dev_edit_det_prod_lote_sel_mesvence");
                });

            var trans = FragmentManager.BeginTransaction();
            dlgSelector.Show(trans, "dev_edit_det_prod_lote_sel_mesvence");
        }

        /// <summary>
        /// Opens the lot picker. Lots for an ordinary return must not be expired yet. Lots for an
        /// expired, non-pre-registration return must fall inside the product's window around today.
        /// A pre-registration gets every lot of the product.
        /// </summary>
        private void LaySelectLote_Click(object sender, EventArgs e)
        {
            if (_lotesOrig == null)
            {
                _lotesOrig = App.Db.Table<LoteDTO>().Where(x => x.ProductoId == _detDev.Detalle.ObjProductoID).ToList();
            }

            List<ValorCatalogoVM> valoresOtro;

            _lotes = _lotesOrig;
            if (!_dev.Devolucion.DeVencido)
            {
                _lotes = _lotesOrig.Where(x => DateHelper.ToDate(x.FechaVencimiento) >= DateTime.Now.Date).ToList();
            }
            else
            {
                if (!_dev.Devolucion.PreRegistro)
                {
                    ProductoDTO prod = App.Db.Table<ProductoDTO>().First(x => x.Id == _detDev.Detalle.ObjProductoID);

                    DateTime fechaHoy = DateTime.Now.Date;

                    // With DiasDespuesVen = 30 and DiasAntesVen = 60, lots are accepted from 30
                    // days past expiry up to 60 days before it.
                    DateTime fechaInicVen = fechaHoy.AddDays(-(prod.DiasDespuesVen));
                    DateTime fechaFinVen = fechaHoy.AddDays(prod.DiasAntesVen);

                    _lotes = _lotesOrig.Where(x => DateHelper.ToDate(x.FechaVencimiento) >= fechaInicVen
                                  && DateHelper.ToDate(x.FechaVencimiento) <= fechaFinVen).ToList();
                }
            }

            List<long> idsLotes = new List<long>();
            // Only lot view models with a saved Lote.Id > 0 count here, so lots added in this
            // session but not yet saved are still offered.
            if (_detDev.Lotes != null && _detDev.Lotes.Count > 0)
            {
                // Catalogue lots already saved in this return's detail are left out, so the same
                // lot is not offered twice.
                List<DevolucionDetalleLoteVM> lotesDevPend = _detDev.Lotes.Where(x => x.Lote.Id > 0).ToList();

                if (lotesDevPend.Count > 0)
                {
                    idsLotes.AddRange(lotesDevPend.Select(x => x.Lote.ObjLoteID).ToList());
                }
            }

            //Quitar los lotes que ya están como pendientes en esta devolución.
            if (idsLotes.Count > 0)
            {
                _lotes = _lotes.Where(x => !idsLotes.Contains(x.Id)).ToList();
            }

            // valoresOtro is built from all of the product's lots, ignoring the filters, while
            // valores holds only the filtered ones. Both lists get an "OTRO" entry with Id 0.
            valoresOtro = _lotesOrig.Select(obj => new ValorCatalogoVM()
            {
                Id = obj.Id,
                Codigo = obj.NumeroLote,
                Descripcion = DateHelper.ToDate(obj.FechaVencimiento).ToString("dd/MM/yyyy")
            }).ToList();

            List<ValorCatalogoVM> valores = _lotes.Select(obj => new ValorCatalogoVM()
            {
                Id = obj.Id,
                Codigo = obj.NumeroLote,
                Descripcion = DateHelper.ToDate(obj.FechaVencimiento).ToString("dd/MM/yyyy")
            }).ToList();

            valoresOtro.Add(new ValorCatalogoVM() { Id = 0, Codigo = "OTRO", Descripcion = "" });
            valores.Add(new ValorCatalogoVM() { Id = 0, Codigo = "OTRO", Descripcion = "" });


            SelectorValorCatalogo dlgSelector = new SelectorValorCatalogo(valoresOtro, valores,
                "Seleccione el Lote", "Número", "Vence", 50, 50, (ValorCatalogoVM valor) =>
                {
                    // A real lot is looked up in _lotesOrig, so a choice from either list
                    // resolves. The manual-entry sections are hidden again, in case "OTRO" was
                    // picked before.
                    if (valor.Id != 0)
                    {
                        // This keeps a reference to the cached LoteDTO itself, and the accept
                        // handler reads its fields without changing them for Id > 0.
                        _loteSeleccionado = _lotesOrig.First(x => x.Id == valor.Id);
                        tvLote.Text = string.Format("{0} - {1}", valor.Codigo, valor.Descripcion);
                        layNumeroLote.Visibility = ViewStates.Gone;
                        layLoteVencimiento.Visibility = ViewStates.Gone;

                        if (string.IsNullOrWhiteSpace(tvDevolver.Text))
                        {
                            tvDevolver.RequestFocus();
                            ShowSoftKeyboard(tvDevolver, true);
                        }
                    }
                    else
                    {
                        // A fresh LoteDTO has Id 0, which makes the accept handler require a typed
                        // number and expiry.
                        _loteSeleccionado = new LoteDTO();

                        tvLote.Text = valor.Codigo;
                        layNumeroLote.Visibility = ViewStates.Visible;
                        layLoteVencimiento.Visibility = ViewStates.Visible;

                        // Focus and the keyboard move to the next empty field: the lot number
                        // here, and the quantity in the branch above.
                        if (string.IsNullOrWhiteSpace(tvNumero.Text))
                        {
                            tvNumero.RequestFocus();
                            ShowSoftKeyboard(tvNumero, true);
                        }
                    }

                    laySelectLote.Background = null;
                    MainActivity.Main.RemoveFragment("dev_edit_det_prod_lote_sel_lote");
                });

            var trans = FragmentManager.BeginTransaction();
            dlgSelector.Show(trans, "dev_edit_det_prod_lote_sel_lote");
        }

        /// <summary>
        /// Selects the field's text and then opens the soft keyboard for it. The cast assumes the
        /// view is an EditText.
        /// </summary>
        void ShowSoftKeyboard(View input, bool selectText)
        {
            if (selectText)
            {
                ((EditText)input).SelectAll();
            }

            // The 100 ms wait runs on a pool thread so the UI thread is not blocked, and the
            // keyboard request is then posted back to the UI thread.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(100);
                var activity = Activity;
                // Activity is null once the fragment is detached, and in that case the keyboard
                // request is dropped.
                if (activity == null)
                    return;
                activity.RunOnUiThread(() =>
                {
                    var imm = (InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService);
                    imm.ShowSoftInput(input, ShowFlags.Implicit);
                });
            });
        }

    }
}
