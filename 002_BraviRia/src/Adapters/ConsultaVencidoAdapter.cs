/*
 * Shows products with their expiring lots: each row holds a product name and a nested list of lot
 * lines with lot, expiry, order number and two day counts. The row's lot lines are rebuilt from
 * scratch on every bind, because the number of lots differs between products and a recycled row
 * may still hold another product's lines. A view holder stored in the row's Tag keeps the product
 * text and the lot container so they are not looked up again.
 */
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MobileDataModel;
using DorraNex.ViewModel;

namespace BraviRia.Adapters {
    public class ConsultaVencidoAdapter : BaseAdapter<ConsultaVencidoVM> {
        private List<ConsultaVencidoVM> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<ConsultaVencidoVM> lista) {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public ConsultaVencidoAdapter(LayoutInflater inflater, List<ConsultaVencidoVM> lista) {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count => _lista.Count;

        public override ConsultaVencidoVM this[int position] => _lista[position];

        public override Java.Lang.Object GetItem(int position) {
            // Unlike the indexer, this hands back a Java object made from the ConsultaVencidoVM
            // through ToJavaObject.
            return _lista[position].ToJavaObject<ConsultaVencidoVM>();
        }

        public override long GetItemId(int position) {
            return position;
        }


        public override View GetView(int position, View convertView, ViewGroup parent) {
            DetalleViewHolder viewHolder = null;
            // A recycled view only counts as reusable when its Tag carries a DetalleViewHolder;
            // anything else falls through to a fresh inflate.
            if (convertView != null) viewHolder = convertView.Tag as DetalleViewHolder;

            // The holder is created only together with a newly inflated row, so its references
            // always point into that row.
            if (viewHolder == null) {
                convertView = _inflater.Inflate(Resource.Layout.item_consulta_vencido, parent, false);
                viewHolder = new DetalleViewHolder {
                    tvProducto = convertView.FindViewById<TextView>(Resource.Id.tvProducto),
                    layLotes = convertView.FindViewById<LinearLayout>(Resource.Id.layLotes)
                };
            }

            viewHolder.Position = position;
            // Storing the holder in the Tag is what lets the next GetView on this view skip the
            // inflate and lookups.
            convertView.Tag = viewHolder;

            var item = _lista[position];

            // The lots are copied into a new list held by the holder, so the loop below works over
            // this copy.
            viewHolder.Lotes = new List<CVencido>(item.Lotes);
            // Clears lot lines left over from whichever product this view showed before; without
            // it lines would pile up on each reuse.
            viewHolder.layLotes.RemoveAllViews();

            for (var i = 0; i < viewHolder.Lotes.Count; i++) {
                var subItem = viewHolder.Lotes[i];
                // Each lot gets its own freshly inflated line, using the list as layout parent but
                // not attaching it, since it is added to layLotes below.
                var viewSubItem = _inflater.Inflate(Resource.Layout.item_consulta_vencido_producto, parent,
                    false);

                var tvLote = viewSubItem.FindViewById<TextView>(Resource.Id.tvLote);
                var tvVencimiento = viewSubItem.FindViewById<TextView>(Resource.Id.tvVencimiento);
                var tvPedido = viewSubItem.FindViewById<TextView>(Resource.Id.tvPedido);
                var tvDpv = viewSubItem.FindViewById<TextView>(Resource.Id.tvDpv);
                var tvDpd = viewSubItem.FindViewById<TextView>(Resource.Id.tvDpd);

                tvLote.Text = subItem.Lote;
                tvVencimiento.Text = subItem.Vence;
                tvPedido.Text = subItem.NumeroPedido;
                // Both day counts use invariant N0, e.g. 45 shows as "45" and 1200 as "1,200".
                tvDpv.Text = subItem.Dpv.ToString("N0", CultureInfo.InvariantCulture);
                tvDpd.Text = subItem.Dpd.ToString("N0", CultureInfo.InvariantCulture);

                viewHolder.layLotes.AddView(viewSubItem);
            }

            viewHolder.tvProducto.Text = item.Producto;

            return convertView;
        }

        /// <summary>
        /// Caches the row's product text and lot container and inherits Java.Lang.Object so it can
        /// be stored in a view's Tag.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object {
            public int Position { get; set; }
            public List<CVencido> Lotes { get; set; }
            public TextView tvProducto { get; set; }
            public LinearLayout layLotes { get; set; }
        }
    }
}
