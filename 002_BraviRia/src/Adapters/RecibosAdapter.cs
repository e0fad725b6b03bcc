/*
 * Shows the receipts of a ReciboListadoVM as list rows with reference, number, date, client,
 * totals and a status icon. Rows use a view holder kept on the view's Tag. Click handlers are
 * wired once per inflated row and forward the row's current position to the IComandosPrincipal
 * listener. The listener also decides, at bind time, which of the delete, send and print commands
 * a row shows. Each receipt is read as a ReciboColectorDTO for its fields.
 */
using System;
using MobileDataModel;
using MobileDataModel.DTO;
using Android.Views;
using Android.Widget;
using DorraNex;
using DorraNex.Database;
using DorraNex.ViewModel;
using BraviRia.Fragments;
using System.Globalization;

namespace BraviRia.Adapters
{
    /// <summary>
    /// List adapter whose data is the Lista of the ReciboListadoVM it holds; Count, the indexer and
    /// GetView all read through that object.
    /// </summary>
    public class RecibosAdapter : BaseAdapter<ReciboVM>
    {
        IComandosPrincipal _listenerComandos;
        ReciboListadoVM _listado;
        LayoutInflater _inflater;

        /// <summary>
        /// Rebinds the rows without replacing the listing. This is for when the items already held
        /// have changed in place.
        /// </summary>
        public void Refresh() 
        {            
            this.NotifyDataSetChanged();
        }
        
        /// <summary>
        /// Swaps in a new listing and rebinds; positions given to the listener afterwards index
        /// into the new Lista.
        /// </summary>
        public void SetLista(ReciboListadoVM listado) 
        {
            _listado = listado;
            this.NotifyDataSetChanged();
        }

        public RecibosAdapter(LayoutInflater inflater, ReciboListadoVM listado, IComandosPrincipal listenerComandos)
        {
            _inflater = inflater;
            _listado = listado;
            _listenerComandos = listenerComandos;
        }

        public override int Count
        {
            get { return _listado.Lista.Count; }
        }

        public override ReciboVM this[int position]
        {
            get { return _listado.Lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return _listado.Lista[position].ToJavaObject();
        }

        public override long GetItemId(int position)
        {
            // The row id is the receipt's IdLocal, not the position.
            return _listado.Lista[position].Recibo.IdLocal;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;
            var view = convertView;
            if (view != null)
                holder = view.Tag as DetalleViewHolder;

            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.list_recibo_item, parent, false);
                holder = new DetalleViewHolder
                {
                    tvReferencia = view.FindViewById<TextView>(Resource.Id.tvReferencia),
                    tvNumero = view.FindViewById<TextView>(Resource.Id.tvNumero),
                    tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha),
                    tvNombreCliente = view.FindViewById<TextView>(Resource.Id.tvNombreCliente),
                    tvMtoFacturas = view.FindViewById<TextView>(Resource.Id.tvMtoFacturas),
                    tvMtoNDs = view.FindViewById<TextView>(Resource.Id.tvMtoNDs),
                    tvMtoNCs = view.FindViewById<TextView>(Resource.Id.tvMtoNCs),
                    tvTotal = view.FindViewById<TextView>(Resource.Id.tvTotal),
                    imgEstado = view.FindViewById<ImageView>(Resource.Id.imgEstado),
                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layItem),
					layComandoBorrar = view.FindViewById<LinearLayout>(Resource.Id.layComandoBorrar),
					imgCmdBorrar = view.FindViewById<ImageView>(Resource.Id.imgCmdBorrar),
                    layComandoEnviar = view.FindViewById<LinearLayout>(Resource.Id.layComandoEnviar),
                    imgCmdEnviar = view.FindViewById<ImageView>(Resource.Id.imgCmdEnviar),
                    layComandoFicha = view.FindViewById<LinearLayout>(Resource.Id.layComandoFicha),
                    imgCmdFicha = view.FindViewById<ImageView>(Resource.Id.imgCmdFicha),
                    layComandoCxC = view.FindViewById<LinearLayout>(Resource.Id.layComandoCxC),
                    imgCmdCxC = view.FindViewById<ImageView>(Resource.Id.imgCmdCxC),
                    layComandoPrint = view.FindViewById <LinearLayout>(Resource.Id.layComandoPrint),
                    imgCmdPrint = view.FindViewById<ImageView>(Resource.Id.imgCmdPrint)

                };
                // The layout's original text colors are captured once, before any bind can turn
                // them red, so every later bind can restore them.
                holder.colorReferencia = holder.tvReferencia.TextColors;
                holder.colorNumero = holder.tvNumero.TextColors;
                holder.colorFecha = holder.tvFecha.TextColors;
                // Tapping the row body edits only when the listener allows it for the position the
                // row shows at tap time. The command buttons below call the listener directly, so
                // their visibility at bind time is what limits them.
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

                holder.imgCmdEnviar.Click += (s, e) =>
                {
                    _listenerComandos.Enviar(holder.Position);
                };

