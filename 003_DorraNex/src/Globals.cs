/*
 * Holds app-wide state as static members: the current view models of the screens, two list view
 * models, and in-memory lookup caches over tables of the local database reached through App.Db.
 * Each cache property builds its collection on first read, usually a dictionary keyed by Id, and
 * returns that same instance on later reads, so all callers share one copy. LimpiarCaches sets the
 * cache and list fields to null so the following reads reload from the database. LimpiarCacheTasas
 * does the same for exchange rates alone. ModedaLocal is found within Monedas and is cleared
 * together with it.
 */
using System.Collections.Generic;
using System.Linq;
using MobileDataModel.DTO;
using MobileDataModel;
using DorraNex.Database;

namespace DorraNex
{
    public class Globals
    {
        #region Atributos
        #region Listados
        /// <summary>
        /// Backing fields for ListadoPedidos and ListadoDepositos; null means the list is not built
        /// yet or was dropped by LimpiarCaches.
        /// </summary>
        private static DorraNex.ViewModel.PedidoListadoVM _listadoPedidos;
        private static DorraNex.ViewModel.DepositoBancoListadoVM _listadoDepositos;
        /// <summary>
        /// Public fields with no logic here: readers get whatever was last assigned, and
        /// LimpiarCaches leaves them untouched.
        /// </summary>
        public static DorraNex.ViewModel.FacturaVM FacturaConsulta;
        public static ViewModel.ProductoFichaVM ProductoFichaActual;
        #endregion
        #region Caches
        /// <summary>
        /// Product rows kept as a plain list with no key; this cache and Existencias are the only
        /// ones built without a per-row loop.
        /// </summary>
        private static List<ProductoDTO> _productos;
        /// <summary>
        /// Stock keyed by IdProducto, holding only rows with Disponible above zero.
        /// </summary>
        private static Dictionary<long, ExistenciaDTO> _existencias;

        private static Dictionary<long, ProveedorDTO> _proveedores;
        private static Dictionary<long, TipoClienteDTO> _tiposClientes;
        private static Dictionary<long, CategoriaClienteDTO> _categoriasClientes;
        private static Dictionary<long, TipoPrecio> _tiposPrecio;
        private static Dictionary<string, Param> _params;
        private static Dictionary<long, FormaFarmaceutica> _formas;
        private static Dictionary<long, AccionFarmacologica> _accioness;
        private static Dictionary<long, TipoProducto> _tiposProd;
        private static Dictionary<long, CategoriaProducto> _categsProd;
        private static Dictionary<long, EspecialidadMedica> _especialidades;
        private static Dictionary<long, FormaPago> _formasPago;
        private static Dictionary<long, Moneda> _monedas;
        private static Dictionary<long, EntidadBancaria> _entidadesBancarias;
        /// <summary>
        /// Exchange rates keyed by text built from the currency code and the date, as built in
        /// TasasCambio.
        /// </summary>
        private static Dictionary<string, MobileDataModel.TasaCambio> _tasasCambio;
        /// <summary>
        /// Branch id mapped to a shortened client name, as built in NombresSucursales.
        /// </summary>
        private static Dictionary<long, string> _nombresSucursales;
        private static Dictionary<long, MotivoDevolucion> _motivosDev;
        #endregion
        #endregion
        #region Propiedades

        public static DorraNex.ViewModel.PedidoListadoVM ListadoPedidos
        {
            get
            {
                // Built and loaded on first read, then shared until LimpiarCaches drops it.
                if (_listadoPedidos == null)
                {
                    _listadoPedidos = new DorraNex.ViewModel.PedidoListadoVM();
                    _listadoPedidos.Cargar();
                }
                return _listadoPedidos;
            }
        }

        public static DorraNex.ViewModel.DepositoBancoListadoVM ListadoDepositos
        {
            get
            {
                // Built and loaded on first read and kept until LimpiarCaches, like ListadoPedidos.
                if (_listadoDepositos == null)
                {
                    _listadoDepositos = new DorraNex.ViewModel.DepositoBancoListadoVM();
                    _listadoDepositos.Cargar();
                }
                return _listadoDepositos;
            }
        }


