/*
 * Lists ProductoBonificacionDTO entries with product code, quantity and bonus quantity, in
 * alternately colored rows. GetView reuses any given convertView and looks up the three text views
 * on each call. GetItem returns null, so items are read through the indexer. The row id is the
 * entry's objBonificacionID.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using MobileDataModel.DTO;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BraviRia.Adapters
{

    public class ProductoBonificacionAdapter : BaseAdapter<ProductoBonificacionDTO>
    {
        private List<ProductoBonificacionDTO> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<ProductoBonificacionDTO> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public ProductoBonificacionAdapter(LayoutInflater inflater, List<ProductoBonificacionDTO> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get
            {
                return this._lista.Count;
            }
        }

        public override ProductoBonificacionDTO this[int position]
        {
            get
            {
                return this._lista[position];
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // Taken from the DTO, so ids stay tied to the entry rather than its position.
            return this._lista[position].objBonificacionID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _inflater.Inflate(Resource.Layout.listitem_ventas_producto_bonif, parent, false);

            //vas a buscar los Id de la vista item de la lista
            var tv = view.FindViewById<TextView>(Resource.Id.label_codigo_producto_bonif);
            var tc = view.FindViewById<TextView>(Resource.Id.label_cantidad_producto_bonif);
            var tb = view.FindViewById<TextView>(Resource.Id.label_bonificacion_producto_bonif);

            //Asignación y conversion de tipos
            tv.Text = _lista[position].Codigo;
            // Whole numbers with invariant comma grouping, so 2500 shows as "2,500".
            tc.Text = _lista[position].Cantidad.ToString("N0", CultureInfo.InvariantCulture);
            tb.Text = _lista[position].Bonificacion.ToString("N0", CultureInfo.InvariantCulture);

            // Odd positions get #dbe2ea and even ones #FFFFFF. It is set on every bind since
            // recycled rows keep their previous color.
            view.SetBackgroundColor(position % 2 == 1 ? Android.Graphics.Color.ParseColor("#dbe2ea") : Android.Graphics.Color.ParseColor("#FFFFFF"));
            return view;
        }
    }
}
