/*
 * Binds a collection of order-detail view models to list rows and reuses each row through a holder
 * kept in the view's Tag. GetView inflates the row layout only when the recycled view carries no
 * holder of this type. At that moment it also looks up every child view and wires the click
 * handlers. On every call it rebinds the holder's Position, the text fields and the delete
 * command's visibility. The handlers read Position when the click happens, so a recycled row
 * always sends the item it currently shows to the listener given to the constructor. The
 * listener's EsEditable answer gates editing and deleting, and it also decides whether the delete
 * command is shown.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace BraviRia.Adapters
{
    public class PedidoDetallesAdapter : BaseAdapter<DorraNex.ViewModel.PedidoDetalleVM>
    {
        /// <summary>
        /// Receives every row command and is asked EsEditable on each bind and each click, so it
        /// must stay non-null for the adapter's lifetime.
        /// </summary>
        private BraviRia.Fragments.IComandosDetallePedidoListener _comandosDetalleListener;
        private ObservableCollection<DorraNex.ViewModel.PedidoDetalleVM> _lista;
        private LayoutInflater _inflater;

        /// <summary>
        /// Swaps the collection reference and asks the list to redraw. Nothing in this class
        /// listens to the collection's change events, so edits made in place show only after a
        /// NotifyDataSetChanged call such as this one.
        /// </summary>
        public void SetLista(ObservableCollection<DorraNex.ViewModel.PedidoDetalleVM> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public PedidoDetallesAdapter(LayoutInflater inflater, 
                                    ObservableCollection<DorraNex.ViewModel.PedidoDetalleVM> lista, 
                                    BraviRia.Fragments.IComandosDetallePedidoListener comandosDetalleListener)
        {
            _inflater = inflater;
            _lista = lista;
            _comandosDetalleListener = comandosDetalleListener;
        }

        public override int Count
        {
            get
            {
                // Count, the indexer and GetItemId all read _lista directly, so a null collection
                // from the constructor or SetLista throws here.
                return this._lista.Count;
            }
        }

        public override DorraNex.ViewModel.PedidoDetalleVM this[int position]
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
            // The row id is the DTO Id. Detalle must be a PedidoDetalleDTO: with any other type
            // the as-cast yields null and reading Id throws.
            return (this._lista[position].Detalle as MobileDataModel.DTO.PedidoDetalleDTO).Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;
            var view = convertView;

            // A null convertView, or one whose Tag is not a DetalleViewHolder, leaves holder null,
            // so only rows built by this adapter are reused.
            if (view != null)
                holder = view.Tag as DetalleViewHolder;

            if (holder == null)
            {
                // attachToRoot is false, so the parent only supplies layout parameters and the
                // list attaches the row itself.
                view = _inflater.Inflate(Resource.Layout.listitem_pedido_detalle, parent, false);

                //vas a buscar los Id de la vista item de la lista
                holder = new DetalleViewHolder
                {
                    txtNombreProducto = view.FindViewById<TextView>(Resource.Id.label_det_producto),
                    txtDetCantidad = view.FindViewById<TextView>(Resource.Id.label_det_cant),
                    txtDetBonif = view.FindViewById<TextView>(Resource.Id.label_det_bonif),
                    txtDetProm = view.FindViewById<TextView>(Resource.Id.label_det_prom),
                    txtDetPrecio = view.FindViewById<TextView>(Resource.Id.label_det_precio),
                    txtDetImpuesto = view.FindViewById<TextView>(Resource.Id.label_det_impuesto),
                    txtDetTotal = view.FindViewById<TextView>(Resource.Id.label_det_total),
                    txtDetSubtotal = view.FindViewById<TextView>(Resource.Id.label_det_subtotal),
                    txtDetDescuento = view.FindViewById<TextView>(Resource.Id.label_det_descuento),
                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layitem),

                    imgCmdBorrar = view.FindViewById<ImageView>(Resource.Id.cmddelete),
                    imgCmdCopiar = view.FindViewById<ImageView>(Resource.Id.cmdcopiar),
                    imgCmdFicha = view.FindViewById<ImageView>(Resource.Id.cmdgoto),

                    layComandos = view.FindViewById<LinearLayout>(Resource.Id.comandos),

                    layComandoBorrar = view.FindViewById<LinearLayout>(Resource.Id.layComandoDeletePedido),
                    layComandoCopiar = view.FindViewById<LinearLayout>(Resource.Id.layComandoCopiarPedido),
                    layComandoFicha = view.FindViewById<LinearLayout>(Resource.Id.layComandoFichaPedido),

                };

                // Define la accion a realizar para los items de la lista
                holder.layItem.Click += delegate
                {
                    // The handler is attached once per holder and closes over it, so it uses
                    // holder.Position at click time, not the position the row was created for.
                    if (!this._comandosDetalleListener.EsEditable())
                        return;

                    this._comandosDetalleListener.EditarDetalle(holder.Position);
                };

                // Borrar
                holder.imgCmdBorrar.Click += delegate
                {
                    if (!this._comandosDetalleListener.EsEditable())
                        return;

                    this._comandosDetalleListener.EliminarDetalle(holder.Position);
                };
                // Ver ficha
                holder.imgCmdFicha.Click += delegate
                {
                    // Opening the card and copying the product name are not gated by EsEditable,
                    // so they also work when the order is read-only.
                    this._comandosDetalleListener.VerFichaDetalle(holder.Position);
                };

                //Copiar nombre del producto
                holder.imgCmdCopiar.Click += delegate
                {
                    this._comandosDetalleListener.CopiarNombreProductoDetalle(holder.Position);
                };


            }

            // Position must be refreshed on every bind because a recycled row now shows a
            // different item. Setting Tag stores the holder on a freshly inflated view for later
            // reuse.
            holder.Position = position;
            view.Tag = holder;

            //Asignación y conversion de tipos
            holder.txtNombreProducto.Text = this._lista[position].NombreProducto.Trim();
            // N0 with the invariant culture gives whole numbers with comma group separators, so
            // 1234 shows as "1,234". The N2 lines below add two decimals, so 1234.5 shows as
            // "1,234.50".
            holder.txtDetCantidad.Text = this._lista[position].Cantidad.ToString("N0", CultureInfo.InvariantCulture);
            holder.txtDetBonif.Text = this._lista[position].Bonificacion.ToString("N0", CultureInfo.InvariantCulture);
            holder.txtDetProm.Text = this._lista[position].Promocion.ToString("N0", CultureInfo.InvariantCulture);
            holder.txtDetPrecio.Text = this._lista[position].Precio.ToString("N2", CultureInfo.InvariantCulture);
            holder.txtDetImpuesto.Text = this._lista[position].Impuesto.ToString("N2", CultureInfo.InvariantCulture);
            holder.txtDetTotal.Text = this._lista[position].Total.ToString("N2", CultureInfo.InvariantCulture);
            holder.txtDetSubtotal.Text = this._lista[position].Subtotal.ToString("N2", CultureInfo.InvariantCulture);
            holder.txtDetDescuento.Text = this._lista[position].Descuento.ToString("N2", CultureInfo.InvariantCulture);

            // Visibility is set in both branches because a recycled row keeps whatever the
            // previous item left.
            if (!_comandosDetalleListener.EsEditable())
                holder.layComandoBorrar.Visibility = ViewStates.Gone;
            else
                holder.layComandoBorrar.Visibility = ViewStates.Visible;
            
            return view;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag, which holds Java objects.
        /// </summary>
        class DetalleViewHolder : Java.Lang.Object
        {
            /// <summary>
            /// Index of the item last bound to this row, read by the click handlers.
            /// </summary>
            public Int32 Position { get; set; }

            public TextView txtNombreProducto { get; set; }
            public TextView txtDetCantidad { get; set; }
            public TextView txtDetBonif { get; set; }
            public TextView txtDetProm { get; set; }
            public TextView txtDetPrecio { get; set; }
            public TextView txtDetImpuesto { get; set; }
            public TextView txtDetTotal { get; set; }
            public TextView txtDetSubtotal { get; set; }
            public TextView txtDetDescuento { get; set; }

            public LinearLayout layItem { get; set; }

            public LinearLayout layComandos { get; set; }

            public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }

            public LinearLayout layComandoCopiar { get; set; }
            public ImageView imgCmdCopiar { get; set; }

            public LinearLayout layComandoFicha { get; set; }
            public ImageView imgCmdFicha { get; set; }
        }

    }
}
