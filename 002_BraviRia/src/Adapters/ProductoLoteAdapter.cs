/*
 * Feeds an Android list of lots, inflating ListItemProductoLote rows that show each lot's trimmed
 * number and its expiry date as day/month/year. The list is held by reference. SetLista swaps it
 * and calls NotifyDataSetChanged so the list view re-reads Count and redraws. Rows alternate
 * between two background shades by position parity.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using MobileDataModel.DTO;
using DorraNex.Utils;

namespace BraviRia.Adapters
{
    public class ProductoLoteAdapter : BaseAdapter<LoteDTO>
    {
        private List<LoteDTO> _lista;
        private LayoutInflater _inflater;

        /// <summary>
        /// Replaces the backing list. Without the notify call the view would keep drawing rows from
        /// the old list and count.
        /// </summary>
        public void SetLista(List<LoteDTO> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public ProductoLoteAdapter(LayoutInflater inflater, List<LoteDTO> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override LoteDTO this[int position]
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

        /// <summary>
        /// Reuses convertView when one is given and looks up both text views on every bind, so a
        /// recycled row is fully overwritten. NumeroLote must be non-null for Trim to succeed.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _inflater.Inflate(Resource.Layout.ListItemProductoLote, parent, false);

            var tvNumLote = view.FindViewById<TextView>(Resource.Id.tvNumLote);
            var tvFechaVencLote = view.FindViewById<TextView>(Resource.Id.tvFechaVencLote);

            tvNumLote.Text = _lista[position].NumeroLote.Trim();
            tvFechaVencLote.Text = _lista[position].FechaVencimiento.ToDate().ToString("dd/MM/yyyy");

            view.SetBackgroundColor(position % 2 == 1 ? Android.Graphics.Color.ParseColor("#dbe2ea") : Android.Graphics.Color.ParseColor("#FFFFFF"));

            return view;
        }
    }
}
