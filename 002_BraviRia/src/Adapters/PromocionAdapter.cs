/*
 * Lists promotions in an Android list, showing each PromocionDTO's trimmed code and description in
 * a ListItemPromocion row. Rows alternate between two shades by position. The row at index Current
 * is painted a third, highlight colour that overrides the alternation.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using DorraNex.ViewModel;
using Color = Android.Graphics.Color;
using Android.Widget;
using MobileDataModel.DTO;

namespace BraviRia.Adapters
{
    public class PromocionAdapter : BaseAdapter<PromocionDTO>
    {
        private List<PromocionDTO> _lista;
        private LayoutInflater _inflater;

        /// <summary>
        /// Index of the highlighted row. It defaults to 0, so the first row is highlighted until
        /// this is changed. Setting it does not redraw, so callers need NotifyDataSetChanged for
        /// the change to show.
        /// </summary>
        public int Current { get; set; }

        public void SetLista(List<PromocionDTO> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public PromocionAdapter(LayoutInflater inflater, List<PromocionDTO> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override PromocionDTO this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return _lista[position].Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _inflater.Inflate(Resource.Layout.ListItemPromocion, parent, false);

            var tvCodigo = view.FindViewById<TextView>(Resource.Id.tvDescLote);
            var tvDescripcion = view.FindViewById<TextView>(Resource.Id.txtPrecio);

            tvCodigo.Text = _lista[position].Codigo.Trim();
            tvDescripcion.Text = _lista[position].Descripcion.Trim();

            view.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            // Applied after the alternating colour so the highlight wins. A recycled row that was
            // highlighted earlier is repainted by the line above.
            if (Current == position)
            {
                view.SetBackgroundColor(Color.ParseColor("#a4d4ff"));
            }

            return view;
        }
    }
}
