/*
 * Shows bank deposits from a DepositoBancoListadoVM, one row per deposit with number, reference,
 * date, bank, currency, slip number, amount, a state icon and delete and send buttons. Decisions
 * about what a row may do come from the IComandosDepositoListener: GetView asks it whether delete
 * and send are allowed for each position, and taps on the row or buttons are passed back to it as
 * positions. A view holder in each row's Tag keeps the looked-up views and the position currently
 * shown, which the click handlers read. SetLista swaps the whole listing, while Refresh redraws
 * the same listing after its contents change.
 */
using System.Globalization;
using Android.Views;
using Android.Widget;
using Java.Lang;
using BraviRia.Fragments;
using DorraNex;
using DorraNex.ViewModel;

namespace BraviRia.Adapters {
    public class DepositosAdapter : BaseAdapter<DepositoBancoVM> {
        /// <summary>
        /// Receives edit, delete and send requests and answers the can-edit, can-delete and
        /// can-send checks, always by list position.
        /// </summary>
        private IComandosDepositoListener _listenerComandos;
        private DepositoBancoListadoVM _listado;
        private LayoutInflater _inflater;

        public void Refresh() {
            // Redraws from the current listing without replacing it, for use after items inside it
            // have changed.
            this.NotifyDataSetChanged();
        }

        public void SetLista(DepositoBancoListadoVM listado) {
            _listado = listado;
            this.NotifyDataSetChanged();
        }

        public DepositosAdapter(LayoutInflater inflater, DepositoBancoListadoVM listado, IComandosDepositoListener listenerComandos) {
            _inflater = inflater;
            _listado = listado;
            _listenerComandos = listenerComandos;
        }

        /// <summary>
        /// Count and the indexer both go through _listado.Lista, so the listing and its Lista must
        /// be set before the list view asks for rows.
        /// </summary>
        public override int Count => _listado.Lista.Count;

        public override DepositoBancoVM this[int position] => _listado.Lista[position];

        public override Object GetItem(int position) {
            // Hands back a Java object built from the DepositoBancoVM through ToJavaObject.
            return _listado.Lista[position].ToJavaObject<DepositoBancoVM>();
        }

