/*
 * Shows one row per return lot with its number, expiry date, dispatched quantity and returned
 * quantity, and reuses recycled rows through a holder stored in the view tag. SetLista swaps the
 * list by reference and triggers a redraw, and each row id is the lot's local id.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    public class DevolucionDetalleLoteAdapter : BaseAdapter<DevolucionDetalleLoteVM>
    {
        List<DevolucionDetalleLoteVM> _lista;

        Android.Views.LayoutInflater _inflater;

        public void SetLista(List<DevolucionDetalleLoteVM> lista)
        {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public DevolucionDetalleLoteAdapter(Android.Views.LayoutInflater inflater, List<DevolucionDetalleLoteVM> lista) : base()
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count { get { return _lista.Count; } }

        public override DevolucionDetalleLoteVM this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return _lista[position].ToJavaObject();
        }

        public override long GetItemId(int position)
        {
            // Row ids come from Lote.IdLocal, so they stay distinct only if no two lots in the
            // list share a local id.
            var id = _lista[position].Lote.IdLocal;

            return id;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            DetalleViewHolder holder = null;
            View row = convertView;

            if (row != null)
            {
                //Si el view ya tiene un adapter se reutliza el view
                holder = row.Tag as DetalleViewHolder;
            }

            // A recycled row without a DetalleViewHolder tag is inflated again, as if no row had
            // been given.
            if (holder == null)
            {
                //Crear el tag de nuevo
                row = _inflater.Inflate(Resource.Layout.item_devolucion_detalle_lotes, parent, false);
                holder = new DetalleViewHolder
                {
                    tvLote = row.FindViewById<TextView>(Resource.Id.tvLote),
                    tvFecha = row.FindViewById<TextView>(Resource.Id.tvFecha),
                    tvDespachado = row.FindViewById<TextView>(Resource.Id.tvDespachado),
                    tvDevolver = row.FindViewById<TextView>(Resource.Id.tvDevolver),

                    imgBorrarLote = row.FindViewById<ImageView>(Resource.Id.imgBorrarLote)
                };

                // The four text views share one handler, attached only when the row is first
                // inflated, so recycling never adds duplicate subscriptions.
                holder.tvLote.Click += this.TvLote_Click;
                holder.tvFecha.Click += this.TvLote_Click;
                holder.tvDespachado.Click += this.TvLote_Click;
                holder.tvDevolver.Click += this.TvLote_Click;
            }

            //Nueva posicion en el holder
            holder.Position = position;

            //Asignar el holder al View
            row.Tag = holder;


            var item = _lista[position];

            holder.tvLote.Text = item.Lote.NumeroLote;
            // The expiry date is first converted by DateHelper.ToDate and then printed with a
            // four-digit year.
            holder.tvFecha.Text = DorraNex.Utils.DateHelper.ToDate(item.Lote.FechaVencimiento).ToString("dd/MM/yyyy");
            holder.tvDespachado.Text = item.Lote.CantidadDespachada.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvDevolver.Text = item.Lote.CantidadDevuelta.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);


            return row;
        }

        private void TvLote_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Stored in row.Tag so lookups happen once per inflated row; Position is overwritten on
        /// every bind.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }

            public TextView tvLote { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvDespachado { get; set; }
            public TextView tvDevolver { get; set; }
            public ImageView imgBorrarLote { get; set; }
        }
    }
}
