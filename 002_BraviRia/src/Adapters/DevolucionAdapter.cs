/*
 * Shows returns from a DevolucionListadoVM, one row per return with reference, central number,
 * date, client, return type, reason, total, a state icon and a strip of command buttons. The
 * IComandosPrincipal listener decides which commands each position allows and receives every tap
 * as a position. GetView inflates a row once with its holder and handlers, then on each bind sets
 * the holder's position, the texts, a highlighted or normal style depending on whether the return
 * is for expired product, the state icon and the visibility of each command. SetLista replaces the
 * listing, and Refresh redraws after the listing's own contents change.
 */
using System.Globalization;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MobileDataModel.DTO;
using BraviRia.Fragments;
using DorraNex.BL;
using DorraNex.Utils;
using DorraNex.ViewModel;

namespace BraviRia.Adapters {
    public class DevolucionAdapter : BaseAdapter<DevolucionVM> {
        /// <summary>
        /// Answers the can-edit, delete, send, print and void checks and carries out edit, delete,
        /// send, detail, CxC, print and void actions, all keyed by list position.
        /// </summary>
        private IComandosPrincipal _listenerComandos;
        private DevolucionListadoVM _listado;
        private LayoutInflater _inflater;

        public void Refresh() {
            // Redraws without replacing the listing, for use after a return inside it has been
            // changed or removed.
            this.NotifyDataSetChanged();
        }

        public void SetLista(DevolucionListadoVM listado) {
            _listado = listado;
            this.NotifyDataSetChanged();
        }

        public DevolucionAdapter(LayoutInflater inflater, DevolucionListadoVM listado, IComandosPrincipal listenerComandos) {
            _inflater = inflater;
            _listado = listado;
            _listenerComandos = listenerComandos;
        }

        /// <summary>
        /// Count and the indexer read _listado.Lista, so the listing and its Lista must be set
        /// before the list view draws.
        /// </summary>
        public override int Count => _listado.Lista.Count;

        public override DevolucionVM this[int position] => _listado.Lista[position];

        public override Object GetItem(int position) {
            // Builds a Java object from the DevolucionVM through ToJavaObject.
            return _listado.Lista[position].ToJavaObject<DevolucionVM>();
        }

