/*
 * Binds the product catalogue to an Android list, one ListItemProducto row per ProductoVM showing
 * code, stock, name, supplier and a thumbnail. Views are recycled through a DetalleViewHolder kept
 * in the row's Tag, so child lookups and the click handler are set up only when a row is inflated.
 * The holder's Position is refreshed on every bind and read when the ficha image is tapped, so the
 * IComandosProducto listener receives the index the row currently shows. Thumbnails are fetched
 * from VentasBL on each bind and decoded to 120×120 bitmaps, and a placeholder drawable is used
 * when none is stored.
 */
using System;
using System.Collections.ObjectModel;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BraviRia.Fragments;
using BraviRia.Helpers;
using DorraNex.BL;
using DorraNex.ViewModel;
using Java.Lang;

namespace BraviRia.Adapters
{
    public class ProductosAdapter : BaseAdapter<ProductoVM>
    {
        /// <summary>
        /// Receives row commands. When it is null, the command area is hidden on every row.
        /// </summary>
        private IComandosProducto _listenerComandos;
        private ObservableCollection<ProductoVM> _lista;
        private LayoutInflater _inflater;

        public void SetLista(ObservableCollection<ProductoVM> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        public ProductosAdapter(LayoutInflater inflater, ObservableCollection<ProductoVM> lista, IComandosProducto listenerComandos)
        {
            _inflater = inflater;
            _lista = lista;
            _listenerComandos = listenerComandos;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override ProductoVM this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return _lista[position].Id;
        }

        /// <summary>
        /// A convertView whose Tag is not a DetalleViewHolder is discarded and a fresh row is
        /// inflated, so the holder and the view always belong together.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;

            var view = convertView;

            if (view != null)
            {
                holder = view.Tag as DetalleViewHolder;
            }

            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.ListItemProducto, parent, false);
                
                holder = new DetalleViewHolder
                {
                    txtCodProducto = view.FindViewById<TextView>(Resource.Id.txtCodProducto),
                    txtExistencia = view.FindViewById<TextView>(Resource.Id.txtExistencia),
                    txtNombreProducto = view.FindViewById<TextView>(Resource.Id.txtNombreProducto),
                    txtProveedor = view.FindViewById<TextView>(Resource.Id.txtProveedor),
                    imgProducto = view.FindViewById<ImageView>(Resource.Id.imgProducto),
                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layItem),
                    imgCmdFicha = view.FindViewById<ImageView>(Resource.Id.cmdFichaProducto),
                    layComandos = view.FindViewById<LinearLayout>(Resource.Id.layComandos),
                    layComandoFicha = view.FindViewById<LinearLayout>(Resource.Id.layComandoFicha)
                };

                // Subscribed once per inflated row. It reads holder.Position at tap time instead
                // of capturing position, which would go stale once the row is recycled for another
                // item.
                holder.imgCmdFicha.Click += (sender, e) =>
                {
                    _listenerComandos.VerFicha(holder.Position);
                };
            }

            // Must be set on every bind, including reuses, or a tap would report the previous
            // item's index.
            holder.Position = position;

            view.Tag = holder;

            var item = _lista[position];

            holder.txtCodProducto.Text = item.Codigo;
            // No culture is passed, so stock is grouped using the device's current culture.
            holder.txtExistencia.Text = item.Existencia.ToString("N0");
            holder.txtNombreProducto.Text = item.NombreProducto.Trim();
            holder.txtProveedor.Text = item.Proveedor.Trim();

            // Taxable products show their code in black and non-taxable ones in dark green.
            if (item.Producto.EsGravable)
            {
                holder.txtCodProducto.SetTextColor(Color.Black);
            }
            else
            {
                holder.txtCodProducto.SetTextColor(Color.DarkGreen);
            }

            if (_lista[position].Producto.TieneImagen == false)
            {
                holder.imgProducto.SetImageResource(Resource.Drawable.noimagenproducto120x120);
            }
            else
            {
                // Returns the stored thumbnail string or null. A product flagged as having an
                // image still falls back to the placeholder when nothing is stored.
                string imgstr = VentasBL.GetImagenThumbnailProd(_lista[position].Producto.Id);

                if (imgstr != null)
                {
                    holder.imgProducto.SetImageBitmap(Images.GetBitmapFromString(imgstr, 120, 120, false));
                }
                else
                {
                    holder.imgProducto.SetImageResource(Resource.Drawable.noimagenproducto120x120);
                }
            }
                        
            // Both command layouts are reset to visible on each bind, so visibility reflects this
            // bind and not a recycled row's earlier state.
            holder.layComandos.Visibility = ViewStates.Visible;
            holder.layComandoFicha.Visibility = ViewStates.Visible;

            if (_listenerComandos == null)
            {
                holder.layComandos.Visibility = ViewStates.Gone;
            }

            return view;
        }

        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }
            public TextView txtCodProducto { get; set; }
            public TextView txtExistencia { get; set; }
            public TextView txtNombreProducto { get; set; }
            public TextView txtProveedor { get; set; }
            public ImageView imgProducto { get; set; }
            public LinearLayout layItem { get; set; }
            public LinearLayout layComandos { get; set; }
            public LinearLayout layComandoFicha { get; set; }
            public ImageView imgCmdFicha { get; set; }
        }
    }
}
