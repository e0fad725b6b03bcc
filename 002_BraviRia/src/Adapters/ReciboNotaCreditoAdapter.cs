/*
 * Binds a receipt's credit-note view models to list rows, reusing rows through a view holder kept
 * in each row's Tag. Each bind shows the note's number, issue and due dates as dd/MM/yy, the
 * amount in two-decimal invariant format, the concept and the return number. Unlike the other
 * receipt adapters, it handles no tap on the row itself. The only command is delete, which is
 * shown when the listener's PuedeBorrarse allows it and calls Eliminar with the holder's current
 * position.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using BraviRia.Fragments;
using DorraNex.Utils;
using DorraNex.ViewModel;
using System.Globalization;
using MobileDataModel.DTO;
using DorraNex.Database;

namespace BraviRia.Adapters
{
    public class ReciboNotaCreditoAdapter : BaseAdapter<ReciboNotaCreditoVM>
    {
        /// <summary>
        /// Decides whether a position may be deleted and performs the deletion.
        /// </summary>
        private IComandosReciboNC _listenerComandos;
        private List<ReciboNotaCreditoVM> _lista;
        private LayoutInflater _inflater;

        /// <summary>
        /// Replaces the list and triggers a rebind of the visible rows.
        /// </summary>
        public void SetLista(List<ReciboNotaCreditoVM> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public ReciboNotaCreditoAdapter(LayoutInflater inflater, List<ReciboNotaCreditoVM> lista, IComandosReciboNC listenerComandos)
        {
            _inflater = inflater;
            _lista = lista;
            _listenerComandos = listenerComandos;
        }

        public override int Count
        {
            get
            {
                return this._lista.Count;
            }
        }

        public override ReciboNotaCreditoVM this[int position]
        {
            get
            {
                return this._lista[position];
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return _lista[position].ToJavaObject();
        }

        /// <summary>
        /// The credit note's Id serves as the row id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return _lista[position].NC.Id;
        }

        /// <summary>
        /// Inflates and wires a row only when convertView carries no DetalleViewHolder, then
        /// rewrites every field for the item at position.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;
            var view = convertView;
            if (view != null)
                holder = view.Tag as DetalleViewHolder;

            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.cell_recibo_notacredito, parent, false);
                holder = new DetalleViewHolder
                {
                    tvNumero = view.FindViewById<TextView>(Resource.Id.tvNumero),
                    tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha),
                    tvMonto = view.FindViewById<TextView>(Resource.Id.tvMonto),
                    tvVence = view.FindViewById<TextView>(Resource.Id.tvVence),
                    tvConcepto = view.FindViewById<TextView>(Resource.Id.tvConcepto),
                    tvNumDevolucion = view.FindViewById<TextView>(Resource.Id.tvNumDevolucion),                    
                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layItem),
                    layComandos = view.FindViewById<LinearLayout>(Resource.Id.layComandos),
                    layComandoBorrar = view.FindViewById<LinearLayout>(Resource.Id.layComandoBorrar),
                    imgCmdBorrar = view.FindViewById<ImageView>(Resource.Id.imgCmdBorrar)
                };

                // Wired once per inflated row; it reads holder.Position at click time, so a
                // recycled row deletes the note it currently shows.
                holder.imgCmdBorrar.Click += (sender, e) =>
                {
                    _listenerComandos.Eliminar(holder.Position);
                };
            }

            holder.Position = position;
            view.Tag = holder;

            // Only the NC part of the view model is read when binding.
            var item = _lista[position].NC;

            var vence = item.FechaVence.ToDate();

            holder.tvNumero.Text = item.Numero;
            holder.tvFecha.Text = item.Fecha.ToDate().ToString("dd/MM/yy");
            // N2 with the invariant culture shows 1500 as "1,500.00" regardless of device locale.
            holder.tvMonto.Text = item.Monto.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvVence.Text = vence.ToString("dd/MM/yy");
            holder.tvConcepto.Text = item.Concepto;
            holder.tvNumDevolucion.Text = item.NumDevolucion; 
            
            // Hidden first so a recycled row does not keep the command of a deletable note.
            holder.layComandoBorrar.Visibility = ViewStates.Gone;

            if (_listenerComandos.PuedeBorrarse(position))
            {
                holder.layComandoBorrar.Visibility = ViewStates.Visible;
            }

            // The bar follows the delete command and is gone whenever that command is.
            holder.layComandos.Visibility = ViewStates.Visible;

            if (holder.layComandoBorrar.Visibility == ViewStates.Gone)
            {
                holder.layComandos.Visibility = ViewStates.Gone;
            }

            return view;
        }

        /// <summary>
        /// Caches the child views and the bound position, and is stored in the row's Tag so it can
        /// be reused.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }

            public TextView tvNumero { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvMonto { get; set; }
            public TextView tvVence { get; set; }
            public TextView tvConcepto { get; set; }
            public TextView tvNumDevolucion { get; set; }
            public LinearLayout layItem { get; set; }
            public LinearLayout layComandos { get; set; }
            public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }
        }
    }
}
