/*
 * Binds a list of receipt-invoice view models to Android list rows, reusing inflated rows through
 * a view holder stored in each row's Tag. Each bind writes the invoice's amounts in two-decimal
 * invariant format and its dates as dd/MM/yy. It colors the invoice number by whether the
 * prompt-payment discount date plus a configured number of slack days has been reached. The delete
 * and discount-edit commands show only where the listener allows them for that position. Clicks on
 * the row and on the command images go back to the listener with the position the holder carries
 * at that moment; after the data changes, SetLista swaps the list and refreshes the views.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using BraviRia.Fragments;
using DorraNex.Utils;
using DorraNex.ViewModel;
using System.Globalization;
using DorraNex.Database;

namespace BraviRia.Adapters
{
    /// <summary>
    /// Count, the indexer, GetItem and GetItemId all read _lista directly, so the list must not be
    /// null and every position passed in must be within its range.
    /// </summary>
    public class ReciboFacturaAdapter : BaseAdapter<ReciboFacturaVM>
    {
        /// <summary>
        /// Asked on every bind which commands a position allows, and called on every click to carry
        /// them out.
        /// </summary>
        private IComandosReciboFacturaListener _listenerComandos;
        /// <summary>
        /// Only the reference is kept: changes the caller makes to the same list object reach the
        /// screen only after NotifyDataSetChanged runs.
        /// </summary>
        private List<ReciboFacturaVM> _lista;
        private LayoutInflater _inflater;

        /// <summary>
        /// Replaces the list and asks the list view to rebind every visible row against it.
        /// </summary>
        public void SetLista(List<ReciboFacturaVM> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public ReciboFacturaAdapter(LayoutInflater inflater, List<ReciboFacturaVM> lista, IComandosReciboFacturaListener listenerComandos)
        {
            _inflater = inflater;
            _lista = lista;
            _listenerComandos = listenerComandos;
        }

        public override int Count
        {
            get
            {
                return this._lista.Count;
            }
        }

        public override ReciboFacturaVM this[int position]
        {
            get
            {
                return this._lista[position];
            }
        }

        /// <summary>
        /// Wraps the view model with ToJavaObject for Java-side callers; C# code can use the typed
        /// indexer instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return  _lista[position].ToJavaObject();
        }

        /// <summary>
        /// The invoice's Id serves as the row id, so two rows holding the same invoice report the
        /// same id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return _lista[position].Factura.Id;
        }

        /// <summary>
        /// Reuses convertView only when its Tag holds a DetalleViewHolder; otherwise it inflates a
        /// new row, looks up its child views once and wires the click handlers once. Every text,
        /// color and visibility is then rewritten, because a reused row still shows the previous
        /// item's values.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;
            var view = convertView;
            if (view != null)
                holder = view.Tag as DetalleViewHolder;

            if (holder == null)
            {
                // Passing parent with attachToRoot false gives the row its layout parameters while
                // leaving it to the list view to add the row.
                view = _inflater.Inflate(Resource.Layout.cell_recibo_factura, parent, false);
                holder = new DetalleViewHolder
                {
                    tvDescOca = view.FindViewById<TextView>(Resource.Id.tvDescOca),
                    tvDescPP = view.FindViewById<TextView>(Resource.Id.tvDescPP),
                    tvDescProm = view.FindViewById<TextView>(Resource.Id.tvDescProm),
                    tvFechaDescPP = view.FindViewById<TextView>(Resource.Id.tvFechaDescPP),
                    tvFechaVence = view.FindViewById<TextView>(Resource.Id.tvFechaVence),
                    tvImpExento = view.FindViewById<TextView>(Resource.Id.tvImpExento),
                    tvImpProp = view.FindViewById<TextView>(Resource.Id.tvImpProp),
                    tvImpuesto = view.FindViewById<TextView>(Resource.Id.tvImpuesto),
                    tvMora = view.FindViewById<TextView>(Resource.Id.tvMora),
                    tvNeto = view.FindViewById<TextView>(Resource.Id.tvNeto),
                    tvNuevoSaldo = view.FindViewById<TextView>(Resource.Id.tvNuevoSaldo),
                    tvNumFactura = view.FindViewById<TextView>(Resource.Id.tvNumFactura),
                    tvPago = view.FindViewById<TextView>(Resource.Id.tvPago),
                    tvRetencionDGI = view.FindViewById<TextView>(Resource.Id.tvRetencionDGI),
                    tvRetencionIMI = view.FindViewById<TextView>(Resource.Id.tvRetencionIMI),
                    tvRetencion = view.FindViewById<TextView>(Resource.Id.tvRetencion),
                    tvSaldoFac = view.FindViewById<TextView>(Resource.Id.tvSaldoFac),
                    tvSaldoTotal = view.FindViewById<TextView>(Resource.Id.tvSaldoTotal),
                    tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha),
                    tvSubtotal = view.FindViewById<TextView>(Resource.Id.tvSubtotal),
                    tvTipoPago = view.FindViewById<TextView>(Resource.Id.tvTipoPago),
                    tvTotalFac = view.FindViewById<TextView>(Resource.Id.tvTotalFac),
                    tvOtro = view.FindViewById<TextView>(Resource.Id.tvOtro),
                    tvPrcDescOca = view.FindViewById<TextView>(Resource.Id.tvPrcDescOca),
                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layItem),
                    layComandos = view.FindViewById<LinearLayout>(Resource.Id.layComandos),
                    layComandoBorrar = view.FindViewById<LinearLayout>(Resource.Id.layComandoBorrar),
                    imgCmdBorrar = view.FindViewById<ImageView>(Resource.Id.imgCmdBorrar),
                    layComandoEditarDescPP = view.FindViewById<LinearLayout>(Resource.Id.layComandoEditarDescPP),
                    imgCmdEditarDescPP = view.FindViewById<ImageView>(Resource.Id.imgCmdEditarDescPP)
                };

                // Handlers are attached only when the row is created and read holder.Position at
                // click time instead of capturing position, so a reused row acts on the item it
                // currently shows.
                holder.layItem.Click += (sender, e) =>
                {
                    // A tap on the row opens editing only if the listener allows it for that
                    // position; otherwise the tap does nothing.
                    if (_listenerComandos.PuedeEditarse(holder.Position))
                    {
                        _listenerComandos.Editar(holder.Position);
                    }
                };

                // No permission check here: the delete container is hidden in the bind below
                // whenever PuedeBorrarse refuses.
                holder.imgCmdBorrar.Click += (sender, e) =>
                {
                    _listenerComandos.Eliminar(holder.Position);
                };

                holder.imgCmdEditarDescPP.Click += (sender, e) =>
                {
                    _listenerComandos.EditarDescuentoPP(holder.Position);
                };
            }

            // Refreshed on every bind so the handlers wired above see the current position;
            // setting Tag here also lets a freshly inflated row be found again when it is
            // recycled.
            holder.Position = position;
            view.Tag = holder;

            var item = _lista[position];

            // N2 with the invariant culture gives a comma thousands separator and a period decimal
            // whatever the device locale, so 1234.5 shows as "1,234.50" and the percentage as
            // "1,234.50 %".
            holder.tvPrcDescOca.Text = string.Format("{0} %", item.Factura.PorcDescOcasional.ToString("N2", CultureInfo.InvariantCulture));
            holder.tvDescOca.Text = item.Factura.MontoDescOcasional.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvDescPP.Text = item.Factura.MontoDescEspecifico.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvDescProm.Text = item.Factura.MontoDescPromocion.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvImpExento.Text = item.Factura.MontoImpuestoExento.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvImpProp.Text = item.Factura.MontoImpuesto.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvImpuesto.Text = item.Factura.Impuesto.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvMora.Text = item.Factura.MontoInteres.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvNeto.Text = item.Factura.MontoNeto.ToString("N2", CultureInfo.InvariantCulture);
            // The new balance is the total balance minus this payment: SaldoTotal 500.00 with
            // Monto 200.00 shows "300.00", and a payment above the balance shows a negative value.
            holder.tvNuevoSaldo.Text = (item.Factura.SaldoTotal - item.Factura.Monto).ToString("N2", CultureInfo.InvariantCulture);
            holder.tvPago.Text = item.Factura.Monto.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvRetencionDGI.Text = item.Factura.MontoRetencionDGI.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvRetencionIMI.Text = item.Factura.MontoRetencionIMI.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvRetencion.Text = item.Factura.MontoRetencion.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvSaldoFac.Text = item.Factura.Saldofactura.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvSaldoTotal.Text = item.Factura.SaldoTotal.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvRetencion.Text = item.Factura.MontoRetencion.ToString("N2", CultureInfo.InvariantCulture);            
            holder.tvSubtotal.Text = item.Factura.SubTotal.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvTotalFac.Text = item.Factura.Totalfactura.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvOtro.Text = item.Factura.MontoOtrasDeducciones.ToString("N2", CultureInfo.InvariantCulture);
            
            
            // Dates here use a two-digit year, while the payment-method rows show four digits.
            holder.tvFechaDescPP.Text = item.Factura.FechaAplicaDescPP.ToDate().ToString("dd/MM/yy");
            holder.tvFechaVence.Text = item.Factura.FechaVence.ToDate().ToString("dd/MM/yy");
            holder.tvFecha.Text = item.Factura.Fecha.ToDate().ToString("dd/MM/yy");            
            holder.tvNumFactura.Text = item.Factura.Numero;
            holder.tvTipoPago.Text = item.Factura.EsAbono ? "Abono" : "Cancelación";

            // The number turns red once the discount date plus the slack days is today or earlier.
            // For example, a discount date on the 10th with 2 slack days gives the 12th, so the
            // number is red from the 12th on.
            DateTime fechaAplica = item.Factura.FechaAplicaDescPP.ToDate();
            // Read from the global parameters on every bind; a Valor that Convert.ToInt32 cannot
            // convert throws here and the row is not drawn.
            int DiasHolgura = Convert.ToInt32(DorraNex.Globals.Params["HolguraDiasAplicarDescPP"].Valor);
            fechaAplica = fechaAplica.AddDays(DiasHolgura);

            // The normal color is set first because a recycled row may still be red from an
            // earlier overdue invoice.
            holder.tvNumFactura.SetTextColor(Android.Graphics.Color.ParseColor("#FF414141"));
            
            if (fechaAplica <= DateTime.Now.Date)
            {
                holder.tvNumFactura.SetTextColor(Android.Graphics.Color.Red);
            }

            // Each command starts hidden and is shown only when the listener allows it, so a
            // recycled row never keeps a command belonging to its previous item.
            holder.layComandoBorrar.Visibility = ViewStates.Gone;

            if (_listenerComandos.PuedeBorrarse(position))
            {
                holder.layComandoBorrar.Visibility = ViewStates.Visible;                
            }

            holder.layComandoEditarDescPP.Visibility = ViewStates.Gone;

            if (_listenerComandos.PuedeEditarDescPP(position))
            {
                holder.layComandoEditarDescPP.Visibility = ViewStates.Visible;
            }            

            // The whole command bar is hidden when neither command is visible, so no space is
            // taken by an empty bar.
            holder.layComandos.Visibility = ViewStates.Visible;

            if (holder.layComandoBorrar.Visibility == ViewStates.Gone
                && holder.layComandoEditarDescPP.Visibility == ViewStates.Gone)
            {
                holder.layComandos.Visibility = ViewStates.Gone;
            }

            return view;
        }

        /// <summary>
        /// Caches the row's child views and the position it is bound to; deriving from
        /// Java.Lang.Object lets it be stored in the view's Tag.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            /// <summary>
            /// Set on every bind and read by the click handlers when a click happens.
            /// </summary>
            public int Position { get; set; }
            public TextView tvTipoPago { get; set; }
            public TextView tvNumFactura { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvFechaVence { get; set; }
            public TextView tvFechaDescPP { get; set; }
            public TextView tvSubtotal { get; set; }
            public TextView tvImpuesto { get; set; }
            public TextView tvTotalFac { get; set; }
            public TextView tvSaldoFac { get; set; }
            public TextView tvMora { get; set; }
            public TextView tvSaldoTotal { get; set; }
            public TextView tvPago { get; set; }
            public TextView tvImpProp { get; set; }
            public TextView tvImpExento { get; set; }
            public TextView tvDescPP { get; set; }
            public TextView tvPrcDescOca { get; set; }
            public TextView tvDescOca { get; set; }
            public TextView tvDescProm { get; set; }
            public TextView tvOtro { get; set; }
            public TextView tvRetencionDGI { get; set; }
            public TextView tvRetencionIMI { get; set; }
            public TextView tvRetencion { get; set; }
            public TextView tvNeto { get; set; }
            public TextView tvNuevoSaldo { get; set; }
            public LinearLayout layItem { get; set; }
            public LinearLayout layComandos { get; set; }
            public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }
            public LinearLayout layComandoEditarDescPP { get; set; }
            public ImageView imgCmdEditarDescPP { get; set; }
        }
    }
}
