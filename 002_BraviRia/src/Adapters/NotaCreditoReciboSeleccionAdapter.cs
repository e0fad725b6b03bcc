/*
 * Binds NotaCreditoVM items to the rows of a credit-note selection list, reading every shown field
 * from each view model's NC credit note. A supplied row is reused, but its views are looked up on
 * every bind. No background color or red highlighting is applied.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using MobileDataModel.DTO;

using DorraNex;
using DorraNex.ViewModel;
using DorraNex.Utils;

namespace BraviRia.Adapters
{
    public class NotaCreditoReciboSeleccionAdapter : BaseAdapter<NotaCreditoVM>
    {
        List<NotaCreditoVM> _lista;
        LayoutInflater _inflater;

        public void SetLista(List<NotaCreditoVM> lista)
        {
            _lista = lista;

            NotifyDataSetChanged();
        }

        public NotaCreditoReciboSeleccionAdapter(LayoutInflater inflater, List<NotaCreditoVM> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override NotaCreditoVM this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// The position is used as the id, so ids change when SetLista replaces or reorders the
        /// list.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
                view = _inflater.Inflate(Resource.Layout.itemNotaCreditoSeleccion, parent, false);

            // The ids share the itemSeleccion_ prefix with the debit-note selection layout.
            TextView tvNumero = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvNumero);
            TextView tvFechaEmision = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvEmision);
            TextView tvMonto = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvMonto);
            TextView tvFecha = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvFecha);
            TextView tvDias = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvDias);
            TextView tvConcepto = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvConcepto);
            TextView tvDevolucion = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvDevolucion);
            TextView tvDescripcion = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvDescripcion);

            // Only item.NC is read, so every view model in the list needs its NC set.
            var item = _lista[position];
            CCNotaCreditoDTO calc = item.NC;
            // The due date is converted once and shown in tvFecha. The issue date goes to
            // tvFechaEmision. Both use two-digit years.
            DateTime vencimiento = DateHelper.ToDate(calc.FechaVence);



            tvNumero.Text = calc.Numero;
            tvFechaEmision.Text = DateHelper.ToDate(calc.Fecha).ToString("dd/MM/yy");
            tvMonto.Text = calc.Monto.ToString("N2", CultureInfo.InvariantCulture);
            tvFecha.Text = vencimiento.ToString("dd/MM/yy");
            tvConcepto.Text = calc.Concepto;
            tvDescripcion.Text = calc.Descripcion;
            tvDevolucion.Text = calc.NumDevolucion;

            return view;
        }
    }
}
