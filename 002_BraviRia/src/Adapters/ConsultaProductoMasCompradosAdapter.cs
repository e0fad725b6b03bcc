/*
 * Shows a list of most-bought products as rows of code, name and quantity, with alternating row
 * backgrounds. The list is given at construction or replaced through SetLista, which redraws.
 * GetView fills a recycled or newly inflated row and recolors it from its position.
 */
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel;

namespace BraviRia.Adapters {
    public class ConsultaProductoMasCompradosAdapter : BaseAdapter<CCProductoMasComprado> {
        private List<CCProductoMasComprado> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<CCProductoMasComprado> lista) {
            _lista = lista;
            // Tells the list view to rebuild its rows from the new list.
            this.NotifyDataSetChanged();
        }

        public ConsultaProductoMasCompradosAdapter(LayoutInflater inflater, List<CCProductoMasComprado> lista) {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count => _lista.Count;

        public override CCProductoMasComprado this[int position] => _lista[position];

        public override Java.Lang.Object GetItem(int position) {
            // Returns null for every position; the typed indexer gives the CCProductoMasComprado.
            return null;
        }

        public override long GetItemId(int position) {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            var view = convertView ?? _inflater.Inflate(Resource.Layout.item_consulta_producto_mas_comprado, parent, false);

            var tvCodigo = view.FindViewById<TextView>(Resource.Id.tvCodigo);
            var tvNombreProducto = view.FindViewById<TextView>(Resource.Id.tvNombre);
            var tvCantidad = view.FindViewById<TextView>(Resource.Id.tvCant);

            tvCodigo.Text = _lista[position].Codigo;
            tvNombreProducto.Text = _lista[position].Nombre;
            // N0 with the invariant culture rounds to a whole number with comma grouping, e.g.
            // 1500 becomes "1,500".
            tvCantidad.Text = _lista[position].Cantidad.ToString("N0", CultureInfo.InvariantCulture);

            // Odd positions take the tinted color and even ones white, so position 0 is white and
            // 1 is tinted. The color is set on every bind because a recycled row would otherwise
            // keep the color of its previous position.
            view.SetBackgroundColor(position % 2 == 1 ?
                Color.ParseColor("#dbe2ea") :
                Color.ParseColor("#FFFFFF"));

            return view;
        }
    }

}
