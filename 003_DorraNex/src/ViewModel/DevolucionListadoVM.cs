/*
 * Lists product returns from the local database with search filtering and supports deleting them.
 * The constructor reads every SivDevolucion row, wraps each in a DevolucionVM, and builds the
 * visible Lista through CargarLista, which filters by client name or reference and sorts newest
 * first. Eliminar removes a return with its detail and lot rows in one transaction, then drops it
 * from both lists. EliminarEnviadas runs Eliminar on a background thread, so list changes share a
 * lock.
 */
using System.Collections.Generic;
using System.Linq;
using MobileDataModel;
using DorraNex.Database;
using System;
using DorraNex.BL;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DorraNex.ViewModel
{
    public class DevolucionListadoVM : ViewModelBase
    {
        #region Variables
        List<DevolucionVM> _listaOriginal;

        List<DevolucionVM> _lista;
        /// <summary>
        /// Shared by CargarLista and the list removals in Eliminar, which can run on a thread-pool
        /// thread through EliminarEnviadas.
        /// </summary>
        readonly object _bloqueoListas = new object();
        string cuentaRegistros;
        string textoBusqueda;
        #endregion

        #region Propiedades

        public DevolucionVM ObjetoSeleccionado { get; set; }
        public List<DevolucionVM> Lista
        {
            get { return _lista; }
            set
            {
                _lista = value;
                OnPropertyChanged("Lista");
            }
        }

        public string CuentaRegistros
        {
            get { return cuentaRegistros; }
            set
            {
                cuentaRegistros = value;
                OnPropertyChanged("CuentaRegistros");
            }
        }

        public string TextoBusqueda
        {
            get { return textoBusqueda; }
            set
            {
                textoBusqueda = value;
                CargarLista();
                OnPropertyChanged("TextoBusqueda");
            }
        }
        #endregion

        #region Constructor

        public DevolucionListadoVM()
        {
            var objData = App.Db.Table<SivDevolucion>().ToList();
            // Each wrapper is built from the row's DeVencido value and then given the row itself.
            _listaOriginal = (from x in objData
                                 select new DevolucionVM(x.DeVencido)
                                     {
                                         Devolucion = x
                                     }).ToList();
            CargarLista();
        }

        #endregion
        #region Metodos

        private void CargarLista()
        {
            if (_listaOriginal == null) return;

            lock (_bloqueoListas)
            {
                List<DevolucionVM> listaFiltrada = new List<DevolucionVM>(_listaOriginal);
                // Client name is matched ignoring case; Referencia is matched as its plain string.
                if (!string.IsNullOrEmpty(TextoBusqueda))
                {
                    var txt = TextoBusqueda.ToUpper();
                    listaFiltrada = new List<DevolucionVM>(from x in _listaOriginal
                                                           where (x.Devolucion.NombreCliente.ToUpper().Contains(txt) || x.Devolucion.Referencia.ToString().Contains(txt))
                                                           select x);
                }
                Lista = new List<DevolucionVM>((from x in listaFiltrada
                                                orderby x.Devolucion.IdLocal descending
                                                select x).ToList());
                CuentaRegistros = Lista.Count.ToString("N0");
            }

        }

        public void Eliminar(DevolucionVM obj)
        {
            obj.CargarDetalles();
            App.Db.BeginTransaction();
            try
            {
                // Child rows go first: each detail's lots, then the detail, and the return itself
                // last, all in one transaction so a failure rolls back every delete.
                foreach (DevolucionDetalleVM detalle in obj.Detalles)
                {
                    if (detalle.Lotes.Count > 0)
                    {
                        foreach (DevolucionDetalleLoteVM lote in detalle.Lotes)
                        {
                            App.Db.Delete(lote.Lote);
                        }
                    }
                    App.Db.Delete(detalle.Detalle);
                }
                App.Db.Delete(obj.Devolucion);
                App.Db.Commit();
            }
            catch (Exception)
            {
                App.Db.Rollback();
                throw;
            }

            // Reached only after commit, so a failed delete leaves both lists untouched.
            lock (_bloqueoListas)
            {
                _listaOriginal.Remove(obj);
                _lista.Remove(obj);
            }
        }

        public async Task<int> EliminarEnviadas()
        {
            // ToList takes a snapshot, because Eliminar removes each item from _listaOriginal
            // while the loop below runs.
            var finalizados = _listaOriginal.Where(x => x.Devolucion.CodEstado == "ENVIADA").ToList(); //  Se eliminan los finalizados
            if (finalizados.Count == 0) return 0;

            await Task.Run(() =>
            {
                foreach (DevolucionVM item in finalizados)
                {
                    Eliminar(item);
                }
            });

            // Returns the number selected; an exception from any Eliminar call propagates through
            // the await instead, with earlier deletions already committed.
            return finalizados.Count;
        }

        public async Task AnularPrerregistro(DevolucionVM devAEnviar)
        {
            var eliminado = await DevolucionesBL.AnularPrerregistro(devAEnviar);
            // The local return and its children are deleted only after the AnularPrerregistro call
            // completes; if that call throws, nothing is deleted.
            Eliminar(devAEnviar);
        }
        #endregion
    }
}
