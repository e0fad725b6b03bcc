/*
 * Binds a receipt's payment-method view models to list rows, reusing rows through a view holder
 * kept in each row's Tag. Each bind fills amount, national amount, rate, currency, number and
 * bank. It then toggles parts of the row by payment-method code: the extra document block shows
 * for any code other than "EFEC", and the serial field shows for "EFEC" in a currency other than
 * "COR". For "CK", the serial label and field are reused to show the payment date. The delete
 * command and its bar appear only when the listener allows deletion; row taps go through the
 * listener's edit check, and delete taps go straight to Eliminar.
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
    public class ReciboFormaPagoAdapter : BaseAdapter<ReciboFormaPagoVM>
    {
        /// <summary>
        /// Asked on every bind whether a position may be deleted, and on row taps whether it may be
        /// edited; it also carries out both commands.
        /// </summary>
        private IComandosReciboFormaPago _listenerComandos;
        private List<ReciboFormaPagoVM> _lista;
        private LayoutInflater _inflater;

        /// <summary>
        /// Replaces the list and makes the list view rebind its visible rows.
        /// </summary>
        public void SetLista(List<ReciboFormaPagoVM> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public ReciboFormaPagoAdapter(LayoutInflater inflater, List<ReciboFormaPagoVM> lista, IComandosReciboFormaPago listenerComandos)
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

        public override ReciboFormaPagoVM this[int position]
        {
            get
            {
                return this._lista[position];
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return _lista[position].ToJavaObject();
        }

        /// <summary>
        /// The payment method's Id (FP.Id) serves as the row id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return _lista[position].FP.Id;
        }

        /// <summary>
        /// Reuses convertView when its Tag holds a DetalleViewHolder, otherwise inflates and wires
        /// a new row; every field and visibility is then set again, because a recycled row keeps
        /// what its last item left.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;
            var view = convertView;
            if (view != null)
                holder = view.Tag as DetalleViewHolder;

            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.cell_recibo_formapago, parent, false);
                holder = new DetalleViewHolder
                {
                    tvEntidadBancaria = view.FindViewById<TextView>(Resource.Id.tvEntidadBancaria),
                    tvFormaPago = view.FindViewById<TextView>(Resource.Id.tvFormaPago),
                    tvMoneda = view.FindViewById<TextView>(Resource.Id.tvMoneda),
                    tvMonto = view.FindViewById<TextView>(Resource.Id.tvMonto),
                    tvMontoNacional = view.FindViewById<TextView>(Resource.Id.tvMontoNacional),
                    tvNumero = view.FindViewById<TextView>(Resource.Id.tvNumero),
                    tvNumSerie = view.FindViewById<TextView>(Resource.Id.tvNumSerie),
                    tvNumSerieLbl = view.FindViewById<TextView>(Resource.Id.tvNumSerieLbl),
                    tvTasa = view.FindViewById<TextView>(Resource.Id.tvTasa),
                    tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha),
                    layDatosOtrosDoc = view.FindViewById<LinearLayout>(Resource.Id.layDatosOtrosDoc),
                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layItem),
                    layComandos = view.FindViewById<LinearLayout>(Resource.Id.layComandos),
                    layComandoBorrar = view.FindViewById<LinearLayout>(Resource.Id.layComandoBorrar),
                    imgCmdBorrar = view.FindViewById<ImageView>(Resource.Id.imgCmdBorrar)
                };
                // Captured once, right after inflation and before any bind changes it, so the
                // saved value is the layout's own label text.
                holder.TextoNumSerieLbl = holder.tvNumSerieLbl.Text;

                // Handlers read holder.Position when clicked, so a recycled row acts on the item
                // it currently shows, not the one it was created for.
                holder.layItem.Click += (sender, e) =>
                {
                    if (_listenerComandos.PuedeEditarse(holder.Position))
                    {
                        _listenerComandos.Editar(holder.Position);
                    }
                };

                holder.imgCmdBorrar.Click += (sender, e) =>
                {
                    _listenerComandos.Eliminar(holder.Position);
                };
            }

            holder.Position = position;
            view.Tag = holder;

            var item = _lista[position];

            // A null bank code shows "No Especificada"; the other text fields are assigned as they
            // come, null included.
            holder.tvEntidadBancaria.Text = item.FP.CodEntidad ?? "No Especificada";
            holder.tvFormaPago.Text = item.FP.DescFormaPago;
            holder.tvMoneda.Text = item.FP.DescMoneda;
            holder.tvMonto.Text = item.FP.Monto.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvMontoNacional.Text = item.FP.MontoNacional.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvNumero.Text = item.FP.Numero;
            holder.tvNumSerie.Text = item.FP.SerieBilletes;
            holder.tvTasa.Text = item.FP.TasaCambio.ToString("N2", CultureInfo.InvariantCulture);
            // Cleared first and filled only when Fecha is above zero, so a zero stored date leaves
            // the field empty and a recycled row does not keep an earlier date.
            holder.tvFecha.Text = "";

            if (item.FP.Fecha > 0)
            {
                holder.tvFecha.Text = item.FP.Fecha.ToDate().ToString("dd/MM/yyyy");
            }

            // Shown for every code except "EFEC", a null code included.
            holder.layDatosOtrosDoc.Visibility = ViewStates.Gone;

            if (item.FP.CodFormaPago != "EFEC")
            {
                holder.layDatosOtrosDoc.Visibility = ViewStates.Visible;
            }

            holder.tvNumSerieLbl.Text = holder.TextoNumSerieLbl;
            // Serial label and field start hidden; they show for "EFEC" in a currency other than
            // "COR", and the "CK" step further down can show them again.
            holder.tvNumSerieLbl.Visibility = ViewStates.Gone;
            holder.tvNumSerie.Visibility = ViewStates.Gone;

            if (item.FP.CodFormaPago == "EFEC" && item.FP.CodMoneda != "COR")
            {
                holder.tvNumSerieLbl.Visibility = ViewStates.Visible;
                holder.tvNumSerie.Visibility = ViewStates.Visible;
            }            

            // Hidden by default and shown only when the listener allows deletion for this
            // position.
            holder.layComandoBorrar.Visibility = ViewStates.Gone;

            if (_listenerComandos.PuedeBorrarse(position))
            {
                holder.layComandoBorrar.Visibility = ViewStates.Visible;
            }

            // The bar depends only on the delete command, since this adapter binds no other
            // command.
            holder.layComandos.Visibility = ViewStates.Visible;

            if (holder.layComandoBorrar.Visibility == ViewStates.Gone)
            {
                holder.layComandos.Visibility = ViewStates.Gone;
            }

            // Runs after the serial-number step and overrides it: for "CK" the same label and
            // field are reused to show the payment date and are always visible. The label text is
            // restored on every bind, so rows of other methods reached through reuse do not
            // carry it.
            if (item.FP.CodFormaPago == "CK")
            {
                holder.tvNumSerieLbl.Text = "Fecha Pago";
                holder.tvNumSerie.Text = "";

                if (item.FP.FechaPagoChk > 0)
                {
                    holder.tvNumSerie.Text = item.FP.FechaPagoChk.ToDate().ToString("dd/MM/yyyy");
                }

                holder.tvNumSerieLbl.Visibility = ViewStates.Visible;
                holder.tvNumSerie.Visibility = ViewStates.Visible;
            }

            return view;
        }

        /// <summary>
        /// Caches child views, the bound position and the serial label's layout text, so each bind
        /// can restore the label.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }
            public TextView tvFormaPago { get; set; }
            public TextView tvMoneda { get; set; }
            public TextView tvNumero { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvEntidadBancaria { get; set; }
            public TextView tvTasa { get; set; }
            public TextView tvMonto { get; set; }
            public TextView tvMontoNacional { get; set; }
            public TextView tvNumSerieLbl { get; set; }
            /// <summary>
            /// The tvNumSerieLbl text from the layout, saved at inflation.
            /// </summary>
            public string TextoNumSerieLbl { get; set; }
            public TextView tvNumSerie { get; set; }
            public LinearLayout layDatosOtrosDoc { get; set; }            
            public LinearLayout layItem { get; set; }
            public LinearLayout layComandos { get; set; }
            public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }
            public LinearLayout layComandoEditarDescPP { get; set; }
            public ImageView imgCmdEditarDescPP { get; set; }
        }
    }
}
