/*
 * Lists recent orders as CCPedido records. Each row shows number, reference, type, date, price
 * type, total, state and state cause. GetView reuses convertView whenever one is given and looks
 * up all the text views again on each call, since no holder caches them. There is no click
 * handling. GetItem returns null, so callers read items through the indexer, and the row id is
 * simply the position.
 */
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MobileDataModel;
using DorraNex.Utils;
using DorraNex.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BraviRia.Adapters
{
    public class PedidoRecienteAdapter : BaseAdapter<CCPedido>
    {
        private List<CCPedido> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<CCPedido> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public PedidoRecienteAdapter(LayoutInflater inflater, List<CCPedido> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get
            {
                return this._lista.Count;
            }
        }

        public override CCPedido this[int position]
        {
            get
            {
                return this._lista[position];
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // Ids equal positions, so they identify a slot rather than an order and change meaning
            // after SetLista.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Any non-null convertView is reused as it is, which relies on the list showing only
            // rows of this layout.
            var view = convertView ?? _inflater.Inflate(Resource.Layout.listitem_ult_pedido, parent, false);

            //vas a buscar los Id de la vista item de la lista
            
                var tvNumPedido = view.FindViewById<TextView>(Resource.Id.label_numpedido);
                var tvReferencia = view.FindViewById<TextView>(Resource.Id.label_refreciente);
                var tvTipo = view.FindViewById<TextView>(Resource.Id.label_tiporeciente);
                var tvFecha = view.FindViewById<TextView>(Resource.Id.label_fechareciente);
                var tvTipoCliente = view.FindViewById<TextView>(Resource.Id.label_tipo_cliente);
                var tvTotal = view.FindViewById<TextView>(Resource.Id.label_totalreciente);
                var tvEstado = view.FindViewById<TextView>(Resource.Id.label_estadoreciente);
                var tvCausaEstado = view.FindViewById<TextView>(Resource.Id.label_causaestado);



                //Asignación y conversion de tipos
                tvNumPedido.Text = _lista[position].Numero;
            tvReferencia.Text = _lista[position].Referencia;
            tvTipo.Text= _lista[position].Tipo;
            // Fecha is converted by DateHelper.ToDate and printed as two-digit day and month and
            // four-digit year, separated by slashes.
            tvFecha.Text= DateHelper.ToDate(_lista[position].Fecha).ToString("dd/MM/yyyy");
            tvTipoCliente.Text= _lista[position].TipoPrecio;
            // Two decimals with invariant-culture grouping, so 1500 shows as "1,500.00".
            tvTotal.Text= _lista[position].Total.ToString("N2", CultureInfo.InvariantCulture);
            tvEstado.Text= _lista[position].Estado;
            tvCausaEstado.Text= _lista[position].CausaEstado;

            return view;
        }
    }
}