        public override long GetItemId(int position) {
            // Row ids are the return's local id, so an id keeps pointing at the same return if the
            // list order changes.
            return _listado.Lista[position].Devolucion.IdLocal;
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            DetalleViewHolder holder = null;

            // Reuse depends on the Tag holding this adapter's holder; a view without one is
            // replaced by a fresh inflate.
            if (convertView != null) holder = convertView.Tag as DetalleViewHolder;

            if (holder == null) {
                convertView = _inflater.Inflate(Resource.Layout.item_dev, parent, false);

                holder = new DetalleViewHolder {
                    tvReferencia = convertView.FindViewById<TextView>(Resource.Id.tvReferencia),
                    tvNumero = convertView.FindViewById<TextView>(Resource.Id.tvNumero),
                    tvFecha = convertView.FindViewById<TextView>(Resource.Id.tvFecha),
                    tvNombreCliente = convertView.FindViewById<TextView>(Resource.Id.tvNombreCliente),
                    tvTipoDev = convertView.FindViewById<TextView>(Resource.Id.tvTipoDev),
                    tvMotivoDev =  convertView.FindViewById<TextView>(Resource.Id.tvMotivoDev),
                    tvTotal = convertView.FindViewById<TextView>(Resource.Id.tvTotal),
                    imgEstado = convertView.FindViewById<ImageView>(Resource.Id.imgEstado),
                    layItem = convertView.FindViewById<LinearLayout>(Resource.Id.layItem),
                    layComandoBorrar = convertView.FindViewById<LinearLayout>(Resource.Id.layComandoBorrar),
                    imgCmdBorrar = convertView.FindViewById<ImageView>(Resource.Id.imgCmdBorrar),
                    layComandoEnviar = convertView.FindViewById<LinearLayout>(Resource.Id.layComandoEnviar),
                    imgCmdEnviar = convertView.FindViewById<ImageView>(Resource.Id.imgCmdEnviar),
                    layComandoFicha = convertView.FindViewById<LinearLayout>(Resource.Id.layComandoFicha),
                    imgCmdFicha = convertView.FindViewById<ImageView>(Resource.Id.imgCmdFicha),
                    layComandoCxC = convertView.FindViewById<LinearLayout>(Resource.Id.layComandoCxC),
                    imgCmdCxC = convertView.FindViewById<ImageView>(Resource.Id.imgCmdCxC),
                    layComandoPrint = convertView.FindViewById<LinearLayout>(Resource.Id.layComandoPrint),
                    imgCmdPrint = convertView.FindViewById<ImageView>(Resource.Id.imgCmdPrint),
                    layComandoAnular = convertView.FindViewById<LinearLayout>(Resource.Id.layComandoAnular),
                    imgCmdAnular = convertView.FindViewById<ImageView>(Resource.Id.imgCmdAnular)
                };

                // Handlers are wired once per inflated row and read holder.Position when tapped,
                // so after recycling they act on whatever return the row now shows.
                holder.layItem.Click += (sender, e) => {
                    // Tapping the row body edits only when the listener allows editing for that
                    // position.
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

                // The detail, CxC, print and void buttons pass the current position straight to
                // the listener without a check here; the visibility rules below decide which of
                // them can be reached.
                holder.imgCmdFicha.Click += (sender, e) => {
                    _listenerComandos.VerFicha(holder.Position);
                };

                holder.imgCmdCxC.Click += (sender, e) => {
                    _listenerComandos.VerCxC(holder.Position);
                };

                holder.imgCmdPrint.Click += (sender, e) => {
                    _listenerComandos.Imprimir(holder.Position);
                };

                holder.imgCmdAnular.Click += (sender, e) => {
                    _listenerComandos.Anular(holder.Position);
                };
            }

            // Updated on every bind, including reuse, because all the click handlers above depend
            // on it.
            holder.Position = position;
            convertView.Tag = holder;

            var item = _listado.Lista[position];

            // Both reference and central number are turned into display text by
            // DevolucionesBL.GetNumeroDev rather than padded here.
            holder.tvReferencia.Text = DevolucionesBL.GetNumeroDev(item.Devolucion.Referencia);
            holder.tvNumero.Text = DevolucionesBL.GetNumeroDev(item.Devolucion.NumeroCentral);
            // The stored date goes through ToDate and is shown as day/month/four-digit year.
            holder.tvFecha.Text = item.Devolucion.Fecha.ToDate().ToString("dd/MM/yyyy");
            holder.tvNombreCliente.Text = item.Devolucion.NombreCliente;
            holder.tvTipoDev.Text = item.Devolucion.TipoTramite;
            // Invariant N2, e.g. 1234 shows as "1,234.00".
            holder.tvTotal.Text = item.Devolucion.Total.ToString("N2", CultureInfo.InvariantCulture);

            // A return of expired product replaces the reason with a fixed label and shows the
            // reason, type and total in a highlight color and bold.
            if (item.Devolucion.DeVencido) {
                holder.tvMotivoDev.Text = "PRODUCTO VENCIDO";
                holder.tvMotivoDev.SetTextColor(Color.ParseColor("#e91e63"));
                holder.tvMotivoDev.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
                holder.tvTipoDev.SetTextColor(Color.ParseColor("#e91e63"));
                holder.tvTipoDev.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
                holder.tvTotal.SetTextColor(Color.ParseColor("#e91e63"));
                holder.tvTotal.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
            }
            else {
                // This branch must reset color and typeface as well as text: a recycled row that
                // showed an expired-product return would otherwise keep the bold highlight. The
                // normal color is copied from the date field, which this adapter never restyles.
                holder.tvMotivoDev.Text = item.Devolucion.DescMotivo;
                holder.tvMotivoDev.SetTextColor(holder.tvFecha.TextColors);
                holder.tvTipoDev.SetTextColor(holder.tvFecha.TextColors);
                holder.tvTotal.SetTextColor(holder.tvFecha.TextColors);
                holder.tvMotivoDev.SetTypeface(Typeface.Default, TypefaceStyle.Normal);
                holder.tvTipoDev.SetTypeface(Typeface.Default, TypefaceStyle.Normal);
                holder.tvTotal.SetTypeface(Typeface.Default, TypefaceStyle.Normal);
            }

            // Only the three state codes listed set an icon; any other code leaves the image view
            // unchanged.
            switch (item.Devolucion.CodEstado) {
                case "REGISTRADA":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_edit_24px);
                    break;
                case "ENVIADA":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_assignment_turned_in_24px);
                    break;
                case "PREREGISTRADA":
                    holder.imgEstado.SetImageResource(Resource.Drawable.ic_pictures_24px);
                    break;
            }

            // Each command starts hidden and becomes visible only if the listener allows it for
            // this position, so buttons never carry over from the return a recycled row showed
            // before.
            holder.layComandoBorrar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeBorrarse(position)) {
                holder.layComandoBorrar.Visibility = ViewStates.Visible;
            }

            holder.layComandoEnviar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeEnviarse(position)) {
                holder.layComandoEnviar.Visibility = ViewStates.Visible;
            }

            holder.layComandoPrint.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeImprimirse(position)) {
                holder.layComandoPrint.Visibility = ViewStates.Visible;
            }

            holder.layComandoAnular.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeAnularse(position)) {
                holder.layComandoAnular.Visibility = ViewStates.Visible;
            }

            // The detail command is shown on every row with no listener check.
            holder.layComandoFicha.Visibility = ViewStates.Visible;

            return convertView;
        }

        /// <summary>
        /// Holds the row's text fields, state icon and command views with the position currently
        /// shown, and inherits Java.Lang.Object so it can sit in a view's Tag.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object {
            public int Position { get; set; }
            public TextView tvNumero { get; set; }
            public TextView tvReferencia { get; set; }
            public TextView tvFecha { get; set; }
            public TextView tvNombreCliente { get; set; }
            public TextView tvTipoDev { get; set; }
            public TextView tvMotivoDev { get; set; }
            public TextView tvTotal { get; set; }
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
            public LinearLayout layComandoAnular { get; set; }
            public ImageView imgCmdAnular { get; set; }
        }
    }
}
