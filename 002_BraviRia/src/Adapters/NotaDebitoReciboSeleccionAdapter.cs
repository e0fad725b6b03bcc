/*
 * Binds NotaDebitoVM items to the rows of a debit-note selection list, using each view model's ND
 * debit note. GetView does not use a stored day count. It works out how many days the note is past
 * due from its due date and today's date, shows that number, and paints it red when it is
 * positive. The receipt label and value are hidden on every bind.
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
    public class NotaDebitoReciboSeleccionAdapter : BaseAdapter<NotaDebitoVM>
    {
        List<NotaDebitoVM> _lista;
        LayoutInflater _inflater;

        public void SetLista(List<NotaDebitoVM> lista)
        {
            _lista = lista;

            NotifyDataSetChanged();
        }

        public NotaDebitoReciboSeleccionAdapter(LayoutInflater inflater, List<NotaDebitoVM> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override NotaDebitoVM this[int position]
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
                view = _inflater.Inflate(Resource.Layout.itemNotaDebitoSeleccion, parent, false);
            
            // Views are looked up on every bind. The ids share the itemSeleccion_ prefix with the
            // credit-note selection layout.
            TextView tvNumero = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvNumero);
            TextView tvEstado = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvEstado);
            TextView tvFechaEmision = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvEmision);
            TextView tvMonto = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvMonto);
            TextView tvFecha = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvFecha);
            TextView tvDias = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvDias);
            TextView tvSaldo = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvSaldo);
            TextView tvAbono = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvAbonado);
            TextView tvConcepto = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvConcepto);
            TextView tvRecibo = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvRecibo);
            TextView tvDescripcion = view.FindViewById<TextView>(Resource.Id.itemSeleccion_tvDescripcion);
            TextView lblRecibo = view.FindViewById<TextView>(Resource.Id.itemSeleccion_lblRecibo);

            var item = _lista[position];
            CCNotaDebitoDTO calc = item.ND;
            DateTime vencimiento = DateHelper.ToDate(calc.FechaVence);
            // Only the date part of now is used, so the count steps up at midnight rather than
            // partway through the day.
            DateTime hoy = DateTime.Now.Date;

            // The count stays 0 when the due date is today or later. Otherwise it is the whole-day
            // difference, so a note due on the 1st shows 4 on the 5th.
            int dias = 0;
            if (vencimiento < hoy)
                dias = (hoy - vencimiento).Days;



            tvNumero.Text = calc.Numero;
            tvEstado.Text = calc.Estado;
            // Both dates here are shown with four-digit years.
            tvFechaEmision.Text = DateHelper.ToDate(calc.Fecha).ToString("dd/MM/yyyy");
            tvMonto.Text = calc.Monto.ToString("N2", CultureInfo.InvariantCulture);
            tvFecha.Text = vencimiento.ToString("dd/MM/yyyy");
            tvSaldo.Text = calc.Saldo.ToString("N2", CultureInfo.InvariantCulture);
            tvDias.Text = dias.ToString("N0", CultureInfo.InvariantCulture);
            // Both branches set a color so a recycled row does not keep the red from a previous
            // note.
            if (dias > 0)
                tvDias.SetTextColor(Android.Graphics.Color.Red);
            else
                tvDias.SetTextColor(tvFecha.TextColors);

            tvAbono.Text = calc.MontoAbonado.ToString("N2", CultureInfo.InvariantCulture); 
            tvConcepto.Text = calc.Concepto;
            tvDescripcion.Text = calc.Descripcion;


            // The receipt value and label are hidden on every bind, whatever the view model holds.
            tvRecibo.Visibility = ViewStates.Gone;
            lblRecibo.Visibility = ViewStates.Gone;


            


            return view;
        }
    }
}
