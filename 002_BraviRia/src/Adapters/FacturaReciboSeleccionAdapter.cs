/*
 * Binds FacturaVM items to the rows of an invoice selection list, one invoice per row. GetView
 * reuses a recycled row when it carries a DetalleViewHolder in its Tag, and fills the text fields
 * from the item's FacturaDTO and from the view model's branch name, MtoMora and SaldoTotal. It
 * also turns the due date and the DescPP date red once they have passed. SetLista swaps in a whole
 * new list and tells the list view to redraw.
 */
using System;
using System.Collections.Generic;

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
using DorraNex.BL;
using DorraNex.Utils;
using System.Globalization;

namespace BraviRia.Adapters
{
    public class FacturaReciboSeleccionAdapter : BaseAdapter<FacturaVM>
    {
        /// <summary>
        /// Count, the indexer and GetView all read this list, so it must not be null while the
        /// adapter is attached.
        /// </summary>
        List<FacturaVM> _lista;
        LayoutInflater _inflater;

        public void SetLista(List<FacturaVM> lista)
        {
            _lista = lista;

            NotifyDataSetChanged();
        }

        /// <summary>
        /// The list is kept by reference. Later edits to it show up on the next redraw, and
        /// SetLista is the way to swap it and trigger one.
        /// </summary>
        public FacturaReciboSeleccionAdapter(LayoutInflater inflater, List<FacturaVM> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override FacturaVM this[int position]
        {
            get { return _lista[position]; }
        }

        /// <summary>
        /// Always returns null, so callers reach a FacturaVM through the typed indexer instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// The position is used as the id, so ids are not stable when the list is replaced or
        /// reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;

            View row = convertView;

            // A recycled row carries its holder in Tag. If it has none, or the Tag is not a
            // DetalleViewHolder, a fresh row is inflated below and the recycled one is not used.
            if (row != null)
                holder = row.Tag as DetalleViewHolder;

            if (holder == null)
            {
                // attachToRoot is false because the list view adds the row itself.
                row = _inflater.Inflate(Resource.Layout.itemFacturaSeleccion, parent, false);

                holder = new DetalleViewHolder
                {
                    tvSucursal = row.FindViewById<TextView>(Resource.Id.cliItemList_tvSucursal),
                    tvNumFactura = row.FindViewById<TextView>(Resource.Id.cliItemList_tvNumFactura),
                    tvNumPedido = row.FindViewById<TextView>(Resource.Id.cliItemList_tvNumPedido),
                    tvTipoFac = row.FindViewById<TextView>(Resource.Id.cliItemList_tvTipoFac),
                    tvEstado = row.FindViewById<TextView>(Resource.Id.cliItemList_tvEstado),
                    tvFecha = row.FindViewById<TextView>(Resource.Id.cliItemList_tvFecha),
                    tvFechaVence = row.FindViewById<TextView>(Resource.Id.cliItemList_tvFechaVence),
                    tvFechaDescPP = row.FindViewById<TextView>(Resource.Id.cliItemList_tvFechaDescPP),
                    tvDias = row.FindViewById<TextView>(Resource.Id.cliItemList_tvDias),
                    tvTotalFac = row.FindViewById<TextView>(Resource.Id.cliItemList_tvTotalFac),
                    tvAbonado = row.FindViewById<TextView>(Resource.Id.cliItemList_tvAbonado),
                    tvDescuento = row.FindViewById<TextView>(Resource.Id.cliItemList_tvDescuento),
                    tvRetenido = row.FindViewById<TextView>(Resource.Id.cliItemList_tvRetenido),
                    tvOtro = row.FindViewById<TextView>(Resource.Id.cliItemList_tvOtro),
                    tvSaldo = row.FindViewById<TextView>(Resource.Id.cliItemList_tvSaldo),
                    tvInteres = row.FindViewById<TextView>(Resource.Id.cliItemList_tvInteres),
                    tvSaldoTotal = row.FindViewById<TextView>(Resource.Id.cliItemList_tvSaldoTotal),


                    //Datos del último recibo
                    lblRecibo = row.FindViewById<TextView>(Resource.Id.cliItemList_lblRecibo),
                    tvRecibo = row.FindViewById<TextView>(Resource.Id.cliItemList_tvRecibo)
                };
            }


            //Datos del último recibo
            holder.lblRecibo.Visibility = ViewStates.Gone;
            holder.tvRecibo.Visibility = ViewStates.Gone;



            // Position and Tag are rewritten on every bind so a recycled row points at its current
            // item. The Tag assignment is what lets the next GetView find this holder.
            holder.Position = position;
            row.Tag = holder;


            // item and fac are the same list element. calc holds the document fields, and the
            // branch name, MtoMora and SaldoTotal come from the view model.
            var item = _lista[position];
            FacturaDTO calc = item.Factura;
            FacturaVM fac = _lista[position];

            holder.tvSucursal.Text = fac.NombreSucursal; 
            holder.tvNumFactura.Text = calc.NoFactura;
            holder.tvTipoFac.Text = calc.Tipo;
            holder.tvNumPedido.Text = calc.NoPedido;

            holder.tvEstado.Text = calc.Estado;
            holder.tvFecha.Text = DateHelper.ToDate(calc.Fecha).ToString("dd/MM/yy");
            DateTime vencimiento = DateHelper.ToDate(calc.FechaVencimiento);
            holder.tvFechaVence.Text = vencimiento.ToString("dd/MM/yy");
            holder.tvFechaDescPP.Text = DateHelper.ToDate(calc.FechaAppDescPP).ToString("dd/MM/yy");
            // N2 and N0 with the invariant culture keep separators independent of the device
            // locale, so 1234.5 shows as 1,234.50.
            holder.tvDias.Text = calc.Dias.ToString("N0", CultureInfo.InvariantCulture);
            holder.tvTotalFac.Text = calc.TotalFacturado.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvAbonado.Text = calc.Abonado.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvDescuento.Text = calc.DescuentoFactura.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvRetenido.Text = calc.Retenido.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvOtro.Text = calc.Otro.ToString("N2", CultureInfo.InvariantCulture); 
            holder.tvSaldo.Text = calc.Saldo.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvInteres.Text = fac.MtoMora.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvSaldoTotal.Text = fac.SaldoTotal.ToString("N2", CultureInfo.InvariantCulture); 

            
            // The DescPP date is pushed forward by the configured grace days before the
            // comparison. With FechaAppDescPP on the 10th and a grace of 2, the field turns red
            // from the 12th on, because the test below is <= today.
            DateTime fechaDescPP = DateHelper.ToDate(calc.FechaAppDescPP);
            // This parameter is read on every row bind, and its Valor must convert to an integer.
            int holgura = Convert.ToInt32(Globals.Params["HolguraDiasAplicarDescPP"].Valor);
            fechaDescPP = fechaDescPP.AddDays(holgura);

            //Marcar la fecha de Vencimiento en Color Rojo si ya está mora
            holder.tvFechaVence.SetTextColor(holder.tvTipoFac.TextColors);
            // Both dates first get tvTipoFac's colors back, because a recycled row keeps the red
            // from its previous item. The due date turns red only when it is strictly before
            // today, so a note due today keeps the normal color.
            if (vencimiento < DateTime.Now.Date)
                holder.tvFechaVence.SetTextColor(Android.Graphics.Color.Red);


            //Marcar la fecha de PP en Color Rojo si ya expiró
            holder.tvFechaDescPP.SetTextColor(holder.tvTipoFac.TextColors);
            if (fechaDescPP <= DateTime.Now.Date)
                holder.tvFechaDescPP.SetTextColor(Android.Graphics.Color.Red);

            return row;
        }




        /// <summary>
        /// Holder de la vista
        /// </summary>
        class DetalleViewHolder : Java.Lang.Object
        {
            /// <summary>
            /// The holder derives from Java.Lang.Object so it can be stored in View.Tag. It caches
            /// every TextView so FindViewById runs only when a row is first inflated.
            /// </summary>
            public int Position { get; set; }

            public TextView tvSucursal { get; set; }
            public TextView tvNumFactura { get; set; }
            public TextView tvNumPedido { get; set; }
            public TextView tvTipoFac { get; set; }
            public TextView tvEstado { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvFechaVence { get; set; }
            public TextView tvFechaDescPP { get; set; }
            public TextView tvDias { get; set; }
            public TextView tvTotalFac { get; set; }
            public TextView tvAbonado { get; set; }
            public TextView tvDescuento { get; set; }
            public TextView tvRetenido { get; set; }
            public TextView tvOtro { get; set; }
            public TextView tvSaldo { get; set; }
            public TextView tvInteres { get; set; }
            public TextView tvSaldoTotal { get; set; }

            //Datos del último recibo
            public TextView lblRecibo { get; set; }
            public TextView tvRecibo { get; set; }
        }
    }
}
