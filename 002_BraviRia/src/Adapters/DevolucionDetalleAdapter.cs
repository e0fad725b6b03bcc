/*
 * Binds each return-detail view model to a list row: the product, the invoiced and returned
 * quantities and amounts and, when the product requires lots, a nested list of its lots that are
 * not deleted. User actions are not handled here. They go to the IComandosDevolucionDetalle
 * listener, either by row position (edit, delete, view sheet, add lot) or by a detail and lot
 * index pair (edit or delete a lot). The same listener also controls visibility, because
 * PuedeEditarse and PuedeBorrarse are asked again on every bind. The _deFactura flag is fixed at
 * construction and picks between a row that shows the invoice columns and one that widens the
 * product name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using BraviRia.Fragments;
using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    public class DevolucionDetalleAdapter : BaseAdapter<DevolucionDetalleVM>
    {
        //Listener escuchar cuando se haga uno de los comandos
        IComandosDevolucionDetalle _listenerComandos;
        /// <summary>
        /// Backing list read directly by Count, the indexer and GetView, so a null list makes Count
        /// throw a NullReferenceException.
        /// </summary>
        List<DevolucionDetalleVM> _lista;
        Android.Views.LayoutInflater _inflater;
        /// <summary>
        /// When true, rows show the invoice-quantity columns and the add-lot command stays hidden;
        /// it is set only in the constructor, so it holds for the adapter's lifetime.
        /// </summary>
        bool _deFactura;


        /// <summary>
        /// Swaps the backing list by reference and notifies the list view so it asks for views
        /// again; the list is not copied, so later edits to it appear only after another notify.
        /// </summary>
        public void SetLista(List<DevolucionDetalleVM> lista)
        {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public DevolucionDetalleAdapter(Android.Views.LayoutInflater inflater, List<DevolucionDetalleVM> lista, bool deFactura,
            IComandosDevolucionDetalle listenerComandos) : base()
        {
            _inflater = inflater;
            _lista = lista;
            _listenerComandos = listenerComandos;
            _deFactura = deFactura;
        }

        public override int Count { get { return _lista.Count; } }

        public override DevolucionDetalleVM this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return _lista[position].ToJavaObject();
        }

        public override long GetItemId(int position)
        {
            // The detail's local id becomes the row id, so ids stay distinct only if IdLocal
            // values are distinct within the list.
            var id = _lista[position].Detalle.IdLocal;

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

            // A recycled row whose tag is not a DetalleViewHolder is treated like a missing row
            // and inflated anew.
            if (holder == null)
            {
                //Crear el tag de nuevo
                row = _inflater.Inflate(Resource.Layout.item_devolucion_detalle, parent, false);
                holder = new DetalleViewHolder
                {
                    layLotes = row.FindViewById<LinearLayout>(Resource.Id.layLotes),
                    layLvLotes = row.FindViewById<LinearLayout>(Resource.Id.layLvLotes),

                    layCantsFactura = row.FindViewById<LinearLayout>(Resource.Id.layCantsFactura),
                    layEtiquetasCantFactura = row.FindViewById<LinearLayout>(Resource.Id.layEtiquetasCantFactura),

                    tvProducto = row.FindViewById<TextView>(Resource.Id.tvProducto),
                    tvCantFac = row.FindViewById<TextView>(Resource.Id.tvCantFac),
                    tvBonifFac = row.FindViewById<TextView>(Resource.Id.tvBonifFac),
                    tvPromFac = row.FindViewById<TextView>(Resource.Id.tvPromFac),
                    tvDescFac = row.FindViewById<TextView>(Resource.Id.tvDescFac),
                    tvTotalFac = row.FindViewById<TextView>(Resource.Id.tvTotalFac),

                    tvCant = row.FindViewById<TextView>(Resource.Id.tvCant),
                    tvBonif = row.FindViewById<TextView>(Resource.Id.tvBonif),
                    tvPrecio = row.FindViewById<TextView>(Resource.Id.tvPrecio),
                    tvSubtotal = row.FindViewById<TextView>(Resource.Id.tvSubtotal),
                    tvMtoBonif = row.FindViewById<TextView>(Resource.Id.tvMtoBonif),
                    tvImpuesto = row.FindViewById<TextView>(Resource.Id.tvImpuesto),
                    tvTotal = row.FindViewById<TextView>(Resource.Id.tvTotal),

                    layItem = row.FindViewById<LinearLayout>(Resource.Id.layItem),
                    layComandos = row.FindViewById<LinearLayout>(Resource.Id.layComandos),

                    layComandoAddLote = row.FindViewById<LinearLayout>(Resource.Id.layComandoAddLote),
                    imgCmdAddLote = row.FindViewById<ImageView>(Resource.Id.imgCmdAddLote),

                    layComandoBorrar = row.FindViewById<LinearLayout>(Resource.Id.layComandoBorrar),
                    imgCmdBorrar = row.FindViewById<ImageView>(Resource.Id.imgCmdBorrar),

                    layComandoFicha = row.FindViewById<LinearLayout>(Resource.Id.layComandoFicha),
                    imgCmdFicha = row.FindViewById<ImageView>(Resource.Id.imgCmdFicha),
                };

                // Handlers are attached once per inflated row and read holder.Position at click
                // time, so after recycling they act on the position bound most recently, not the
                // one current when they were created.
                holder.layItem.Click += delegate
                {
                    // Tapping the row opens the editor only when the listener allows editing for
                    // that position; otherwise the tap does nothing.
                    if (_listenerComandos.PuedeEditarse(holder.Position))
                        _listenerComandos.Editar(holder.Position);
                };

                holder.imgCmdBorrar.Click += delegate
                {
                    _listenerComandos.Eliminar(holder.Position);
                };

                holder.imgCmdFicha.Click += delegate
                {
                    _listenerComandos.VerFicha(holder.Position);
                };

                holder.imgCmdAddLote.Click += delegate
                {
                    _listenerComandos.AgregarLote(holder.Position);
                };
            }

            //Nueva posicion en el holder
            holder.Position = position;

            //Asignar el holder al View
            row.Tag = holder;

            var item = _lista[position];

            if (item.Detalle.LoteRequerido)
            {
                holder.layLotes.Visibility = ViewStates.Visible;
                holder.layLvLotes.Visibility = ViewStates.Visible;

                // Deleted lots are filtered out first, so the index i below counts within this
                // filtered list, not item.Lotes: with lots A, B (deleted), C in row 2, C gets the
                // tag "2|1".
                holder.Lotes = item.Lotes.Where(x => !x.Lote.Deleted).ToList();
                // A recycled row still holds the lot views of its previous item, so they are
                // removed before the rebuild.
                holder.layLotes.RemoveAllViews();

                for (var i = 0; i < holder.Lotes.Count; i++)
                {
                    DevolucionDetalleLoteVM detLote = holder.Lotes[i];

                    // Each lot row is inflated fresh on every bind, so the click handlers added
                    // below are attached only once per lot view.
                    var row2 = _inflater.Inflate(Resource.Layout.item_devolucion_detalle_lotes, parent, false);

                    var tvLote = row2.FindViewById<TextView>(Resource.Id.tvLote);
                    var tvFecha = row2.FindViewById<TextView>(Resource.Id.tvFecha);
                    var tvDespachado = row2.FindViewById<TextView>(Resource.Id.tvDespachado);
                    var tvDevolver = row2.FindViewById<TextView>(Resource.Id.tvDevolver);

                    var layItem = row2.FindViewById<LinearLayout>(Resource.Id.layItem);

                    var imgBorrarLote = row2.FindViewById<ImageView>(Resource.Id.imgBorrarLote);

                    // Detail and lot indexes are packed into the tag as "detail|lot", for example
                    // "3|0" for the first visible lot of row 3, and the click handlers split it
                    // back into two integers.
                    imgBorrarLote.Tag = $"{position}|{i}";
                    layItem.Tag = $"{position}|{i}";

                    tvLote.Text = detLote.Lote.NumeroLote;
                    tvFecha.Text = DorraNex.Utils.DateHelper.ToDate(detLote.Lote.FechaVencimiento).ToString("dd/MM/yyyy");
                    tvDespachado.Text = detLote.Lote.CantidadDespachada.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
                    tvDevolver.Text = detLote.Lote.CantidadDevuelta.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);

                    // When the listener refuses editing for the detail, its lot rows are
                    // read-only: the delete icon is hidden and no click handlers are attached.
                    if (!_listenerComandos.PuedeEditarse(holder.Position))
                    {
                        imgBorrarLote.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        imgBorrarLote.Visibility = ViewStates.Visible;

                        imgBorrarLote.Click += delegate (object sender, EventArgs e)
                        {
                            var arrTag = ((View)sender).Tag.ToString().Split('|');
                            var posDetalle = Convert.ToInt32(arrTag[0]);
                            var posLote = Convert.ToInt32(arrTag[1]);

                            _listenerComandos.EliminarLote(posDetalle, posLote);
                        };

                        layItem.Click += delegate (object sender, EventArgs e)
                        {
                            var arrTag = ((View)sender).Tag.ToString().Split('|');
                            var posDetalle = Convert.ToInt32(arrTag[0]);
                            var posLote = Convert.ToInt32(arrTag[1]);

                            _listenerComandos.EditarLote(posDetalle, posLote);
                        };
                    }
                    holder.layLotes.AddView(row2);
                }
            }
            else
            {
                holder.layLotes.Visibility = ViewStates.Gone;
                holder.layLvLotes.Visibility = ViewStates.Gone;
            }

            holder.tvProducto.Text = item.Detalle.NombreProducto;


            // With the invoice columns shown, the product name gets weight 50 and shares the line;
            // otherwise it gets weight 100. The params are assigned back so the view applies the
            // new weight.
            if (_deFactura)
            {
                holder.layEtiquetasCantFactura.Visibility = ViewStates.Visible;
                holder.layCantsFactura.Visibility = ViewStates.Visible;

                var param = (LinearLayout.LayoutParams)holder.tvProducto.LayoutParameters;
                param.Weight = 50f;
                holder.tvProducto.LayoutParameters = param;
            }
            else
            {
                holder.layEtiquetasCantFactura.Visibility = ViewStates.Gone;
                holder.layCantsFactura.Visibility = ViewStates.Gone;

                var param = (LinearLayout.LayoutParams)holder.tvProducto.LayoutParameters;
                param.Weight = 100f;
                holder.tvProducto.LayoutParameters = param;
            }

            // The invoice columns are filled even when hidden. N0 gives whole numbers and N2 two
            // decimals, with comma grouping and a dot decimal under the invariant culture, so
            // 1234.5 shows as 1,234.50 in N2.
            holder.tvCantFac.Text = item.Detalle.CantidadOrdenada.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvBonifFac.Text = item.Detalle.CantidadBonificada.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvPromFac.Text = item.Detalle.CantidadPromocionada.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvDescFac.Text = item.Detalle.Descuento.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvTotalFac.Text = item.Detalle.TotalProducto.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);

            holder.tvCant.Text = item.Detalle.CantidadDevolver.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvBonif.Text = item.Detalle.BonificacionVen.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvPrecio.Text = item.Detalle.Precio.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvSubtotal.Text = item.Detalle.Subtotal.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvMtoBonif.Text = item.Detalle.MontoBonifVen.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvImpuesto.Text = item.Detalle.ImpuestoVen.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            holder.tvTotal.Text = item.Detalle.TotalVen.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);

            // Reset to hidden first because a recycled row may still show the icon from its
            // previous item.
            holder.imgCmdBorrar.Visibility = ViewStates.Gone;
            if (_listenerComandos.PuedeBorrarse(position))
            {
                holder.imgCmdBorrar.Visibility = ViewStates.Visible;
            }

            holder.imgCmdAddLote.Visibility = ViewStates.Gone;
            // Add-lot appears only for details that require lots and can be edited, and never when
            // _deFactura is true.
            if (item.Detalle.LoteRequerido && _listenerComandos.PuedeEditarse(position))
            {
                if (!_deFactura)
                {
                    holder.imgCmdAddLote.Visibility = ViewStates.Visible;
                }
            }

            return row;
        }

        /// <summary>
        /// Kept in row.Tag, which is why it derives from Java.Lang.Object, so a recycled row keeps
        /// the child views it already looked up; Position is rewritten on every bind and Lotes
        /// holds the filtered lots of the last item bound.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }
            public List<DevolucionDetalleLoteVM> Lotes { get; set; }

            public LinearLayout layEtiquetasCantFactura { get; set; }
            public LinearLayout layCantsFactura { get; set; }

            public TextView tvProducto { get; set; }
            public TextView tvCantFac { get; set; }
            public TextView tvBonifFac { get; set; }
            public TextView tvPromFac { get; set; }
            public TextView tvDescFac { get; set; }
            public TextView tvTotalFac { get; set; }

            public TextView tvCant { get; set; }
            public TextView tvBonif { get; set; }
            public TextView tvPrecio { get; set; }
            public TextView tvSubtotal { get; set; }
            public TextView tvMtoBonif { get; set; }
            public TextView tvImpuesto { get; set; }
            public TextView tvTotal { get; set; }

            public LinearLayout layItem { get; set; }
            public LinearLayout layComandos { get; set; }

            public LinearLayout layLotes { get; set; }
            public LinearLayout layLvLotes { get; set; }

            public LinearLayout layComandoAddLote { get; set; }
            public ImageView imgCmdAddLote { get; set; }

            public LinearLayout layComandoBorrar { get; set; }
            public ImageView imgCmdBorrar { get; set; }

            public LinearLayout layComandoFicha { get; set; }
            public ImageView imgCmdFicha { get; set; }


        }
    }
}
