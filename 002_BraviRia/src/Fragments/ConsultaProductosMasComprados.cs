/*
 * Shows the products most often bought by the customer in Globals.ClienteFichaActual. Inicializar
 * captures that customer, asks the service for the list and keeps it in _lista only on success.
 * OnCreateView shows the "code - name" heading and binds the list when one exists. Inicializar
 * must run first, since the view reads _vm.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using BraviRia.Adapters;
using MobileDataModel;
using Android.Content;
using DorraNex;
using BraviRia.Helpers;
using BraviRia.Activities;
using Android.Hardware;
using Android.Util;
using Android.Hardware.Display;
using DorraNex.ViewModel;
using DorraNex.Service;
using DorraNex.Utils;

namespace BraviRia.Fragments {
    public class ConsultaProductosMasComprados : Fragment, ISelridorFragment {
        private ConsultaProductoMasCompradosAdapter adapterProds;
        private List<CCProductoMasComprado> _lista;
        private ClienteFichaVM _vm;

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
            get { return Resource.String.ProductosMasVendidos; }
        }

        public async Task<bool> Inicializar() {
            _vm = Globals.ClienteFichaActual;

            try {
                // Both numeric arguments after the branch id are passed as 0.
                var result = await App.Srv.TraerProductosMasCompradosCliente(_vm.Cliente.IdSucursal, 0, 0);
                if (result.Ok) {
                    _lista = result.Lista;
                }
            } catch {
            }

            return true;
        }

        public bool OnBackPressed() {
            return true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            View view;
            view = inflater.Inflate(Resource.Layout.fragment_consulta_productos_mas_comprados, null);

            TextView lblCliente;
            ListView lvProd;
            lblCliente = view.FindViewById<TextView>(Resource.Id.tbNombreCliente);
            lblCliente.Text = $"{_vm.Cliente.Codigo} - {_vm.Cliente.NombreCliente}";

            // If the load failed, the ListView keeps no adapter and shows nothing.
            if (_lista != null) {
                adapterProds = new ConsultaProductoMasCompradosAdapter(inflater, _lista);
                lvProd = view.FindViewById<ListView>(Resource.Id.lvDetalle);
                lvProd.Adapter = adapterProds;
            }

            return view;
        }
    }
}
