/*
 * Shows printer names, one string per row, with alternating background colors. GetView reuses any
 * given convertView, finds the text view again and sets the name. GetItem returns null and ids
 * equal positions, so callers read names through the indexer and selections map back to list
 * indexes.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using System;
using System.Collections.Generic;

namespace BraviRia.Adapters
{
    public class PrintersAdapter : BaseAdapter<string>
    {
        private List<string> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<string> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public PrintersAdapter(LayoutInflater inflater, List<string> lista)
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

        public override string this[int position]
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
            // The id is the index itself, so it carries no meaning beyond the slot in the current
            // list.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _inflater.Inflate(Resource.Layout.listitem_printers, parent, false);

            //vas a buscar los Id de la vista item de la lista
            var tv = view.FindViewById<TextView>(Resource.Id.label_detalle_config_printer_name);

            //Asignación y conversion de tipos
            tv.Text = _lista[position];

            // Odd positions get #dbe2ea and even ones #FFFFFF, so position 3 is tinted and
            // position 4 is not. The color is set on every bind because a recycled row keeps its
            // old one.
            view.SetBackgroundColor(position % 2 == 1 ? Android.Graphics.Color.ParseColor("#dbe2ea") : Android.Graphics.Color.ParseColor("#FFFFFF"));
            return view;
        }
    }
}
