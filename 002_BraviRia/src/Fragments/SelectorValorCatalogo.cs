/*
 * Shows a dialog that lists catalog values in two columns, passes the value the user taps to a
 * callback, and then closes itself. The title, column titles and optional column weights come in
 * through the constructor. The weights are applied to the header cells and also given to
 * ValorCatalogoAdapter, so the rows line up with the header. When a second, fuller list is
 * supplied, a switch appears that moves the adapter between the two lists, and the click handler
 * reads the switch to know which list the tapped position belongs to.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;
using Google.Android.Material.FloatingActionButton;

using BraviRia.Adapters;
using DorraNex.BL;
using DorraNex.ViewModel;

using Environment = System.Environment;

namespace BraviRia.Fragments
{ 
    public class SelectorValorCatalogo : AndroidX.Fragment.App.DialogFragment
    {
        String _titulo;
        String _tituloCol1;
        String _tituloCol2;

        int? _weightCol1;
        int? _weightCol2;
       

        /// <summary>
        /// The other list, shown while the switch is on. It is null when the shorter constructor is
        /// used, which also keeps the switch hidden.
        /// </summary>
        List<ValorCatalogoVM> _valoresOrig = null;
        List<ValorCatalogoVM> _valores;

        TextView tvTitulo = null;
        TextView tvCodigo = null;
        TextView tvDescripcion = null;
      
        Dialog dialog = null;

        private ListView lvItems;
        private ValorCatalogoAdapter adapter;
        LinearLayout layMostrarTodos;
        Switch switchMostrarTodos;

        Action<ValorCatalogoVM> _onValorSeleccionado;

        /// <summary>
        /// Creates a selector over a single list; no switch is shown.
        /// </summary>
        public SelectorValorCatalogo(List<ValorCatalogoVM>  valores, String titulo, String tituloCol1, String tituloCol2, int? weightCol1, int? weightCol2, Action<ValorCatalogoVM> onValorSeleccionado)
        {
            _valores = valores;

            _titulo = titulo;
            _tituloCol1 = tituloCol1;
            _tituloCol2 = tituloCol2;
            _weightCol1 = weightCol1;
            _weightCol2 = weightCol2;
           

            _onValorSeleccionado = onValorSeleccionado;
        }

        public SelectorValorCatalogo(List<ValorCatalogoVM> valoresOrig, List<ValorCatalogoVM>  valores, String titulo, String tituloCol1, String tituloCol2, int? weightCol1, int? weightCol2, Action<ValorCatalogoVM> onValorSeleccionado)
        {
            _valoresOrig = valoresOrig;
            _valores = valores;

            _titulo = titulo;
            _tituloCol1 = tituloCol1;
            _tituloCol2 = tituloCol2;
            _weightCol1 = weightCol1;
            _weightCol2 = weightCol2;

            _onValorSeleccionado = onValorSeleccionado;
        }

        /// <summary>
        /// Requests NoTitle before the window is shown, because the layout shows the title in its
        /// own tvTitulo view.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);

            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View v = inflater.Inflate(Resource.Layout.frag_selector_valor, container, false);

            tvTitulo = v.FindViewById<TextView>(Resource.Id.tvTitulo);
            tvCodigo = v.FindViewById<TextView>(Resource.Id.tvCodigo);
            tvDescripcion = v.FindViewById<TextView>(Resource.Id.tvDescripcion);
            layMostrarTodos = v.FindViewById<LinearLayout>(Resource.Id.layMostrarTodos);
            switchMostrarTodos = v.FindViewById<Switch>(Resource.Id.switchMostrarTodos);

            // Hidden by default. It is made visible, and given its handler, only when a second
            // list exists.
            layMostrarTodos.Visibility = ViewStates.Gone;

            if (_valoresOrig != null)
            {
                layMostrarTodos.Visibility = ViewStates.Visible;
                switchMostrarTodos.CheckedChange += SwitchMostrarTodos_CheckedChange;
            }

            tvTitulo.Text = _titulo;

            // A null or blank column title leaves the header text from the layout in place.
            if(!String.IsNullOrWhiteSpace(_tituloCol1))
            {
                tvCodigo.Text = _tituloCol1;
            }

            if (!String.IsNullOrWhiteSpace(_tituloCol2))
            {
                tvDescripcion.Text = _tituloCol2;
            }
        
            // The weight replaces the header cell's LinearLayout weight, and the cast needs the
            // cell's parent to be a LinearLayout. The same values go to the adapter, so row cells
            // and header cells share the same proportions.
            if (_weightCol1.HasValue)
            {
                LinearLayout.LayoutParams paramsCol1 = (LinearLayout.LayoutParams)tvCodigo.LayoutParameters;
                paramsCol1.Weight = _weightCol1.Value;
                tvCodigo.LayoutParameters = paramsCol1;
            }

           if (_weightCol2.HasValue)
            {
                LinearLayout.LayoutParams paramsCol2 = (LinearLayout.LayoutParams)tvDescripcion.LayoutParameters;
                paramsCol2.Weight = _weightCol2.Value;
                tvDescripcion.LayoutParameters = paramsCol2;
            }

            lvItems = v.FindViewById<ListView>(Resource.Id.lvItems);


            adapter = new ValorCatalogoAdapter(inflater, _valores, _weightCol1, _weightCol2);

            lvItems.Adapter = adapter;

            lvItems.ItemClick += (sender, e) => 
                                 {
                                     ValorCatalogoVM valorSeleccionado = null;

                                     // e.Position indexes whichever list the adapter shows at the
                                     // moment, so the switch state picks the matching list. When
                                     // the switch is hidden it stays unchecked, so _valores is
                                     // used.
                                     if (switchMostrarTodos.Checked)
                                     {
                                         valorSeleccionado = _valoresOrig[e.Position];
                                     }
                                     else
                                     {
                                         valorSeleccionado = _valores[e.Position];
                                     }

                                     if (_onValorSeleccionado != null  )
                                     {                                         
                                         _onValorSeleccionado(valorSeleccionado);
                                     }

                                     // The fragment is dismissed once the callback has run.
                                     Dismiss();
                                 };
 
            return v;      
        }

        /// <summary>
        /// Swaps the list inside the existing adapter; the ListView keeps the same adapter and only
        /// rebinds its rows.
        /// </summary>
        private void SwitchMostrarTodos_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                adapter.SetLista(_valoresOrig);
            }
            else
            {
                adapter.SetLista(_valores);
            }
        }
    }
}