        /// <summary>
        /// The current-item view models are plain auto-properties; LimpiarCaches does not reset
        /// them, so they survive a catalogue reload.
        /// </summary>
        public static DorraNex.ViewModel.DepositoBancoVM DepositoActual { get; set; }

        public static DorraNex.ViewModel.PedidoVM PedidoActual { get; set; }
        public static DorraNex.ViewModel.ClienteFichaVM ClienteFichaActual { get; set; }
        public static DorraNex.ViewModel.ReciboVM ReciboActual { get; set; }
        public static DorraNex.ViewModel.DevolucionVM DevolucionActual { get; set; }

        public static Dictionary<long, MotivoDevolucion> MotivosDev
        {
            get
            {
                // Each lookup cache below is filled from the local database on first read and kept
                // until LimpiarCaches; a duplicate Id makes Add throw partway, leaving a partial
                // dictionary that later reads return as is.
                if (_motivosDev == null)
                {
                    _motivosDev = new Dictionary<long, MotivoDevolucion>();
                    foreach (var codTasa in App.Db.Table<MotivoDevolucion>().ToList())
                    {
                        _motivosDev.Add(codTasa.Id, codTasa);
                    }
                }
                return _motivosDev;
            }
        }

        public static Dictionary<long, string> NombresSucursales
        {
            get
            {
                if (_nombresSucursales == null)
                {
                    _nombresSucursales = new Dictionary<long, string>();
                    // Each client row adds its IdSucursal, so two rows with the same IdSucursal
                    // make Add throw; this needs at most one row per branch.
                    foreach (var codTasa in App.Db.Table<ClienteDTO>().ToList())
                    {
                        // Split('/')[0] keeps the text before the first slash: "A/B" becomes "A",
                        // and a name with no slash is kept whole.
                        _nombresSucursales.Add(codTasa.IdSucursal, codTasa.NombreCliente.Split('/')[0]);
                    }
                }
                return _nombresSucursales;
            }
        }

        /// <summary>
        /// Drops only the exchange-rate cache, so rates can be reloaded without rebuilding the
        /// other lookups.
        /// </summary>
        public static void LimpiarCacheTasas()
        {
            _tasasCambio = null;
        }

        /// <summary>
        /// Drops every catalogue cache after a catalogue sync, so the next reads reload them.
        /// </summary>
        public static void LimpiarCaches()
        {
            _productos = null; _existencias = null; _proveedores = null; _tiposClientes = null;
            _categoriasClientes = null; _tiposPrecio = null; _params = null; _formas = null; _accioness = null;
            _tiposProd = null; _categsProd = null; _especialidades = null; _formasPago = null; _monedas = null;
            // _monedaLocal is cleared along with _monedas so that ModedaLocal is looked up again
            // among the reloaded currencies.
            _monedaLocal = null; _entidadesBancarias = null; _tasasCambio = null; _nombresSucursales = null; _motivosDev = null;
            // The list view models are dropped too, so the next ListadoPedidos or ListadoDepositos
            // read constructs a new one and calls Cargar again.
            _listadoDepositos = null; _listadoPedidos = null;
        }

        public static Dictionary<string, TasaCambio> TasasCambio
        {
            get
            {
                if (_tasasCambio == null)
                {
                    _tasasCambio = new Dictionary<string, TasaCambio>();
                    foreach (var codTasa in App.Db.Table<TasaCambio>().ToList())
                    {
                        // The key joins CodMoneda, a hyphen and Fecha.ToString(), so a lookup must
                        // build its key with the same date conversion; code "X" gives "X-"
                        // followed by the date text. Two rows with the same code and date text
                        // make Add throw.
                        _tasasCambio.Add(codTasa.CodMoneda + "-" + codTasa.Fecha.ToString(), codTasa);
                    }
                }
                return _tasasCambio;
            }
        }

