/*
 * Shows a product's price tiers in an Android list, one ListItemProductoPrecio row per
 * ProductoPrecioVM with the tier description, minimum and maximum quantities and the price.
 * Numbers are formatted with the invariant culture, so separators do not follow the device locale.
 * SetLista swaps the backing list and triggers a redraw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Views;
using DorraNex.ViewModel;
using Color = Android.Graphics.Color;
using Android.Widget;

namespace BraviRia.Adapters
{
    public class ProductoPrecioAdapter : BaseAdapter<ProductoPrecioVM>
    {
        private List<ProductoPrecioVM> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<ProductoPrecioVM> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public ProductoPrecioAdapter(LayoutInflater inflater, List<ProductoPrecioVM> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override ProductoPrecioVM this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// The row id is the tier's TipoPrecioID rather than the position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return _lista[position].ProductoPrecio.TipoPrecioID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _inflater.Inflate(Resource.Layout.ListItemProductoPrecio, parent, false);

            var tvDescripcionPrecio = view.FindViewById<TextView>(Resource.Id.tvDescripcionPrecio);
            var tvCantidadMinima = view.FindViewById<TextView>(Resource.Id.tvCantidadMinima);
            var tvCantidadMaxima = view.FindViewById<TextView>(Resource.Id.tvCantidadMaxima);
            var tvPrecio = view.FindViewById<TextView>(Resource.Id.tvPrecio);

            tvDescripcionPrecio.Text = _lista[position].TipoPrecio;
            // N0 with the invariant culture groups thousands with commas and drops decimals, so
            // 1500 becomes "1,500".
            tvCantidadMinima.Text = _lista[position].ProductoPrecio.Minimo.ToString("N0", CultureInfo.InvariantCulture);
            // A null Maximo marks a tier with no upper bound and is shown as a dash.
            tvCantidadMaxima.Text = !_lista[position].ProductoPrecio.Maximo.HasValue ? "-" : _lista[position].ProductoPrecio.Maximo.Value.ToString("N0", CultureInfo.InvariantCulture);
            // N2 keeps two decimals, so 12.5 is shown as "12.50".
            tvPrecio.Text = _lista[position].ProductoPrecio.Precio.ToString("N2", CultureInfo.InvariantCulture);

            // Odd positions get the shaded colour and even positions get white, which makes the
            // rows alternate.
            view.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            return view;
        }
    }
}
