/*
 * Shows the orders of a PedidoListadoVM, one row per order. Each row has central and mobile
 * numbers, date, client, amounts, a type icon, a state icon and a bar of command icons. Rows are
 * reused through a holder in the view's Tag. The handlers are wired once, when a row is inflated,
 * and read the holder's Position at click time. GetView rebinds Position, texts, icons and command
 * visibility on every call. Each command's visibility comes from the listener's matching Puede
 * query for that position, and tapping the row edits the order only when PuedeEditarse allows it.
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
using DorraNex;
using DorraNex.ViewModel;
using System;
using System.Globalization;

namespace BraviRia.Adapters
{
    public class PedidosAdapter : BaseAdapter<PedidoVM>
    {
        private IComandosPedidoListener _listenerComandos;
        private PedidoListadoVM _listado;
        private LayoutInflater _inflater;

        /// <summary>
        /// Only notifies. Use it after the current listado's Lista changed without the listado
        /// being replaced.
        /// </summary>
        public void Refresh()
        {
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Swaps the whole listado, for when a different PedidoListadoVM must be shown.
        /// </summary>
        public void SetLista(PedidoListadoVM listado)
        {
            _listado = listado;
            NotifyDataSetChanged();
        }

        public PedidosAdapter(LayoutInflater inflater, PedidoListadoVM listado, IComandosPedidoListener listenerComandos)
        {
            _inflater = inflater;
            _listado = listado;
            _listenerComandos = listenerComandos;
        }

        public override int Count
        {
            get
            {
                // Count, the indexer and GetItemId go through _listado.Lista on each call, so they
                // always see whatever list the listado holds at that moment.
                return this._listado.Lista.Count;
            }
        }

        public override PedidoVM this[int position]
        {
            get
            {
                return this._listado.Lista[position];
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return this._listado.Lista[position].ToJavaObject();
        }

        public override long GetItemId(int position)
        {
            // The row id is the order's local id from the view model.
            return this._listado.Lista[position].Pedido.IdLocal;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;
            var view = convertView;

            if (view != null)
                holder = view.Tag as DetalleViewHolder;

            // Reached for a null convertView or one without a holder of this type. This is the
            // only place that wires handlers, so each row gets one set of handlers.
            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.listitem_pedido, parent, false);

                //vas a buscar los Id de la vista item de la lista
                holder = new DetalleViewHolder
                {
                    tvNumeroCentral = view.FindViewById<TextView>(Resource.Id.label_numcentralpedido),
                    tvNumPedido = view.FindViewById<TextView>(Resource.Id.label_numpedido),
                    tvFecha = view.FindViewById<TextView>(Resource.Id.label_fechaemision),
                    tvNombreCliente = view.FindViewById<TextView>(Resource.Id.label_namestorepedido),
                    tvSubTotal = view.FindViewById<TextView>(Resource.Id.label_pedido_subtotal),
                    tvDescuento = view.FindViewById<TextView>(Resource.Id.label_pedido_descuento),
                    tvImpuesto = view.FindViewById<TextView>(Resource.Id.label_pedido_impuesto),
                    tvTotal = view.FindViewById<TextView>(Resource.Id.label_pedido_total),
                    imgTipo = view.FindViewById<ImageView>(Resource.Id.imgtipo),
                    imgEstado = view.FindViewById<ImageView>(Resource.Id.imgestado),
                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layitem),

                    imgCmdAnular = view.FindViewById<ImageView>(Resource.Id.cmdanulapedido),
                    imgCmdBorrar = view.FindViewById<ImageView>(Resource.Id.cmddelete),
                    imgCmdEnviar = view.FindViewById<ImageView>(Resource.Id.cmdenviar),
                    imgCmdFicha = view.FindViewById<ImageView>(Resource.Id.cmdgoto),
                    imgCmdCxC = view.FindViewById<ImageView>(Resource.Id.cmdgocxc),
                    imgCmdPrint = view.FindViewById<ImageView>(Resource.Id.cmdprint_comando),

                    layComandos = view.FindViewById<LinearLayout>(Resource.Id.comandos),

                    layComandoBorrar = view.FindViewById<LinearLayout>(Resource.Id.layComandoDeletePedido),
                    layComandoAnular = view.FindViewById<LinearLayout>(Resource.Id.layComandoAnularPedido),
                    layComandoEnviar = view.FindViewById<LinearLayout>(Resource.Id.layComandoEnviarPedido),
                    layComandoFicha = view.FindViewById<LinearLayout>(Resource.Id.layComandoFichaPedido),
                    layComandoCxC = view.FindViewById<LinearLayout>(Resource.Id.layComandoCxCPedido),
                    layComandoPrint = view.FindViewById<LinearLayout>(Resource.Id.layComandoPrint),
                };

                // Define la accion a realizar para los items de la lista
                holder.layItem.Click += delegate
                {
                    // Editing is checked at click time. Deleting, sending, voiding and printing
                    // are not checked here because GetView hides those icons when the matching
                    // query is false.
                    if (_listenerComandos.PuedeEditarse(holder.Position))
                    {
                        _listenerComandos.EditarPedido(holder.Position);
                    }
                };

                // Borrar
                holder.imgCmdBorrar.Click += delegate
                {
                    _listenerComandos.EliminarPedido(holder.Position);
                };
                // Enviar Pedido
                holder.imgCmdEnviar.Click += delegate
                {
                    _listenerComandos.EnviarPedido(holder.Position);
                };
                // Anular Pedido
                holder.imgCmdAnular.Click += delegate
                {
                    _listenerComandos.AnularPedido(holder.Position);
                };
                // Ver ficha
                holder.imgCmdFicha.Click += delegate
                {
                    // The card and CxC commands call the listener without any query.
                    _listenerComandos.VerFichaCliente(holder.Position);
                };
                // Ver CxC
                holder.imgCmdCxC.Click += delegate
                {
                    _listenerComandos.VerCxC(holder.Position);
                };

                // Imprimir Pedido
                holder.imgCmdPrint.Click += delegate
                {
                    _listenerComandos.Imprimir(holder.Position);
                };
            }

            // Refreshed on every bind so the handlers wired at creation act on the order this row
            // now shows.
            holder.Position = position;
            view.Tag = holder;

            //Asignación y conversion de tipos
            var aux = this._listado.Lista[position];
            // A NumeroCentral of 0 shows as "LOCAL". Otherwise it is left-padded with zeros to the
            // width read from the CerosRellenoNumPedido parameter, so width 8 turns 123 into
            // "00000123". The key must exist and its Valor must convert to an int.
            holder.tvNumeroCentral.Text = (aux.Pedido as PedidoDTO).NumeroCentral == 0 ? "LOCAL" : 
                (aux.Pedido as PedidoDTO).NumeroCentral.ToString().PadLeft( Convert.ToInt32(Globals.Params["CerosRellenoNumPedido"].Valor), '0');
            // Padded to the width from CerosRellenoNumRefPedido. PadLeft never truncates, so a
            // number longer than the width shows in full.
            holder.tvNumPedido.Text = (aux.Pedido as PedidoDTO).NumeroMovil.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoNumRefPedido"].Valor),'0');
            // The date and client name come from the view model, not the DTO.
            holder.tvFecha.Text = aux.Fecha.ToString("dd/MM/yyyy");
            holder.tvNombreCliente.Text = aux.NombreCliente;
            // Subtotal, discount and tax come from the DTO, while the total comes from the view
            // model.
            holder.tvSubTotal.Text = (aux.Pedido as PedidoDTO).Subtotal.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvDescuento.Text = (aux.Pedido as PedidoDTO).Descuento.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvImpuesto.Text = (aux.Pedido as PedidoDTO).Impuesto.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvTotal.Text = aux.Total.ToString("N2", CultureInfo.InvariantCulture);

            // Any Tipo other than "CR", null included, gets the icon_co image.
            if ((aux.Pedido as PedidoDTO).Tipo == "CR")
                holder.imgTipo.SetImageResource(Resource.Drawable.icon_cr);
            else
                holder.imgTipo.SetImageResource(Resource.Drawable.icon_co);

            // Several state codes share one icon. A code not listed sets no image, so the icon
            // keeps what it last showed.
            switch ((aux.Pedido as PedidoDTO).CodEstado)
            {
                case "REGISTRADO":
                    holder.imgEstado.SetImageResource(Resource.Drawable.icon_registrado2);
                    break;
                case "PORVALIDAR":
                    holder.imgEstado.SetImageResource(Resource.Drawable.icon_porvalidar2);
                    break;
                case "APROBADO":
                    holder.imgEstado.SetImageResource(Resource.Drawable.icon_aprobado2);
                    break;
                case "RECHAZADO":
                    holder.imgEstado.SetImageResource(Resource.Drawable.icon_rechazado2);
                    break;
                case "ANULADO":
                case "ANULADOFACT":
                case "SUSPENDIDO":
                    holder.imgEstado.SetImageResource(Resource.Drawable.icon_anulado2);
                    break;
                case "FACTURADO":
                case "ENTREGADO":
                    holder.imgEstado.SetImageResource(Resource.Drawable.icon_generado);
                    break;
            }

            // Each command is first set to Gone and then shown only if its query allows it, so a
            // recycled row never keeps the previous order's commands.
            holder.layComandos.Visibility = ViewStates.Visible;
            holder.layComandoBorrar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeBorrarse(position))
                holder.layComandoBorrar.Visibility = ViewStates.Visible;
            holder.layComandoAnular.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeAnularse(position))
                holder.layComandoAnular.Visibility = ViewStates.Visible;
            holder.layComandoEnviar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeEnviarse(position))
                holder.layComandoEnviar.Visibility = ViewStates.Visible;

            holder.layComandoPrint.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeImprimirse(position))
                holder.layComandoPrint.Visibility = ViewStates.Visible;

            // The card command is shown on every row.
            holder.layComandoFicha.Visibility = ViewStates.Visible;

            return view;
        }

        /// <summary>
        /// A Java.Lang.Object so it can be stored in View.Tag; Position is the index of the last
        /// order bound to the row.
        /// </summary>
        class DetalleViewHolder : Java.Lang.Object
        {
            public Int32 Position { get; set; }

            public TextView tvNumeroCentral { get; set; }
            public TextView tvNumPedido { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvNombreCliente { get; set; }
            public TextView tvSubTotal { get; set; }
            public TextView tvDescuento { get; set; }
            public TextView tvImpuesto { get; set; }
            public TextView tvTotal { get; set; }
            public ImageView imgTipo { get; set; }
            public ImageView imgEstado { get; set; }

            public LinearLayout layItem { get; set; }

            public LinearLayout layComandos { get; set; }

            public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }

            public LinearLayout layComandoAnular { get; set; }
            public ImageView imgCmdAnular { get; set; }

            public LinearLayout layComandoEnviar { get; set; }
            public ImageView imgCmdEnviar { get; set; }

            public LinearLayout layComandoFicha { get; set; }
            public ImageView imgCmdFicha { get; set; }

            public LinearLayout layComandoCxC { get; set; }
            public ImageView imgCmdCxC { get; set; }

            public LinearLayout layComandoPrint { get; set; }
            public ImageView imgCmdPrint { get; set; }
        }

    }
}
