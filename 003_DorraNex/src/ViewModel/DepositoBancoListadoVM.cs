/*
 * Keeps an in-memory list of bank deposits for a listing screen, loaded from the local database
 * and filtered by search text. Cargar reads every SccDepositoBanco row, wraps each in a
 * DepositoBancoVM, attaches its bank and currency from the Globals lookups by their IDs, and
 * stores the result as the unfiltered master list. Adding an item or changing TextoBusqueda
 * rebuilds the bound Lista and its count through CargarLista. Deletion removes the row inside a
 * transaction and then drops the item from both lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using MobileDataModel;
using DorraNex.Database;
using System;

namespace DorraNex.ViewModel
{
    public class DepositoBancoListadoVM : ViewModelBase
    {
        #region Variables
        /// <summary>
        /// Unfiltered master list; it is null until Cargar runs, and while null CargarLista does
        /// nothing.
        /// </summary>
        ObservableCollection<DepositoBancoVM> listaOriginal;
        ObservableCollection<DepositoBancoVM> lista;
        string cuentaRegistros;
        string textoBusqueda;
        #endregion
        #region Propiedades
        public DepositoBancoVM ObjetoSeleccionado { get; set; }

        public ObservableCollection<DepositoBancoVM> Lista
        {
            get { return lista; }
            set
            {
                lista = value;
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
                // The list is rebuilt before the change notification, so Lista and CuentaRegistros
                // are already current when TextoBusqueda is announced.
                CargarLista();
                OnPropertyChanged("TextoBusqueda");
            }
        }
        #endregion

        #region Metodos
        public void Cargar()
        {
            var t = App.Db.Table<SccDepositoBanco>().ToList().Select(obj => new DepositoBancoVM() { Deposito = obj }).ToList();

            foreach (DepositoBancoVM deposito in t)
            {
                deposito.Banco = Globals.EntidadesBancarias[deposito.Deposito.objEntidadID];
            }
            foreach (var deposito in t)
            {
                deposito.Moneda = Globals.Monedas[deposito.Deposito.objMonedaID];
            }

            listaOriginal = new ObservableCollection<DepositoBancoVM>(t);
            CargarLista();
        }

        public void Agregar(DepositoBancoVM deposito)
        {
            // Cargar must have run first, since listaOriginal is only created there.
            listaOriginal.Add(deposito);
            CargarLista();
        }

        private void CargarLista()
        {
            if (listaOriginal == null) return;

            var listaFiltrada = new ObservableCollection<DepositoBancoVM>(listaOriginal);
            // A null or empty search shows everything. Matching ignores case by uppercasing both
            // sides, and Numero is compared as its plain string, so typing 12 matches numbers 12,
            // 120 and 312.
            if (!string.IsNullOrEmpty(TextoBusqueda))
            {
                var txt = TextoBusqueda.ToUpper();
                listaFiltrada = new ObservableCollection<DepositoBancoVM>((from x in listaOriginal
                                                                           where (x.Estado.ToUpper().Contains(txt) ||
                                                                                  x.Numero.ToString().Contains(txt) ||
                                                                                  x.NombreBanco.ToUpper().Contains(txt))
                                                                           select x).ToList());
            }
            // Newest first by local ID, whether or not a filter was applied.
            Lista = new ObservableCollection<DepositoBancoVM>((from x in listaFiltrada
                                                               orderby x.Deposito.IdLocal descending
                                                               select x).ToList());
            // N0 gives a whole number with group separators, e.g. 1234 shows as 1,234 in a culture
            // that groups with commas.
            CuentaRegistros = Lista.Count.ToString("N0");
        }

        public void EliminarDeposito(DepositoBancoVM dep)
        {
            Eliminar(dep);
        }

        private void Eliminar(DepositoBancoVM dep)
        {
            App.Db.BeginTransaction();
            try
            {
                App.Db.Delete(dep.Deposito);
                App.Db.Commit();
            }
            catch (Exception)
            {

                App.Db.Rollback();
                throw;
            }
            // Reached only after a successful commit, so a failed delete leaves both lists
            // untouched.
            listaOriginal.Remove(dep);
            Lista.Remove(dep);
        }
        #endregion
    }
}
