/*
 * Shows discount details per invoice in an Android list, one ListItemDescuentoFactura row per
 * DescFactura with invoice number, amount, percentage and discount. Under each invoice row, a
 * nested LinearLayout is rebuilt on every bind with one ListItemDescuentoProveedor row per
 * supplier discount. Each supplier row includes that supplier's share of the invoice amount as a
 * percentage. Outer rows are recycled through a DetalleViewHolder in the Tag, but the nested
 * supplier rows are always inflated afresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DorraNex.BL;
using DorraNex.ViewModel;
using Java.Lang;

namespace BraviRia.Adapters
{
    public class ReciboConsultaDescuentoDetalleAdapter : BaseAdapter<DescFactura>
    {
        private List<DescFactura> _lista;
        private LayoutInflater _inflater;

        public ReciboConsultaDescuentoDetalleAdapter(LayoutInflater inflater, List<DescFactura> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override DescFactura this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return _lista[position].ToJavaObject();
        }

        /// <summary>
        /// The row id is the invoice's IdFactura.
        /// </summary>
        public override long GetItemId(int position)
        {
            return _lista[position].IdFactura;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;

            var view = convertView;

            if (view != null)
            {
                holder = view.Tag as DetalleViewHolder;
            }

            // A missing or foreign Tag forces a fresh inflate, so the holder's fields always point
            // into this view.
            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.ListItemDescuentoFactura, parent, false);

                holder = new DetalleViewHolder
                {
                    tvNumFactura = view.FindViewById<TextView>(Resource.Id.txtNumFactura),
                    tvSubTotal = view.FindViewById<TextView>(Resource.Id.txtSubTotal),
                    tvPrcFacVigentes = view.FindViewById<TextView>(Resource.Id.txtPrcFacVigentes),
                    tvDescFactura = view.FindViewById<TextView>(Resource.Id.txtDescFactura),
                    layDetalleProveedores = view.FindViewById<LinearLayout>(Resource.Id.layDetalleProveedores)
                    
                };
            }

            

            holder.Position = position;

            view.Tag = holder;

            var item = _lista[position];

            holder.tvNumFactura.Text = item.NumFactura;
            holder.tvSubTotal.Text = item.MontoFact.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvPrcFacVigentes.Text = item.PorcMtoTotal.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvDescFactura.Text = item.MontoDescPP.ToString("N2", CultureInfo.InvariantCulture);
            

            // The holder keeps the supplier list for the current bind. The loop reads its Count,
            // so DescuentosProveedor must be non-null.
            holder.DescProveedores = item.DescuentosProveedor;
            // Clearing first matters because a recycled row still holds the previous invoice's
            // supplier rows. Without it, those rows would pile up beneath the new ones.
            holder.layDetalleProveedores.RemoveAllViews();
            for (var i =0; i<holder.DescProveedores.Count; i++)
            {
                var descProveedor = holder.DescProveedores[i];
                // Inflated against the list's parent with attachToRoot false, then added to the
                // nested layout by hand. Nothing is recycled at this level, so the work on each
                // bind grows with the number of suppliers.
                var viewItem = _inflater.Inflate(Resource.Layout.ListItemDescuentoProveedor, parent, false);
                var tvCodProv = viewItem.FindViewById<TextView>(Resource.Id.txtProveedor);
                var tvMtoFacProv = viewItem.FindViewById<TextView>(Resource.Id.txtMtoFacProv);
                var tvPrcFactProvProporcional = viewItem.FindViewById<TextView>(Resource.Id.txtPrcFactProvProporcional);
                var tvMtoAplDescProv = viewItem.FindViewById<TextView>(Resource.Id.txtMtoAplDescProv);
                var tvPrcDescProv = viewItem.FindViewById<TextView>(Resource.Id.txtPrcDescProv);
                var tvMtoDescProv = viewItem.FindViewById<TextView>(Resource.Id.txtMtoDescProv);

                tvCodProv.Text = descProveedor.CodProveedor;
                tvMtoFacProv.Text = descProveedor.MontoFactProv.ToString("N2", CultureInfo.InvariantCulture);
                // Gives the supplier's share of the invoice in percent. A supplier invoiced 250
                // out of a MontoFact of 1000 gives 250 / 1000 * 100 = 25, shown as "25.00".
                var prc = (descProveedor.MontoFactProv / item.MontoFact) * 100;
                tvPrcFactProvProporcional.Text = prc.ToString("N2", CultureInfo.InvariantCulture);
                tvMtoAplDescProv.Text = descProveedor.MtoAplicable.ToString("N2", CultureInfo.InvariantCulture);
                tvPrcDescProv.Text = descProveedor.PorcDescPP.ToString("N2", CultureInfo.InvariantCulture);
                tvMtoDescProv.Text = descProveedor.MontoDescPPProv.ToString("N2", CultureInfo.InvariantCulture);
                holder.layDetalleProveedores.AddView(viewItem);
            }                        

            // Odd positions get the shaded colour and even positions get white, applied to the
            // outer invoice row.
            view.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            return view;
        }

        /// <summary>
        /// Caches the outer row's views between binds. DescProveedores only mirrors the list bound
        /// most recently.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }

            public TextView tvNumFactura { get; set; }
            public TextView tvSubTotal { get; set; }
            public TextView tvPrcFacVigentes { get; set; }
            public TextView tvDescFactura { get; set; }
            public LinearLayout layDetalleProveedores { get; set; }
            public List<DescProveedor> DescProveedores { get; set; }
        }
    }
}