        public override long GetItemId(int position) {
            // Row ids are the deposit's local id rather than the position, so an id stays tied to
            // the same deposit when the list is reordered.
            return _listado.Lista[position].Deposito.IdLocal;
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            DetalleViewHolder holder = null;

            // A recycled view is reused only if its Tag holds this adapter's holder; otherwise a
            // new row is inflated.
            if (convertView != null) holder = convertView.Tag as DetalleViewHolder;

            if (holder == null) {
                convertView = _inflater.Inflate(Resource.Layout.item_dep_banco, parent, false);

                holder = new DetalleViewHolder {
                    tvNumero = convertView.FindViewById<TextView>(Resource.Id.tvNumero),
                    tvReferencia = convertView.FindViewById<TextView>(Resource.Id.tvReferencia),
                    tvFecha = convertView.FindViewById<TextView>(Resource.Id.tvFecha),
                    tvNombreBanco = convertView.FindViewById<TextView>(Resource.Id.tvNombreBanco),
                    tvNombreMoneda = convertView.FindViewById<TextView>(Resource.Id.tvNombreMoneda),
                    tvTotal = convertView.FindViewById<TextView>(Resource.Id.tvTotal),
                    tvNumMinuta = convertView.FindViewById<TextView>(Resource.Id.tvNumMinuta),
                    imgEstado = convertView.FindViewById<ImageView>(Resource.Id.imgEstado),
                    layItem = convertView.FindViewById<LinearLayout>(Resource.Id.layItem),
                    imgCmdBorrar = convertView.FindViewById<ImageView>(Resource.Id.imgCmdBorrar),
                    imgCmdEnviar = convertView.FindViewById<ImageView>(Resource.Id.imgCmdEnviar),
                    layComandos = convertView.FindViewById<LinearLayout>(Resource.Id.layComandos),
                    layComandoBorrar = convertView.FindViewById<LinearLayout>(Resource.Id.layComandoBorrar),
                    layComandoEnviar = convertView.FindViewById<LinearLayout>(Resource.Id.layComandoEnviar),
                };

                // Handlers are attached once, when the row is created, and read holder.Position at
                // tap time; since Position is updated on each bind, a recycled row reports the
                // deposit it currently shows, not the one it was created for.
                holder.layItem.Click += (sender, e) => {
                    // A row tap only opens the editor when the listener allows editing for that
                    // position; otherwise the tap does nothing.
                    if (_listenerComandos.PuedeEditarse(holder.Position)) {
                        _listenerComandos.Editar(holder.Position);
                    }
                };

                holder.imgCmdBorrar.Click += (sender, e) => {
                    _listenerComandos.Eliminar(holder.Position);
                };

                holder.imgCmdEnviar.Click += (sender, e) => {
                    _listenerComandos.Enviar(holder.Position);
                };
            }

            // Must be set on every bind, including reuse, because the click handlers above rely on
            // it to know which deposit was tapped.
            holder.Position = position;
            convertView.Tag = holder;

            var item = _listado.Lista[position];

            // A deposit numbered 0 shows "LOCAL"; any other number is zero-padded to the
            // CerosRellenoNumPedido width, e.g. 57 with width 5 becomes "00057".
            holder.tvNumero.Text = (item.Numero == 0) ? "LOCAL" : item.Numero.ToString().PadLeft(System.Convert.ToInt32(Globals.Params["CerosRellenoNumPedido"].Valor), '0');
            // The reference is padded with its own width parameter, CerosRellenoNumRefPedido, so
            // it can differ from the number's width.
            holder.tvReferencia.Text = item.Referencia.ToString().PadLeft(System.Convert.ToInt32(Globals.Params["CerosRellenoNumRefPedido"].Valor), '0');
            holder.tvFecha.Text = item.Fecha.ToString("dd/MM/yyyy");
            holder.tvNombreBanco.Text = item.NombreBanco;
            holder.tvNombreMoneda.Text = item.Moneda.Descripcion;
            holder.tvNumMinuta.Text = item.NumeroMinuta;
            // Invariant N2, e.g. 750.5 shows as "750.50".
            holder.tvTotal.Text = item.Monto.ToString("N2", CultureInfo.InvariantCulture);

            // Only states "P" and "E" set an icon; other state codes leave the image view as it
            // is.
            switch (item.Estado) {
                case "P":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_edit_24px);
                    break;
                case "E":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_assignment_turned_in_24px);
                    break;
            }

            // Each command is first hidden and then shown only if the listener allows it, so a
            // recycled row never keeps buttons from the deposit it showed before.
            holder.layComandos.Visibility = ViewStates.Visible;
            holder.layComandoBorrar.Visibility = ViewStates.Gone;

            if (_listenerComandos.PuedeBorrarse(position)) {
                holder.layComandoBorrar.Visibility = ViewStates.Visible;
            }

            holder.layComandoEnviar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeEnviarse(position)) {
                holder.layComandoEnviar.Visibility = ViewStates.Visible;
            }

            return convertView;
        }

        /// <summary>
        /// Holds the row's views and the position it currently shows, and inherits Java.Lang.Object
        /// so it can be stored in a view's Tag.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object {
            public int Position { get; set; }
            public TextView tvNumero { get; set; }
            public TextView tvReferencia { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvNombreBanco { get; set; }
            public TextView tvNumMinuta { get; set; }
            public TextView tvNombreMoneda { get; set; }
            public TextView tvTotal { get; set; }
            public ImageView imgEstado { get; set; }
            public LinearLayout layItem { get; set; }
            public LinearLayout layComandos { get; set; }
            public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }
            public LinearLayout layComandoEnviar { get; set; }
            public ImageView imgCmdEnviar { get; set; }
        }
    }
}
