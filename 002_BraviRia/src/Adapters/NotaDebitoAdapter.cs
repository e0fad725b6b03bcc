/*
 * Binds debit notes to list rows, showing the number, dates, status, amount, balance, paid amount,
 * days, concept and description. The days figure is taken directly from the DTO's Dias and turns
 * red when it is positive. Rows alternate between two background colors.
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

using DorraNex;
using DorraNex.BL;
using DorraNex.Utils;

namespace BraviRia.Adapters
{
    public class NotaDebitoAdapter : BaseAdapter<CCNotaDebitoDTO>
    {
        List<CCNotaDebitoDTO> _lista;
        LayoutInflater _inflater;

        public void SetLista(List<CCNotaDebitoDTO> lista)
        {
            _lista = lista;

            NotifyDataSetChanged();
        }


        public NotaDebitoAdapter(LayoutInflater inflater, List<CCNotaDebitoDTO> lista)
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

        public override CCNotaDebitoDTO this[int position]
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
                view = _inflater.Inflate(Resource.Layout.itemNotaDebito, parent, false);
            
            // A supplied row is reused, but all ten TextViews are looked up again on every bind.
            TextView tvNumero = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvNumero);
            TextView tvFecha = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvFecha);
            TextView tvEstado = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvEstado);
            TextView tvMonto = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvMonto);
            TextView tvSaldo = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvSaldo);
            TextView tvFechaVence = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvFechaVence);
            TextView tvDias = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvDias);
            TextView tvAbonado = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvAbonado);
            TextView tvConcepto = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvConcepto);
            TextView tvDescripcion = view.FindViewById<TextView>(Resource.Id.itemNotaDebito_tvDescripcion);
            


            tvNumero.Text = _lista[position].Numero;
            tvFecha.Text = DateHelper.ToDate(_lista[position].Fecha).ToString("dd/MM/yyyy");
            tvEstado.Text = _lista[position].Estado;
            tvMonto.Text = _lista[position].Monto.ToString("N2", CultureInfo.InvariantCulture);
            tvSaldo.Text = _lista[position].Saldo.ToString("N2", CultureInfo.InvariantCulture);
            tvFechaVence.Text = DateHelper.ToDate(_lista[position].FechaVence).ToString("dd/MM/yy");
            // Dias is shown with N0 and the invariant culture, so 1234 appears as 1,234.
            tvDias.Text = _lista[position].Dias.ToString("N0", CultureInfo.InvariantCulture);

            // The color is set in both branches because a recycled row may still carry red from an
            // earlier item. Zero or negative days take tvFechaVence's colors.
            if (_lista[position].Dias > 0)
                tvDias.SetTextColor(Android.Graphics.Color.Red);
            else
                tvDias.SetTextColor(tvFechaVence.TextColors);

            tvAbonado.Text = _lista[position].MontoAbonado.ToString("N2", CultureInfo.InvariantCulture);
            tvConcepto.Text = _lista[position].Concepto;
            tvDescripcion.Text = _lista[position].Descripcion;
            


            // Odd positions are tinted and even ones white. The color is reset on every bind so
            // recycled rows match their new position.
            view.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            return view;
        }
    }
}