        public static Dictionary<long, EntidadBancaria> EntidadesBancarias
        {
            get
            {
                if (_entidadesBancarias == null)
                {
                    _entidadesBancarias = new Dictionary<long, EntidadBancaria>();
                    // Id 0 is taken by a placeholder entry with code NOSEL before the table rows
                    // are added, so a stored row with Id 0 would make the Add below throw.
                    _entidadesBancarias.Add(0, new EntidadBancaria { Codigo = "NOSEL", Descripcion = "Entidad Bancaria", Id = 0 });
                    foreach (var p in App.Db.Table<EntidadBancaria>().ToList())
                    {
                        _entidadesBancarias.Add(p.Id, p);
                    }
                }
                return _entidadesBancarias;
            }
        }

        public static Dictionary<long, Moneda> Monedas
        {
            get
            {
                if (_monedas == null)
                {
                    _monedas = new Dictionary<long, Moneda>();
                    foreach (var p in App.Db.Table<Moneda>().ToList())
                    {
                        _monedas.Add(p.Id, p);
                    }
                }
                return _monedas;
            }
        }

        private static Moneda _monedaLocal;
        /// <summary>
        /// Resolves the local currency from Monedas and keeps it in its own field, separate from
        /// the dictionary.
        /// </summary>
        public static Moneda ModedaLocal
        {
            get
            {
                if (_monedaLocal == null)
                {
                    // The local currency is found by the code "COR"; once found it is kept until
                    // LimpiarCaches.
                    var moneda = Monedas.Values.Where(x => x.Codigo == "COR").FirstOrDefault();
                    // A missing currency throws without setting _monedaLocal, so every later read
                    // searches again and throws again until LimpiarCaches lets Monedas reload with
                    // a COR row.
                    if (moneda == null)
                        throw new BusinessException("Error: no se ha encontrado la moneda local.");
                    _monedaLocal = moneda;
                }
                return _monedaLocal;
            }
        }

        public static Dictionary<long, FormaPago> FormasPago
        {
            get
            {
                if (_formasPago == null)
                {
                    _formasPago = new Dictionary<long, FormaPago>();
                    foreach (var p in App.Db.Table<FormaPago>().ToList())
                    {
                        _formasPago.Add(p.Id, p);
                    }
                }
                return _formasPago;
            }
        }

        public static List<ProductoDTO> Productos
        {
            get
            {
                if (_productos == null)
                {
                    // The whole table is loaded in one query and kept in row order; finding a
                    // product by id means scanning this list.
                    _productos = App.Db.Table<ProductoDTO>().ToList();
                }
                return _productos;
            }
            // Any assignment only clears the cache: the assigned value is not stored, and the next
            // read reloads the table.
            set
            {
                _productos = null;
            }
        }

        public static Dictionary<long, ExistenciaDTO> Existencias
        {
            get
            {
                if (_existencias == null)
                {
                    // Only rows with Disponible > 0 are loaded, so a product without stock has no
                    // entry and lookups must allow a missing key. ToDictionary throws on a
                    // repeated IdProducto before the assignment, which leaves _existencias null so
                    // the next read tries again.
                    _existencias = App.Db.Table<ExistenciaDTO>().Where(x => x.Disponible > 0).ToList().ToDictionary(x => x.IdProducto, x => x);
                }
                return _existencias;
            }
            // As with Productos, any assignment just nulls the cache and the value itself is
            // discarded.
            set
            {
                _existencias = null;
            }
        }

      

        public static Dictionary<long, EspecialidadMedica> Epecialidades
        {
            get
            {
                if (_especialidades == null)
                {
                    _especialidades = new Dictionary<long, EspecialidadMedica>();
                    foreach (var p in App.Db.Table<EspecialidadMedica>().ToList())
                    {
                        _especialidades.Add(p.Id, p);
                    }
                }
                return _especialidades;
            }
        }
        
