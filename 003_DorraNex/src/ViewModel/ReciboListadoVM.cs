/*
 * Manages the list of collection receipts stored on the device. The constructor loads every
 * receipt row into an unfiltered list, and CargarLista derives the searchable, sorted Lista from
 * it under a lock shared with deletion. Eliminar removes one receipt and its detail rows in a
 * database transaction. EliminarFinalizados runs Eliminar on a background task for every PAGADO or
 * ANULADO receipt. RefrescarRecibos asks the server for the current state of PAGADO receipts and
 * saves any that differ.
 */
using MobileDataModel.DTO;
using DorraNex.Database;
using DorraNex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorraNex.ViewModel
{
    public class ReciboListadoVM : ViewModelBase
    {
        List<ReciboVM> _listaOriginal;
        List<ReciboVM> _lista;
        /// <summary>
        /// Guards _listaOriginal and _lista, since Eliminar may run on a background task while a
        /// change to the search text rebuilds the list.
        /// </summary>
        readonly object _bloqueoListas = new object();

        string cuentaRegistros;
        string textoBusqueda;

        public ReciboVM ObjetoSeleccionado { get; set; }

        public ReciboListadoVM()
        {
            //cargar la lista
            var q0 = App.Db.Table<SccReciboColector>().ToList<SccReciboColector>();

            // Only the Recibo header is set here; the detail lists are filled later by
            // CargarDetalles.
            _listaOriginal = (from x in q0
                              select new ReciboVM()
                              {
                                  Recibo = x,

                              }).ToList();

            CargarLista();
        }

        public List<ReciboVM> Lista
        {
            get
            {
                return _lista;
            }
            set
            {
                this._lista = value;
                OnPropertyChanged("Lista");
            }
        }

        public string CuentaRegistros
        {
            get
            {
                return this.cuentaRegistros;
            }
            set
            {
                this.cuentaRegistros = value;
                OnPropertyChanged("CuentaRegistros");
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
                CargarLista();
                OnPropertyChanged("TextoBusqueda");
            }
        }

       

        /// <summary>
        /// Search text is upper-cased and matched against the upper-cased client name or the digits
        /// of the receipt number, e.g. "15" matches receipt 2150. The result is always ordered by
        /// IdLocal, highest first.
        /// </summary>
        void CargarLista()
        {
            if (_listaOriginal == null)
            {
                return;
            }

            lock (_bloqueoListas)
            {
                List<ReciboVM> dat = new List<ReciboVM>(_listaOriginal);

                if (!string.IsNullOrEmpty(TextoBusqueda))
                {
                    var txt = TextoBusqueda.ToUpper();
                    dat = new List<ReciboVM>(
                            _listaOriginal.Where(x => x.Recibo.NombreCliente.ToUpper().Contains(txt) ||
                                x.Recibo.Numero.ToString().Contains(txt)).ToList()
                            );
                }

                //ordenar
                this.Lista = new List<ReciboVM>(dat.OrderByDescending(x => x.Recibo.IdLocal).ToList<ReciboVM>());
                this.CuentaRegistros = this.Lista.Count.ToString("N0");
            }
        }

        public void Eliminar(ReciboVM obj)
        {
            // Detail lists are loaded first so that each child row can be deleted before the
            // receipt header.
            obj.CargarDetalles();
            App.Db.BeginTransaction();
            try
            {
                //eliminar el detalle de recibo de factura
                foreach (var fct in obj.Facturas)
                {
                    App.Db.Delete(fct.Factura);
                }
                
                //eliminar el detalle de recibo de ND
                foreach (var nd in obj.NDs)
                {
                    App.Db.Delete(nd.ND);
                }

                //eliminar el detalle de recibo de NC
                foreach (var nc in obj.NCs)
                {
                    App.Db.Delete(nc.NC);
                }

                //eliminar el detalle de formas de pago
                foreach (var fp in obj.FPs)
                {
                    App.Db.Delete(fp.FP);
                }

                //datos generales del recibo
                App.Db.Delete(obj.Recibo);

                App.Db.Commit();
            }
            catch (Exception)
            {
                // On failure nothing is committed and the lists are left untouched, because the
                // exception propagates before the removal below.
                App.Db.Rollback();
                throw;
            }

            lock (_bloqueoListas)
            {
                this._listaOriginal.Remove(obj);
                // Removing under the lock keeps both lists consistent with the database after a
                // committed delete.
                this._lista.Remove(obj);
            }
        }


        /// <summary>
        /// Eliminar registros de recibos CANCELADOS y ANULADOS
        /// </summary>
        /// <returns>Cantidad de registros eliminados</returns>
        public async Task<int> EliminarFinalizados() 
        {
            int res = 0;

            // Selects receipts whose state is PAGADO or ANULADO; if there are none, it returns 0
            // without starting a task.
            var finalizados = (from x in _listaOriginal
                               where x.Recibo.CodEstado == "PAGADO" || x.Recibo.CodEstado == "ANULADO"
                               select x).ToList<ReciboVM>();

            if (finalizados.Count == 0)
            {
                return res;
            }
            await Task.Run(() =>
            {
                // Receipts are deleted one by one, each in its own transaction. An exception stops
                // the loop with the earlier deletions already committed, and the awaited task
                // rethrows it to the caller.
                foreach (ReciboVM rec in finalizados)
                {
                    Eliminar(rec);
                }
            });

            return finalizados.Count;
        }


        /// <summary>
        /// buscar en el servidor el estado actual de los recibos CONFIRMADOS en el dispositivo y
        /// actualizar el estado local
        /// </summary>
        /// <returns>cantidad de recibos revisados</returns>
        public async Task<int> RefrescarRecibos()
        {
            int res = 0;

            //consultar todos los recibos confirmados en el dispositivo
            var lista = (from x in _listaOriginal
                              where x.Recibo.CodEstado == "PAGADO"
                              select x).ToList<ReciboVM>();

            if (lista.Count == 0)
            {
                return res;
            }

            // The server receives the receipt Ids as a comma-separated string, e.g. "12,15,20".
            var ids = string.Join(",", (from x in lista
                                        select x.Recibo.Id.ToString()).ToList<string>());

            //consultar el estado de estos recibos
            GenericListCallResult<ReciboEstadoDTO> rest = await App.Srv.GetEstadosRocs(ids);
            // A failed call raises an exception carrying the server message and changes nothing
            // locally.
            if (!rest.Ok)
            {
                throw new Exception(rest.Message);
            }

            if (rest.Lista.Count > 0)
            {
                //actualizar los recibos

                App.Db.BeginTransaction();
                try
                {
                    foreach (ReciboEstadoDTO roc in rest.Lista)
                    {
                        var recVM = (from x in _listaOriginal
                                     where x.Recibo.Id == roc.Id
                                     select x).FirstOrDefault<ReciboVM>();
                        // Server entries whose Id has no matching local receipt are skipped.
                        if (recVM != null)
                        {
                            //solo tomar los que fueron cambiados
                            if (recVM.CodEstado != roc.CodEstado)
                            {
                                // Only receipts whose state differs are written. All writes happen
                                // within one transaction, which is rolled back if any update
                                // fails.
                                recVM.Recibo.ObjEstadoID = roc.objEstadoID;
                                recVM.Recibo.CodEstado = roc.CodEstado;
                                recVM.Recibo.DescEstado = roc.DescEstado;
                                App.Db.Update(recVM.Recibo);
                            }
                        }
                        
                    }
                    App.Db.Commit();
                }
                catch (Exception)
                {
                    App.Db.Rollback();
                    throw;
                }
            } 

            // The result counts every state the server returned, not only the changed ones; e.g.
            // three returned with one changed gives 3.
            res = rest.Lista.Count;
            return res;
        }

    }
}
