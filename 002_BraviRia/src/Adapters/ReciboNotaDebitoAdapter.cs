/*
 * Shows the debit notes of a receipt as list rows: the note number, issue and due dates, amount,
 * balance, days overdue, interest and amount to pay. Each row inflates its layout once and keeps a
 * view holder on the view's Tag, so recycled rows only have their texts, colors and visibility
 * reset. Taps are passed to the IComandosReciboND listener by row position. The listener also
 * decides, per position, whether a row can be edited or deleted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel;
using BraviRia.Fragments;
using DorraNex;
using DorraNex.Database;
using DorraNex.Utils;
using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    /// <summary>
    /// List adapter over ReciboNotaDebitoVM items; the list it holds is the one rows are read from,
    /// until SetLista replaces it.
    /// </summary>
    public class ReciboNotaDebitoAdapter : BaseAdapter<ReciboNotaDebitoVM>
    {
        IComandosReciboND _listenerComandos;
        List<ReciboNotaDebitoVM> _lista;
        LayoutInflater _inflater;
        
		/// <summary>
		/// Replaces the backing list and asks the list view to rebind every visible row; positions
		/// passed to the listener afterwards refer to the new list.
		/// </summary>
		public void SetLista(List<ReciboNotaDebitoVM> lista) 
        {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public ReciboNotaDebitoAdapter(LayoutInflater inflater, List<ReciboNotaDebitoVM> lista, IComandosReciboND listenerComandos)
        {
            _inflater = inflater;
            _lista = lista;
            _listenerComandos = listenerComandos;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override ReciboNotaDebitoVM this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return _lista[position].ToJavaObject();
        }

        /// <summary>
        /// The row id is the debit note's own Id, not the position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return _lista[position].ND.Id;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;
            var view = convertView;
            if (view != null)
                holder = view.Tag as DetalleViewHolder;

            // A null holder means either no view to recycle or a view without this holder type on
            // its Tag, so the row is inflated from scratch.
            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.list_recibo_nd_item, parent, false);
                holder = new DetalleViewHolder
                {
                    tvNumero = view.FindViewById<TextView>(Resource.Id.tvNumero),
                    tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha),
                    tvMonto = view.FindViewById<TextView>(Resource.Id.tvMonto),
                    tvVence = view.FindViewById<TextView>(Resource.Id.tvVence),
                    tvDias = view.FindViewById<TextView>(Resource.Id.tvDiasVenc),
                    tvSaldo = view.FindViewById<TextView>(Resource.Id.tvSaldo),
                    tvInteres = view.FindViewById<TextView>(Resource.Id.tvInteres),
                    tvPago = view.FindViewById<TextView>(Resource.Id.tvPago),
                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layItem),
					layComandos = view.FindViewById <LinearLayout>(Resource.Id.layComandos),
					layComandoBorrar = view.FindViewById<LinearLayout>(Resource.Id.layComandoBorrar),
					imgCmdBorrar = view.FindViewById<ImageView>(Resource.Id.imgCmdBorrar)
                };
                // Handlers are attached only when the row is first created and read
                // holder.Position when the tap happens. A recycled row therefore acts on the item
                // it currently shows, not on the one it was built for.
                holder.layItem.Click += (s, e) =>
                {
                    if (_listenerComandos.PuedeEditarse(holder.Position))
                    {
                        _listenerComandos.Editar(holder.Position);
                    }
                };

				holder.imgCmdBorrar.Click += (s, e) => {
					_listenerComandos.Eliminar(holder.Position);
				};
            }
            // Position must be refreshed on every bind, including recycled rows, for the click
            // handlers above to target the right item.
            holder.Position = position;
            view.Tag = holder;


            SccReciboDetND detail = _lista[position].ND;
			DateTime vence = detail.FechaVence.ToDate();
			DateTime hoy = DateTime.Now.Date;
			// Days overdue stay 0 unless the due date is strictly before today. Due 10/03 with
			// today 15/03 gives 5; due today gives 0.
			int dias = 0;
			if (vence < hoy) 
			{
				dias = (hoy.Subtract(vence)).Days;
			}
			holder.tvNumero.Text = detail.Numero;

            holder.tvFecha.Text = detail.Fecha.ToDate().ToString("dd/MM/yyyy");
            holder.tvMonto.Text = detail.MontoND.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvVence.Text = vence.ToString("dd/MM/yyyy");
            holder.tvSaldo.Text = detail.SaldoND.ToString("N2", CultureInfo.InvariantCulture);
			holder.tvDias.Text = dias.ToString("N0", CultureInfo.InvariantCulture);
			// Overdue counts are shown in red; otherwise the color is copied from tvVence, so a
			// recycled row that was red goes back to the normal color.
			if (dias > 0) {
				holder.tvDias.SetTextColor(Color.Red);
			} else {
				holder.tvDias.SetTextColor(holder.tvVence.TextColors);
			}
			holder.tvInteres.Text = detail.MontoInteres.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvPago.Text = detail.MontoPagar.ToString("N2", CultureInfo.InvariantCulture);


            // Visibility is set on every bind so a recycled row never keeps the delete button of
            // the item it showed before.
            holder.layComandoBorrar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeBorrarse(position))
            {
                holder.layComandoBorrar.Visibility = ViewStates.Visible;
            }

			// The commands strip holds only the delete command here, so it is hidden whenever
			// delete is hidden.
			if (holder.layComandoBorrar.Visibility == ViewStates.Gone) {
				holder.layComandos.Visibility = ViewStates.Gone;
			} else {
				holder.layComandos.Visibility = ViewStates.Visible;
			}

            return view;
        }


        /// <summary>
        /// Holds the row's views and the position it currently shows; it extends Java.Lang.Object
        /// so it can be stored in the Android view's Tag.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }
            public TextView tvNumero { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvMonto { get; set; }
            public TextView tvVence { get; set; }
            public TextView tvDias { get; set; }
            public TextView tvSaldo { get; set; }
            public TextView tvInteres { get; set; }
            public TextView tvPago { get; set; }

            public LinearLayout layItem { get; set; }
			public LinearLayout layComandos { get; set; }
			public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }
        }
    }

}
