/*
 * Lists catalog values as code and description columns. Each column's layout weight can be
 * overridden by the optional weights given to the constructor. Rows reuse the recycled view and
 * alternate between two background colors by position.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel;
using BraviRia.Fragments;
using DorraNex.Database;
using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    public class ValorCatalogoAdapter : BaseAdapter<ValorCatalogoVM>
    {
        List<ValorCatalogoVM> _lista;
        LayoutInflater _inflater;
		/// <summary>
		/// Optional layout weights for the code and description columns; null keeps the weight
		/// defined in the layout.
		/// </summary>
		int? _weightCol1;
		int? _weightCol2;

		public void SetLista(List<ValorCatalogoVM> lista) 
        {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public ValorCatalogoAdapter(LayoutInflater inflater, List<ValorCatalogoVM> lista, int? weightCol1, int? weightCol2)
        {
            _inflater = inflater;
            _lista = lista;
			_weightCol1 = weightCol1;
			_weightCol2 = weightCol2;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override ValorCatalogoVM this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No Java object is returned; items are read through the typed indexer and the id is
            // the position.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            if (view == null)
                view = _inflater.Inflate(Resource.Layout.list_item_codigo, parent, false);

			TextView tvCodigo = view.FindViewById<TextView>(Resource.Id.tvCodigo);
			TextView tvDescripcion = view.FindViewById<TextView>(Resource.Id.tvDescripcion);

            tvCodigo.Text = _lista[position].Codigo;
            tvDescripcion.Text = _lista[position].Descripcion;

			// The cast needs tvCodigo to sit inside a LinearLayout, or it throws
			// InvalidCastException. The params are assigned back so the new weight takes effect on
			// layout. The weight is the same for every row, so recycled views keep a correct
			// value.
			if (_weightCol1 != null) 
			{
				LinearLayout.LayoutParams lp = (LinearLayout.LayoutParams)tvCodigo.LayoutParameters;
				lp.Weight = (int)_weightCol1;
				tvCodigo.LayoutParameters = lp;
			}

			// Same override for the description column, with the same LinearLayout requirement.
			if (_weightCol2 != null) 
			{
				LinearLayout.LayoutParams lp = (LinearLayout.LayoutParams)tvDescripcion.LayoutParameters;
				lp.Weight = (int)_weightCol2;
				tvDescripcion.LayoutParameters = lp;
			}

			// Odd positions get the first color and even positions white, reset on every bind so
			// recycled rows follow their new position.
			view.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            return view;
        }
    }

}
