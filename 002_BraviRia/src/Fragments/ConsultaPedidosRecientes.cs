/*
 * Lists the orders of the customer in Globals.ClienteFichaActual placed over the last twelve
 * months. Inicializar captures that customer in _vm, computes the range and stores the service
 * result in _lista. OnCreateView then shows the customer heading and binds the list if one was
 * loaded. Inicializar must finish before OnCreateView, because the view reads _vm.Cliente.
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
using DorraNex.Utils;
using BraviRia.Helpers;
using BraviRia.Activities;
using Android.Hardware;
using Android.Util;
using Android.Hardware.Display;
using DorraNex.ViewModel;
using DorraNex.Service;

namespace BraviRia.Fragments {
    public class ConsultaPedidosRecientes : Fragment, ISelridorFragment {
        private PedidoRecienteAdapter adapterPedidos;
        private List<CCPedido> _lista;
        private ClienteFichaVM _vm;
        /// <summary>
        /// Start and end of the query range, both at midnight. The service receives them through
        /// ToInt.
        /// </summary>
        private DateTime fi;
        private DateTime ff;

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
            get { return Resource.String.PedidosRecientes; }
        }

        public async Task<bool> Inicializar() {
            ff = DateTime.Now.Date;
            // AddMonths keeps the day of month where it can and clamps it to the target month's
            // length otherwise.
            fi = ff.AddMonths(-12);
            _vm = Globals.ClienteFichaActual;

            try {
                var result = await App.Srv.TraerPedidosCliente(_vm.Cliente.IdSucursal, fi.ToInt(), ff.ToInt(), "TODOS");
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
            view = inflater.Inflate(Resource.Layout.fragment_consulta_pedidos_recientes, null);

            TextView lblCliente;
            ListView lvPedidos;
            lblCliente = view.FindViewById<TextView>(Resource.Id.tbNombreCliente);
            // Heading format is "code - name".
            lblCliente.Text = $"{_vm.Cliente.Codigo} - {_vm.Cliente.NombreCliente}";

            // When nothing was loaded, the ListView is left without an adapter instead of being
            // given an empty one.
            if (_lista != null) {
                adapterPedidos = new PedidoRecienteAdapter(inflater, _lista);
                lvPedidos = view.FindViewById<ListView>(Resource.Id.lvDetalle);
                lvPedidos.Adapter = adapterPedidos;
            }

            return view;
        }
    }
}
