/*
 * Binds credit notes to list rows: number, issue date, status, amount, due date, concept and
 * description. Each bind reuses the row the list view hands back and looks up its views again. It
 * hides the return-number and receipt parts of the layout and paints alternating backgrounds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using MobileDataModel.DTO;

using DorraNex.BL;
using DorraNex.Utils;

namespace BraviRia.Adapters
{
    public class NotaCreditoAdapter : BaseAdapter<CCNotaCreditoDTO>
    {
        List<CCNotaCreditoDTO> _lista;
        LayoutInflater _inflater;

        public void SetLista(List<CCNotaCreditoDTO> lista)
        {
            _lista = lista;

            NotifyDataSetChanged();
        }


        public NotaCreditoAdapter(LayoutInflater inflater, List<CCNotaCreditoDTO> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override CCNotaCreditoDTO this[int position]
        {
            get { return _lista[position]; }
        }

        /// <summary>
        /// Always returns null, so the typed indexer is the only way to reach a CCNotaCreditoDTO.
        /// </summary>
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
                view = _inflater.Inflate(Resource.Layout.itemNotaCredito, parent, false);

            TextView tvNumero = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_tvNumero);
            TextView tvFecha = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_tvFecha);
            TextView tvEstado = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_tvEstado);
            TextView tvMonto = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_tvMonto);
            TextView tvFechaVence = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_tvFechaVence);
            TextView tvConcepto = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_tvConcepto);
            TextView tvDescripcion = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_tvDescripcion);
            TextView tvNumDev = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_tvNumDev);
            TextView lblRecibo = view.FindViewById<TextView>(Resource.Id.itemNotaCredito_lblRecibo);
            LinearLayout layNumDev = view.FindViewById<LinearLayout>(Resource.Id.itemNotaCredito_layNumDev);



            tvNumero.Text = _lista[position].Numero;
            // DateHelper.ToDate converts both stored dates. The issue date is shown with a
            // four-digit year and the due date with a two-digit one.
            tvFecha.Text = DateHelper.ToDate(_lista[position].Fecha).ToString("dd/MM/yyyy");
            tvEstado.Text = _lista[position].Estado;
            // N2 with the invariant culture fixes the separators whatever the device locale, so
            // 1500 shows as 1,500.00.
            tvMonto.Text = _lista[position].Monto.ToString("N2", CultureInfo.InvariantCulture);
            tvFechaVence.Text = DateHelper.ToDate(_lista[position].FechaVence).ToString("dd/MM/yy");
            tvConcepto.Text = _lista[position].Concepto;
            tvDescripcion.Text = _lista[position].Descripcion;



            // The return number, its layout and the receipt label are hidden on every bind, so
            // this list never shows them, whatever the item holds.
            tvNumDev.Visibility = ViewStates.Gone;
            lblRecibo.Visibility = ViewStates.Gone;
            layNumDev.Visibility = ViewStates.Gone;



            // Odd positions are tinted and even ones white. The color is reset on every bind for
            // recycled rows.
            view.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            return view;
        }
    }
}
