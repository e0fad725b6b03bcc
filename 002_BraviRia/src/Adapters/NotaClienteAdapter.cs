/*
 * Binds customer notes to list rows, showing the date, concept description, author and note text.
 * A row supplied by the list view is reused, but its four TextViews are looked up again on every
 * bind. Rows alternate between two background colors.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MobileDataModel.DTO;


using DorraNex.Utils;


namespace BraviRia.Adapters
{
    public class NotaClienteAdapter : BaseAdapter<NotaClienteDTO>
    {
        List<NotaClienteDTO> _lista;
        LayoutInflater _inflater;

        public void SetLista(List<NotaClienteDTO> lista)
        {
            _lista = lista;

            NotifyDataSetChanged();
        }


        public NotaClienteAdapter(LayoutInflater inflater, List<NotaClienteDTO> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }


        /// <summary>
        /// Count and the indexer read the list directly, so the constructor and SetLista must
        /// supply a non-null list.
        /// </summary>
        public override int Count
        {
            get { return _lista.Count; }
        }

        public override NotaClienteDTO this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
                view = _inflater.Inflate(Resource.Layout.itemNotaCliente, parent, false);

            TextView tvFecha = view.FindViewById<TextView>(Resource.Id.itemNotaCliente_tvFecha);
            TextView tvConcepto = view.FindViewById<TextView>(Resource.Id.itemNotaCliente_tvConcepto);
            TextView tvUsuario = view.FindViewById<TextView>(Resource.Id.itemNotaCliente_tvUsuario);
            TextView tvNota = view.FindViewById<TextView>(Resource.Id.itemNotaCliente_tvNota);



            // Fecha is formatted directly with a four-digit year, with no DateHelper conversion.
            tvFecha.Text = _lista[position].Fecha.ToString("dd/MM/yyyy");
            tvConcepto.Text = _lista[position].DescConcepto;
            tvUsuario.Text = _lista[position].RegistradaPor;
            tvNota.Text = _lista[position].Nota;

            // Odd positions get the tinted color and even ones white. The color is set on every
            // bind so a recycled row never keeps a stale shade.
            view.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            return view;
        }
    }
}
