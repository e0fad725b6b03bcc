/*
 * Binds a collection of ClienteVM items to client rows in an Android list and reuses row views
 * through a holder kept in each view's Tag. GetView either gets the holder back from a recycled
 * view or inflates item_cliente, looks up its widgets once, and wires the three command images to
 * the IComandosClientes listener at that moment. Each bind writes the row's current position into
 * the holder, so the click handlers report the row the view shows now and not the row it was
 * created for. SetLista swaps the backing collection and asks the list to redraw.
 */
using System;
using System.Collections.ObjectModel;

using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using BraviRia.Fragments;

using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    public class ClientesAdapter : BaseAdapter<ClienteVM>
    {
        /// <summary>
        /// Receives the ficha, CxC and vencidos commands; when it is null, GetView hides the whole
        /// command strip.
        /// </summary>
        IComandosClientes _listenerComandos;

        /// <summary>
        /// Replaces the backing collection. NotifyDataSetChanged makes the list read Count again
        /// and rebind the visible rows, so Count and the indexer read the new collection from then
        /// on.
        /// </summary>
        public void SetLista(ObservableCollection<ClienteVM> lista)
        {
            _lista = lista;
            NotifyDataSetChanged();
        }

        ObservableCollection<ClienteVM> _lista;
        LayoutInflater _inflater;

        /// <summary>
        /// Holds the widget references of one inflated row and the position it currently shows. It
        /// derives from Java.Lang.Object so that it can be stored in View.Tag.
        /// </summary>
        private class DetalleViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }

            public TextView txtCodigoCliente { get; set; }
            public TextView txtUbicCliente { get; set; }
            public TextView txtNombreCliente { get; set; }

            public TextView txtDireccion { get; set; }
          
            public LinearLayout layItem { get; set; }
           
            public LinearLayout layComandos { get; set; }
            public LinearLayout layComandoFicha { get; set; }
            public ImageView imgCmdFicha { get; set; }

            public LinearLayout layComandoCxC { get; set; }
            public ImageView imgCmdCxC { get; set; }

            public LinearLayout layComandoVencido { get; set; }
            public ImageView imgCmdVencido { get; set; }
        }

        public ClientesAdapter(LayoutInflater inflater, ObservableCollection<ClienteVM> lista, IComandosClientes listenerComandos)
        {
            _inflater = inflater;
            _lista = lista;
            _listenerComandos = listenerComandos;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override ClienteVM this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Uses the client's Id as the row id instead of the position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return _lista[position].Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DetalleViewHolder holder = null;

            View view = convertView;

            // A recycled view whose Tag is not a DetalleViewHolder gives null here and goes
            // through the inflate branch.
            if (view != null)
                holder = view.Tag as DetalleViewHolder;


            if (holder == null)
            {
                view = _inflater.Inflate(Resource.Layout.item_cliente, parent, false);

                holder = new DetalleViewHolder
                {
                    txtCodigoCliente = view.FindViewById<TextView>(Resource.Id.txtCodigoCliente),
                    txtUbicCliente = view.FindViewById<TextView>(Resource.Id.txtUbicCliente),
                    txtNombreCliente = view.FindViewById<TextView>(Resource.Id.txtNombreCliente),
                   
                    txtDireccion = view.FindViewById<TextView>(Resource.Id.txtDireccion),

                    layItem = view.FindViewById<LinearLayout>(Resource.Id.layItem),
                    
                    imgCmdFicha = view.FindViewById<ImageView>(Resource.Id.imgCmdFicha),
                    layComandos = view.FindViewById<LinearLayout>(Resource.Id.layComandos),
                    layComandoFicha = view.FindViewById<LinearLayout>(Resource.Id.layComandoFicha),
                    layComandoCxC = view.FindViewById<LinearLayout>(Resource.Id.layComandoCxC),
                    imgCmdCxC = view.FindViewById<ImageView>(Resource.Id.imgCmdCxC),
                    layComandoVencido = view.FindViewById<LinearLayout>(Resource.Id.layComandoVencido),
                    imgCmdVencido = view.FindViewById<ImageView>(Resource.Id.imgCmdVencido)
                };

                // Handlers are attached only when a row is first inflated, so a recycled row keeps
                // exactly one handler per image. They read holder.Position when the click happens,
                // not when they are attached.
                holder.imgCmdFicha.Click += (sender, e) =>
                {
                    _listenerComandos.VerFichaCliente(holder.Position);
                };

                holder.imgCmdCxC.Click += (sender, e) =>
                {
                    _listenerComandos.VerCxC(holder.Position);
                };

                holder.imgCmdVencido.Click += (sender, e) =>
                {
                    _listenerComandos.VerVencidos(holder.Position);
                };
            }

            // Must be refreshed on every bind: a view inflated for row 0 and later reused for row
            // 7 has to report 7 to the listener.
            holder.Position = position;

            view.Tag = holder;

            ClienteVM cliente = _lista[position];

            holder.txtCodigoCliente.Text = cliente.Codigo;
            holder.txtUbicCliente.Text = cliente.Ubicacion;
            holder.txtNombreCliente.Text = cliente.NombreCliente;
          

            holder.txtDireccion.Text = cliente.Cliente.Direccion;

            // The strips are set visible first and then hidden as a whole when there is no
            // listener, so the listener check alone decides whether a row shows commands.
            holder.layComandos.Visibility = ViewStates.Visible;
            holder.layComandoFicha.Visibility = ViewStates.Visible;
            holder.layComandoCxC.Visibility = ViewStates.Visible;
            
            if (_listenerComandos == null)
            {
                holder.layComandos.Visibility = ViewStates.Gone;
            }

            return view;

        }

    }
}