        public static Dictionary<long, CategoriaProducto> CategsProd
        {
            get
            {
                if (_categsProd == null)
                {
                    _categsProd = new Dictionary<long, CategoriaProducto>();
                    foreach (var p in App.Db.Table<CategoriaProducto>().ToList())
                    {
                        _categsProd.Add(p.Id, p);
                    }
                }
                return _categsProd;
            }
        }

        public static Dictionary<long, TipoProducto> TiposProd
        {
            get
            {
                if (_tiposProd == null)
                {
                    _tiposProd = new Dictionary<long, TipoProducto>();
                    foreach (var p in App.Db.Table<TipoProducto>().ToList())
                    {
                        _tiposProd.Add(p.Id, p);
                    }
                }
                return _tiposProd;
            }
        }

        public static Dictionary<long, AccionFarmacologica> Accioness
        {
            get
            {
                if (_accioness == null)
                {
                    _accioness = new Dictionary<long, AccionFarmacologica>();
                    foreach (var p in App.Db.Table<AccionFarmacologica>().ToList())
                    {
                        _accioness.Add(p.Id, p);
                    }
                }
                return _accioness;
            }
        }

        public static Dictionary<long, FormaFarmaceutica> Formas
        {
            get
            {
                if (_formas == null)
                {
                    _formas = new Dictionary<long, FormaFarmaceutica>();
                    foreach (var p in App.Db.Table<FormaFarmaceutica>().ToList())
                    {
                        _formas.Add(p.Id, p);
                    }
                }
                return _formas;
            }
        }

        public static Dictionary<long, ProveedorDTO> Proveedores
        {
            get
            {
                if (_proveedores == null)
                {
                    _proveedores = new Dictionary<long, ProveedorDTO>();
                    foreach (var p in App.Db.Table<ProveedorDTO>().ToList())
                    {
                        _proveedores.Add(p.Id, p);
                    }
                }
                return _proveedores;
            }
        }

        public static Dictionary<long, TipoClienteDTO> TiposClientes
        {
            get
            {
                if (_tiposClientes == null)
                {
                    _tiposClientes = new Dictionary<long, TipoClienteDTO>();
                    foreach (var p in App.Db.Table<TipoClienteDTO>().ToList())
                    {
                        _tiposClientes.Add(p.Id, p);
                    }
                }
                return _tiposClientes;
            }
        }

        public static Dictionary<long, CategoriaClienteDTO> CategoriasClientes
        {
            get
            {
                if (_categoriasClientes == null)
                {
                    _categoriasClientes = new Dictionary<long, CategoriaClienteDTO>();
                    foreach (var p in App.Db.Table<CategoriaClienteDTO>().ToList())
                    {
                        _categoriasClientes.Add(p.Id, p);
                    }
                }
                return _categoriasClientes;
            }
        }

        public static Dictionary<long, TipoPrecio> TiposPrecio
        {
            get
            {
                if (_tiposPrecio == null)
                {
                    _tiposPrecio = new Dictionary<long, TipoPrecio>();
                    foreach (var p in App.Db.Table<TipoPrecio>().ToList())
                    {
                        _tiposPrecio.Add(p.Id, p);
                    }
                }
                return _tiposPrecio;
            }
        }

        public static Dictionary<string, Param> Params
        {
            get
            {
                if (_params == null)
                {
                    _params = new Dictionary<string, Param>();
                    foreach (var p in App.Db.Table<Param>().ToList())
                    {
                        // Parameters are keyed by Nombre rather than by Id, so a repeated name
                        // makes Add throw.
                        _params.Add(p.Nombre, p);
                    }
                }
                return _params;
            }
            // Unlike Productos and Existencias, this setter stores the given value: null clears
            // the cache, and a non-null dictionary replaces it without a database read.
            set
            {
                _params = value;
            }
        }

        #endregion
    }
}
