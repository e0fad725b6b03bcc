/*
 * Keeps every locally stored order in a master collection and exposes a filtered, newest-first
 * copy with a formatted count. Cargar must run first, because AgregarPedido adds to the master
 * collection that Cargar creates. Changing the search text or adding an order rebuilds the display
 * copy. Deletion removes an order and its lines in one transaction. Refresh and cancel call the
 * remote service and copy the returned status onto the local row.
 */
using DorraNex.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorraNex.Service;
using DorraNex.Utils;
using MobileDataModel.DTO;
using DorraNex.BL;

namespace DorraNex.ViewModel
{
    public class PedidoListadoVM : ViewModelBase
    {
        /// <summary>
        /// This is the unfiltered set. Lista is rebuilt from it, and only Eliminar edits Lista in
        /// place.
        /// </summary>
        private ObservableCollection<PedidoVM> listaOriginal;

        private ObservableCollection<PedidoVM> lista;
        private string cuentaRegistros;
        private string textoBusqueda;

        public PedidoListadoVM()
        {

        }

        public PedidoVM ObjetoSeleccionado
        {
            get;
            set;
        }
        
        public ObservableCollection<PedidoVM> Lista
        {
            get
            {
                return lista;
            }
            set
            {
                this.lista = value;
                OnPropertyChanged();
            }
        }

        public string CuentaRegistros
        {
            get
            {
                return cuentaRegistros;
            }
            set
            {
                this.cuentaRegistros = value;
                OnPropertyChanged();
            }
        }

        public string TextoBusqueda
        {
            get
            {
                return this.textoBusqueda;
            }
            set
            {
                this.textoBusqueda = value;
                // The field is assigned before filtering because CargarLista reads TextoBusqueda.
                CargarLista();
                OnPropertyChanged();
            }
        }

        public void Cargar()
        {
            var lst = App.Db.Table<SfaPedido>().ToList().Select(obj =>
            {
                return new PedidoVM()
                {
                    Pedido = obj
                };
            }).ToList();

            listaOriginal = new ObservableCollection<PedidoVM>(lst);
            CargarLista();
        }

        public void AgregarPedido(PedidoVM pedido)
        {
            listaOriginal.Add(pedido);
            CargarLista();
        }

        private void CargarLista()
        {
            // Before Cargar there is nothing to filter, so Lista and CuentaRegistros stay unset.
            if (listaOriginal == null)
                return;

            var lstAux = new ObservableCollection<PedidoVM>(listaOriginal);

            if(!string.IsNullOrEmpty(TextoBusqueda))
            {
                var txt = TextoBusqueda.ToUpper();
                lstAux = new ObservableCollection<PedidoVM>(
                    listaOriginal.Where(x =>
                    {
                        // State and client name are matched without regard to case. Numero is
                        // matched by its text form, so "05" matches 105 and 1050.
                        if (x.Estado.ToUpper().Contains(txt) ||
                        x.Numero.ToString().Contains(txt) ||
                        x.NombreCliente.ToUpper().Contains(txt))
                            return true;
                        return false;
                    }).ToList()
                    );
            }

            // Orders are sorted by local id, newest first, so ids 3, 7, 5 show as 7, 5, 3. The
            // count is then formatted with N0, which adds group separators.
            Lista = new ObservableCollection<PedidoVM>(lstAux.OrderByDescending(x => x.Pedido.IdLocal).ToList());
            CuentaRegistros = Lista.Count.ToString("N0");
        }

        public void EliminarPedido(PedidoVM p)
        {
            // Only these two state codes are refused; any other code goes on to deletion.
            if (p.Pedido.CodEstado == "PORVALIDAR" || p.Pedido.CodEstado == "APROBADO")
            {
                throw new BusinessException("No puede borrar pedidos por validar o aprobados.");
            }

            Eliminar(p);
        }

        private void Eliminar(PedidoVM p)
        {
            // Lines are deleted before the header in a single transaction. On any failure the
            // transaction is rolled back and the exception rethrown, so both lists stay unchanged.
            App.Db.BeginTransaction();
            try
            {
                foreach (var detalle in p.Detalles)
                {
                    App.Db.Delete(detalle.Detalle);
                }
                App.Db.Delete(p.Pedido);

                App.Db.Commit();
            }
            catch (Exception)
            {
                App.Db.Rollback();
                throw;
            }

            // The order is removed from both collections because Lista is a separate copy.
            // CuentaRegistros is not updated here.
            listaOriginal.Remove(p);
            lista.Remove(p);
        }

        public async Task RefrescarPedido(PedidoVM p)
        {
            GenericListCallResult<PedidoDTO> result = await App.Srv.GetPedidoByRef(p.Pedido.NumeroMovil);
            if (!result.Ok)
            {
                throw new BusinessException(result.Message);
            }

            // Only the first returned item is used, and the code expects at least one item.
            PedidoDTO pedido = result.Lista[0];                                           

            // Refresh also copies the central number, which AnularPedido does not. Both methods
            // then persist the row through SalvarCambios.
            p.Pedido.NumeroCentral = pedido.NumeroCentral;

            p.Pedido.CodEstado = pedido.CodEstado;
            p.Pedido.DescEstado = pedido.DescEstado;
            p.Pedido.CodCausaEstado = pedido.CodCausaEstado;
            p.Pedido.DescCausaEstado = pedido.DescCausaEstado;

            p.SalvarCambios();
        }

        public async Task AnularPedido(PedidoVM p)
        {
            GenericListCallResult<PedidoDTO> result = await App.Srv.AnularPedido(p.Pedido.Id);
            if (!result.Ok)
            {
                throw new BusinessException(result.Message);
            }

            PedidoDTO pedido = result.Lista[0];

            p.Pedido.CodEstado = pedido.CodEstado;
            p.Pedido.DescEstado = pedido.DescEstado;
            p.Pedido.CodCausaEstado = pedido.CodCausaEstado;
            p.Pedido.DescCausaEstado = pedido.DescCausaEstado;

            p.SalvarCambios();
        }        
    }
}
