/*
 * Shows the expired lots of the customer in Globals.ClienteFichaActual, grouped by product, and
 * can print them. Inicializar fetches the raw expired rows, groups them into one ConsultaVencidoVM
 * per distinct product, and counts all rows as lots. OnCreateView shows a subtitle with today's
 * date and both counts and binds the grouped list. The print menu item sends the customer name,
 * subtitle and groups to the printer on a background thread. Inicializar must run before
 * OnCreateView, which reads _lista.Count.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using BraviRia.Adapters;
using MobileDataModel;
using DorraNex;
using BraviRia.Helpers;
using BraviRia.Activities;
using DorraNex.ViewModel;
using DorraNex.Service;

namespace BraviRia.Fragments {
    public class ConsultaVencidos : Fragment, ISelridorFragment {
        private View view;
        /// <summary>
        /// One entry per distinct product name, each carrying all of that product's lot rows.
        /// </summary>
        private List<ConsultaVencidoVM> _lista;        

        private TextView tvSubtitulo;
        private TextView tvCliente;
        private ListView lvVencidos;
        private ConsultaVencidoAdapter _adapter;
        /// <summary>
        /// Total number of raw rows returned. It is at least the number of products.
        /// </summary>
        private int _cuentaLotes;
        private IMenu _menu;

        public bool RequiereAutenticacion {
            get { return false; }
        }

        public bool RequiereConfig {
            get { return true; }
        }

        public bool RequiereSyncro {
            get { return true; }
        }

        public int TitleId {
            get { return Resource.String.ProductosVencidos; }
        }

        public async Task<bool> Inicializar() {
            _lista = new List<ConsultaVencidoVM>();
            try {
                var vencidos = (await App.Srv.GetVencidosCliente(Globals.ClienteFichaActual.Cliente.IdSucursal));

                if (!vencidos.Ok) {
                    // Unexpected errors become plain exceptions shown as "Error Desconocido".
                    // Other failures become BusinessException and show as "Aviso".
                    if (vencidos.IsUnexpectedError) {
                        throw new Exception(vencidos.Message);
                    }
                    throw new BusinessException(vencidos.Message);
                }

                // If the call fails, _lista stays empty, since OnCreateView and Imprimir both read
                // _lista.Count.
                _lista = new List<ConsultaVencidoVM>();
                List<string> productos = new List<string>();

                // Distinct keeps the order in which each product first appears, so the groups
                // follow the service's row order.
                productos = vencidos.Lista.Select(x => x.Producto).Distinct().ToList();
                // For example, 5 rows spread over 2 products give 2 groups and _cuentaLotes = 5.
                _cuentaLotes = vencidos.Lista.Count;

                foreach (var prod in productos) {
                    // Rescans every row for each product, so the work grows with products times
                    // rows.
                    List<CVencido> lotes = vencidos.Lista.Where(x => x.Producto == prod).ToList();

                    _lista.Add(new ConsultaVencidoVM() {
                        Producto = prod,
                        Lotes = lotes
                    }); ;
                }
            }
            catch (BusinessException ex) {
                MainActivity.Main.Alert("Aviso", ex.Message);
            }
            catch (Exception ex) {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
            }

            // Returns true even after a failure, so the screen still opens with an empty list.
            return true;
        }

        public bool OnBackPressed() {
            return true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
            inflater.Inflate(Resource.Menu.consulta_list_menu, menu);
            _menu = menu;
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                case Resource.Id.action_print:
                    Imprimir();
                    return true;
            }

            return false;
        }

        private async void Imprimir() {
            // Guards the print, since there is nothing to send when no products were loaded.
            if (_lista.Count == 0) {
                MainActivity.Main.Alert("Aviso", "No hay registros para imprimir");
                return;
            }

            try {
                // Runs printing off the UI thread. Exceptions raised inside are rethrown by the
                // await and land in the catch blocks below.
                await Task.Run(() => {
                    Helpers.Utils.ImprimirVencidos(tvCliente.Text, tvSubtitulo.Text, _lista);
                });

                // Shown only after ImprimirVencidos returns without throwing.
                MainActivity.Main.Alert("Aviso", "El listado ha sido enviado a la impresora.");
            }
            catch (BusinessException ex) {
                MainActivity.Main.Alert("Advertencia", ex.Message);
            }
            catch (Exception ex) {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // Set before inflating so the fragment receives OnCreateOptionsMenu and its print
            // item.
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            view = inflater.Inflate(Resource.Layout.fragment_consulta_productos_vencidos, null);

            tvSubtitulo = view.FindViewById<TextView>(Resource.Id.tvSubtitulo);
            tvCliente = view.FindViewById<TextView>(Resource.Id.tbNombreCliente);
            lvVencidos = view.FindViewById<ListView>(Resource.Id.lvVencidos);

            tvCliente.Text = Globals.ClienteFichaActual.Cliente.NombreCliente;
            // For example, 2 products with 5 lots read "(2 productos, 5 lotes)". The same text is
            // reused as the printed subtitle.
            tvSubtitulo.Text = $"Al {DateTime.Now.ToString("dd/MM/yyyy")} ({_lista.Count:N0} productos, {_cuentaLotes:N0} lotes)";
            
            _adapter = new ConsultaVencidoAdapter(inflater, _lista);
            lvVencidos.Adapter = _adapter;
            

            return view;
        }
    }
}
