/*
 * Shows the promotions applied to an order, one row each with its code, name and a delete icon.
 * Rows are reused through a holder in the view's Tag: when none is found, GetView inflates the
 * layout and wires the delete click once. After that it rebinds Position and the texts on every
 * call. The delete click passes the row's current position to the listener's DesaplicarPromocion,
 * but only while EsEditable returns true. When EsEditable is false, the icon is hidden as well.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using MobileDataModel.DTO;
using BraviRia.Fragments;
using DorraNex.ViewModel;
using System;
using System.Collections.ObjectModel;

namespace BraviRia.Adapters
{
    public class PedidoPromocionAdapter : BaseAdapter<PedidoPromocionVM>
    {
        private IComandosPedidoPromocionListener _comandosDetalleListener;
        private ObservableCollection<PedidoPromocionVM> _lista;
        private LayoutInflater _inflater;

        public void SetLista(ObservableCollection<PedidoPromocionVM> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public PedidoPromocionAdapter(LayoutInflater inflater, 
                                    ObservableCollection<PedidoPromocionVM> lista, 
                                    IComandosPedidoPromocionListener comandosDetalleListener)
        {
            _inflater = inflater;
            _lista = lista;
            _comandosDetalleListener = comandosDetalleListener;
        }

        public override int Count
        {
            get
            {
                return this._lista.Count;
            }
        }

        public override PedidoPromocionVM this[int position]
        {
            get
            {
                return this._lista[position];
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return this._lista[position].ToJavaObject();
        }

        public override long GetItemId(int position)
        {
            // The row id is the promotion's IdLocal.
            return this._lista[position].PedidoPromocion.IdLocal;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            PedidoPromocionViewHolder holder = null;
            var view = convertView;

            if (view != null)
                holder = view.Tag as PedidoPromocionViewHolder;

            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.listitem_pedido_promocion, parent, false);

                //vas a buscar los Id de la vista item de la lista
                holder = new PedidoPromocionViewHolder
                {
                    tvCodigo = view.FindViewById<TextView>(Resource.Id.label_pedido_promocion_codigo),
                    tvNombre = view.FindViewById<TextView>(Resource.Id.label_pedido_promocion_nombre),
                    imgDelete = view.FindViewById<ImageView>(Resource.Id.cmddelete_pedido_promocion),
                };


                // Borrar
                holder.imgDelete.Click += delegate
                {
                    if (!this._comandosDetalleListener.EsEditable())
                        return;

                    // Reads holder.Position at click time, so a recycled row removes the promotion
                    // it currently shows.
                    this._comandosDetalleListener.DesaplicarPromocion(holder.Position);
                };
            }

            // Must run on every bind so the handler wired at creation targets the item now shown.
            holder.Position = position;
            view.Tag = holder;

            //Asignación y conversion de tipos
            holder.tvCodigo.Text = (this._lista[position].PedidoPromocion as PedidoPromocionDTO).CodigoPromocion.Trim();
            holder.tvNombre.Text = (this._lista[position].PedidoPromocion as PedidoPromocionDTO).NombrePromocion.Trim();

            // Set both ways on each bind, since a recycled row keeps the prior item's visibility.
            if (!_comandosDetalleListener.EsEditable())
                holder.imgDelete.Visibility = ViewStates.Gone;
            else
                holder.imgDelete.Visibility = ViewStates.Visible;
            
            return view;
        }

        /// <summary>
        /// A Java.Lang.Object so it fits in View.Tag.
        /// </summary>
        class PedidoPromocionViewHolder : Java.Lang.Object
        {
            public Int32 Position { get; set; }

            public TextView tvCodigo { get; set; }
            public TextView tvNombre { get; set; }
            public ImageView imgDelete { get; set; }
        }

    }
}