                holder.imgCmdFicha.Click += (s, e) =>
                {
                    _listenerComandos.VerFicha (holder.Position );
                };

                holder.imgCmdCxC.Click += (s, e) =>
                {
                    _listenerComandos.VerCxC (holder.Position );
                };

                holder.imgCmdPrint.Click += (s, e) =>
                {
                    _listenerComandos.Imprimir (holder.Position);
                };

            }
            // Kept current on every bind so the handlers wired at inflation act on the item now
            // shown by a recycled row.
            holder.Position = position;
            view.Tag = holder;

            ReciboVM item = _listado.Lista[position];


			// Every field of the row comes from item.Recibo cast to ReciboColectorDTO; any other
			// runtime type throws InvalidCastException. The reference is left-padded with zeros to
			// the width in parameter CerosRellenoReciboCol. A width of 6 and reference 42 give
			// "000042"; a value longer than the width is left as is.
			holder.tvReferencia.Text = ((ReciboColectorDTO)item.Recibo).Referencia.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoReciboCol"].Valor), '0');
			// A Numero of 0 is shown as "LOCAL"; any other number gets the same zero padding as
			// the reference.
			holder.tvNumero.Text = ((ReciboColectorDTO)item.Recibo).Numero == 0 ? "LOCAL" : ((ReciboColectorDTO)item.Recibo).Numero.ToString().PadLeft(Convert.ToInt32(Globals.Params["CerosRellenoReciboCol"].Valor), '0');
			holder.tvFecha.Text = item.Fecha.ToString("dd/MM/yyyy");
			holder.tvNombreCliente.Text = ((ReciboColectorDTO)item.Recibo).NombreCliente;
            // Amounts use the invariant culture with two decimals, so 1234.5 shows as "1,234.50"
            // whatever the device locale.
            holder.tvMtoFacturas.Text = ((ReciboColectorDTO)item.Recibo).TotalFacturas.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvMtoNDs.Text = ((ReciboColectorDTO)item.Recibo).TotalND.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvMtoNCs.Text = ((ReciboColectorDTO)item.Recibo).TotalNC.ToString("N2", CultureInfo.InvariantCulture);
            holder.tvTotal.Text = ((ReciboColectorDTO)item.Recibo).TotalRecibo.ToString("N2", CultureInfo.InvariantCulture);

            holder.tvReferencia.SetTextColor(holder.colorReferencia);
            holder.tvNumero.SetTextColor(holder.colorNumero);
            holder.tvFecha.SetTextColor(holder.colorFecha);

            // Status codes are compared as exact, case-sensitive strings; any code not listed
            // leaves imgEstado as it was.
            switch (((ReciboColectorDTO)item.Recibo).CodEstado)
            {
                case "REGISTRADO":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_action_circle_point);
                    break;
                case "PAGADO":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_action_circle_accept);
                    break;
                case "PAGADO_OFFLINE":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_action_circle_accept_red);
                    // Only this status sets the text colors; they are reset to the layout colors
                    // before the switch on every bind.
                    holder.tvReferencia.SetTextColor(Android.Graphics.Color.Red);
                    holder.tvNumero.SetTextColor(Android.Graphics.Color.Red);
                    holder.tvFecha.SetTextColor(Android.Graphics.Color.Red);
                    break;
                case "ANULADO":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_action_deny);
                    break;
            }

            // Each optional command is hidden first and shown only if the listener allows it for
            // this position. A recycled row thus never keeps buttons from the receipt it showed
            // before.
            holder.layComandoBorrar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeBorrarse(position))
            {
                holder.layComandoBorrar.Visibility = ViewStates.Visible;
            }
            holder.layComandoEnviar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeEnviarse(position))
            {
                holder.layComandoEnviar.Visibility = ViewStates.Visible;
            }

            holder.layComandoPrint.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeImprimirse(position))
            {
                holder.layComandoPrint.Visibility = ViewStates.Visible;
            }

            // The client file command is shown on every row, with no listener check.
            holder.layComandoFicha.Visibility = ViewStates.Visible;


            return view;
        }

        

        /// <summary>
        /// Row views, the captured original text colors, and the position currently shown; extends
        /// Java.Lang.Object so it can sit on the view's Tag.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }
            public TextView tvNumero { get; set; }
            public TextView tvReferencia { get; set; }
            public TextView tvFecha { get; set; }
			public TextView tvNombreCliente { get; set; }
            public TextView tvMtoFacturas { get; set; }
            public TextView tvMtoNDs { get; set; }
            public TextView tvMtoNCs { get; set; }
            public TextView tvTotal { get; set; }
            public Android.Content.Res.ColorStateList colorReferencia { get; set; }
            public Android.Content.Res.ColorStateList colorNumero { get; set; }
            public Android.Content.Res.ColorStateList colorFecha { get; set; }

            public ImageView imgEstado { get; set; }

            public LinearLayout layItem { get; set; }

			public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }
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
