/*
 * Lists invoices, one row per FacturaDTO, with number, order, date, state, billed total, balance,
 * type, due date, days, discount deadline, paid, credit and withheld amounts. Positive day counts
 * are shown in red, and rows alternate background color by position. Rows are recycled without a
 * holder, so every child view is looked up again on each bind, and row ids are positions.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel.DTO;
using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    public class FacturaAdapter : BaseAdapter<FacturaDTO>
    {
        List<FacturaDTO> _lista;

        Android.Views.LayoutInflater _inflater;

        public void SetLista(List<FacturaDTO> lista)
        {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public FacturaAdapter(Android.Views.LayoutInflater inflater, List<FacturaDTO> lista) : base()
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count { get { return _lista.Count; } }

        public override FacturaDTO this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // The position serves as the id, so ids are not tied to a specific invoice.
            var id = position;

            return id;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            View row = convertView;
            if (row == null)
            {
                row = _inflater.Inflate(Resource.Layout.item_factura, parent, false);
            }

            TextView tvNoFactura = row.FindViewById<TextView>(Resource.Id.tvNoFactura);
            TextView tvPedido = row.FindViewById<TextView>(Resource.Id.tvPedido);
            TextView tvFecha = row.FindViewById<TextView>(Resource.Id.tvFecha);
            TextView tvEstado = row.FindViewById<TextView>(Resource.Id.tvEstado);
            TextView tvTotalFacturado = row.FindViewById<TextView>(Resource.Id.tvTotalFacturado);
            TextView tvTipo = row.FindViewById<TextView>(Resource.Id.tvTipo);
            TextView tvSaldo =  row.FindViewById<TextView>(Resource.Id.tvSaldo);

            TextView tvVence = row.FindViewById<TextView>(Resource.Id.tvVence);
            TextView tvDias = row.FindViewById<TextView>(Resource.Id.tvDias);

            TextView tvPlazoLim = row.FindViewById<TextView>(Resource.Id.tvPlazoLim);
            TextView tvAbonado = row.FindViewById<TextView>(Resource.Id.tvAbonado);
            TextView tvCredito = row.FindViewById<TextView>(Resource.Id.tvCredito);
            TextView tvRetenido = row.FindViewById<TextView>(Resource.Id.tvRetenido);

            tvNoFactura.Text = _lista[position].NoFactura;
            tvPedido.Text = _lista[position].NoPedido;
            tvFecha.Text = DorraNex.Utils.DateHelper.ToDate(_lista[position].Fecha).ToString("dd/MM/yyyy");
            tvEstado.Text = _lista[position].Estado;
            // Amounts use N2 with the invariant culture, so separators do not depend on the
            // device's locale.
            tvTotalFacturado.Text = _lista[position].TotalFacturado.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            tvSaldo.Text = _lista[position].Saldo.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            tvTipo.Text = _lista[position].Tipo;

            // Due date and discount deadline use two-digit years, while the invoice date uses
            // four.
            tvVence.Text = DorraNex.Utils.DateHelper.ToDate(_lista[position].FechaVencimiento).ToString("dd/MM/yy");
            tvDias.Text = _lista[position].Dias.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            // A positive Dias is drawn in red; otherwise the color list of tvPlazoLim, which this
            // code never recolors, is copied back, so a recycled row that was red returns to the
            // normal color.
            if (_lista[position].Dias > 0)
            {
                tvDias.SetTextColor(Color.Red);
            }
            else
            {
                tvDias.SetTextColor(tvPlazoLim.TextColors);
            }
            
            tvPlazoLim.Text = DorraNex.Utils.DateHelper.ToDate(_lista[position].FechaAppDescPP).ToString("dd/MM/yy");
            tvAbonado.Text = _lista[position].Abonado.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            // The credit column shows DescuentoFactura.
            tvCredito.Text = _lista[position].DescuentoFactura.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            tvRetenido.Text = _lista[position].Retenido.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);

            // Odd positions get #dbe2ea and even ones white, so positions 0, 1, 2 read white,
            // #dbe2ea, white. The color is set on every bind, so recycled rows take the one
            // matching their new position.
            row.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            return row;
        }

    }
}
