/*
 * Lists invoice detail lines (product, quantity, bonus, promotion, price, tax and total) using the
 * item_pedido_detalle row layout. Rows are recycled without a holder, child views are looked up on
 * each bind, and row ids are list positions.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel;
using MobileDataModel.DTO;
using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    public class FacturaDetalleAdapter : BaseAdapter<CDetalleFactura>
    {
        List<CDetalleFactura> _lista;

        Android.Views.LayoutInflater _inflater;

        public void SetLista(List<CDetalleFactura> lista)
        {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public FacturaDetalleAdapter(Android.Views.LayoutInflater inflater, List<CDetalleFactura> lista) : base()
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count { get { return _lista.Count; } }

        public override CDetalleFactura this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No Java object is returned; the typed indexer gives the CDetalleFactura for a
            // position.
            return null;
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so they change whenever the list is reordered or replaced through
            // SetLista.
            var id = position;

            return id;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            View row = convertView;
            if (row == null)
            {
                // Inflated only when no row is given for reuse; a recycled row keeps its inflated
                // children and gets new text below.
                row = _inflater.Inflate(Resource.Layout.item_pedido_detalle, parent, false);
            }

            TextView tvDetalle = row.FindViewById<TextView>(Resource.Id.tvDetalle);
            TextView tvCant = row.FindViewById<TextView>(Resource.Id.tvCant);
            TextView tvBonif = row.FindViewById<TextView>(Resource.Id.tvBonif);
            TextView tvPromo = row.FindViewById<TextView>(Resource.Id.tvPromo);
            TextView tvPrecio = row.FindViewById<TextView>(Resource.Id.tvPrecio);
            TextView tvImpuesto = row.FindViewById<TextView>(Resource.Id.tvImpuesto);
            TextView tvTotal = row.FindViewById<TextView>(Resource.Id.tvTotal);

            CDetalleFactura fac = _lista[position];

            tvDetalle.Text = fac.NombreProducto;
            // Unlike the other adapters, these ToString calls pass no culture, so grouping and
            // decimal separators follow the device's current culture; N0 shows whole numbers and
            // N2 two decimals.
            tvCant.Text = fac.Cantidad.ToString("N0");
            tvBonif.Text = fac.Bonificado.ToString("N0");
            tvPromo.Text = fac.Promocion.ToString("N0");
            tvPrecio.Text = fac.Precio.ToString("N2");
            tvImpuesto.Text = fac.Impuesto.ToString("N2");
            tvTotal.Text = fac.Total.ToString("N2");

            return row;
        }

    }
}
