/*
 * Fills staging tables from the server's list calls, then copies them into the tables the app
 * reads. EjecutarProceso runs a list of steps in order and stops at the first failure. Each step's
 * method either calls Bajar or writes its own table, raising the step and sub-step events as it
 * goes. Every staging type written in a run is added to tablasDescargadas.
 * TransferirDeTablasTemporales reads that list, so it only has work after steps have filled
 * staging tables. The finally block of EjecutarProceso saves how many steps finished, and the sync
 * time when all of them did.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MobileDataModel.DTO;
using DorraNex.Database;
using DorraNex.Service;

namespace DorraNex.BL
{
    /// <summary>
    /// Downloads the catalogues step by step into the T staging tables; the transfer step then
    /// moves them into the real tables, and a run whose steps all succeed records the sync date.
    /// </summary>
    public class SincronizacionCatalogosHelper
    {
        /// <summary>
        /// Raised with a step's start text, e.g. "Descargando clientes", just before that step's
        /// method runs.
        /// </summary>
        public event EjecutandoPasoHandler InicioEjecucionPaso;
        /// <summary>
        /// Raised with every step's result, failed ones included, before EjecutarProceso decides
        /// whether to go on.
        /// </summary>
        public event PasoEjecutadoHandler FinEjecucionPaso;
        /// <summary>
        /// Raised with the name of each server list or catalogue inside a step, just before it is
        /// requested.
        /// </summary>
        public event InicioEjecucionSubPaso InicioEjecSubPaso;

        /// <summary>
        /// The full run in its fixed order; callers may pass this list or a subset of it to
        /// EjecutarProceso.
        /// </summary>
        public List<SincroMethodInfo> Pasos { get; private set; }
        /// <summary>
        /// Description of the running step. Resultado builds its message from it, so a step method
        /// reports its own name only while EjecutarProceso has set this.
        /// </summary>
        public string PasoActual { get; private set; }

        /// <summary>
        /// Staging tables filled in this run; only these are transferred.
        /// </summary>
        private List<Type> tablasDescargadas = new List<Type>();

        public SincronizacionCatalogosHelper()
        {
            // Steps run in this order. Two steps can share a TipoCatalogo: Clientes covers both
            // client data and client documents, and Productos covers products and prices.
            Pasos = new List<SincroMethodInfo>
            {
                Paso(TipoCatalogo.Params, "Parámetros", SincParametros),
                Paso(TipoCatalogo.Basicos, "Catálogos básicos", SincBasicos),
                Paso(TipoCatalogo.Clientes, "Clientes", SincClientes),
                Paso(TipoCatalogo.Clientes, "Documentos de clientes", SincDocumentosClientes),
                Paso(TipoCatalogo.Productos, "Productos", SincProductos),
                Paso(TipoCatalogo.Productos, "Precios, lotes y existencias", SincPrecios),
                Paso(TipoCatalogo.Promociones, "Promociones", SincPromociones),
                Paso(TipoCatalogo.Imagenes, "Imágenes de productos", SincImagenes)
            };
        }

        private static SincroMethodInfo Paso(TipoCatalogo tipo, string descripcion, SincroMethod metodo)
        {
            // The start text is "Descargando " plus the lowercased description, so "Productos"
            // gives "Descargando productos".
            return new SincroMethodInfo { Tipo = tipo, Method = metodo, DescripcionCatalogo = descripcion, DescripcionInicioEjecucion = "Descargando " + descripcion.ToLower() };
        }

        /// <summary>
        /// Returns true only when every step in pasos ends with Ok. A BusinessException becomes a
        /// failed result, while any other exception leaves the method. In both cases the finally
        /// block still records progress.
        /// </summary>
        public async Task<bool> EjecutarProceso(List<SincroMethodInfo> pasos, bool todos)
        {
            // Counts the steps that ended with Ok; the finally block stores this count even when a
            // step fails or throws.
            int pasosHechos = 0;
            try
            {
                foreach (var paso in pasos)
                {
                    PasoActual = paso.DescripcionCatalogo;
                    InicioEjecucionPaso?.Invoke(paso.DescripcionInicioEjecucion);
                    SincroMethodResult res;
                    try
                    {
                        res = await paso.Method();
                    }
                    catch (BusinessException ex)
                    {
                        // The message names the step, e.g. "Error en el paso 'Clientes': "
                        // followed by the server's text.
                        res = new SincroMethodResult { Ok = false, Mensage = String.Format("Error en el paso '{0}': {1}", PasoActual, ex.Message) };
                    }
                    FinEjecucionPaso?.Invoke(res);
                    // Stops at the first failed step: later steps never run and add nothing to
                    // tablasDescargadas.
                    if (!res.Ok)
                        return false;
                    pasosHechos++;
                }
                return true;
            }
            finally
            {
                var set = SettingsBL.GetSettings();
                set.PasoUltimaSync = pasosHechos;
                // Example: with eight steps and a failure in the third, PasoUltimaSync becomes 2
                // and UltFechaSync keeps its old value. An empty list gives 0 == 0, so it records
                // the date and returns true.
                if (pasosHechos == pasos.Count)
                    set.UltFechaSync = DateTime.Now;
                SettingsBL.GuardarSettings(set);
            }
        }

        /// <summary>
        /// Copies each staging type into the table of its base type, using the base type's mapping
        /// for the column list. The staging table must therefore hold columns with the same names.
        /// All copies share one transaction.
        /// </summary>
        public Task<SincroMethodResult> TransferirDeTablasTemporales()
        {
            App.Db.RunInTransaction(() =>
            {
                // Distinct means a type added more than once is copied only once.
                foreach (var tabla in tablasDescargadas.Distinct())
                {
                    var destino = App.Db.GetMapping(tabla.BaseType);
                    // Column names come from the destination mapping and are double-quoted. The
                    // same list is used on both sides of the insert ... select, so columns pair by
                    // position.
                    var columnas = String.Join(", ", destino.Columns.Select(x => "\"" + x.Name + "\""));
                    // The destination is emptied first, so it ends up holding exactly the staging
                    // rows.
                    App.Db.DeleteAll(destino);
                    App.Db.Execute(String.Format("insert into \"{0}\" ({1}) select {1} from \"{2}\"", destino.TableName, columnas, App.Db.GetMapping(tabla).TableName));
                }
            });
            // Both caches are cleared after the copy, so later reads load the new data.
            Globals.LimpiarCaches();
            PromocionesBL.LimpiarCache();
            // Count is the number of entries in tablasDescargadas, not a row count. The returned
            // task is already complete.
            return Task.FromResult(new SincroMethodResult { Count = tablasDescargadas.Count, Mensage = "Datos transferidos a la estructura definitiva" });
        }

        /// <summary>
        /// Refreshes stock alone, writing straight into ExistenciaDTO with no staging table and no
        /// step events. A failed answer throws BusinessException from Validar out to the caller.
        /// </summary>
        public async Task TraerExistencias()
        {
            var res = Validar(await App.Srv.GetExistencias(0));
            App.Db.RunInTransaction(() =>
            {
                App.Db.DeleteAll<ExistenciaDTO>();
                App.Db.InsertAll(res.Lista, false);
            });
        }

        private async Task<SincroMethodResult> SincParametros()
        {
            // The awaits run one after the other, left to right. If the first answer fails,
            // Validar throws and the second call is never made.
            return Resultado(await Bajar("Parámetros", typeof(TParam), App.Srv.GetParams)
                + await Bajar("Tasas de cambio", typeof(TTasaCambio), App.Srv.GetTasasCambio));
        }

        private async Task<SincroMethodResult> SincBasicos()
        {
            int n = 0;
            // Each of these ten catalogues is replaced in its own transaction, and only Id, Codigo
            // and Descripcion are written.
            foreach (var tabla in new[] { typeof(TTipoPrecio), typeof(TMoneda), typeof(TFormaPago), typeof(TEntidadBancaria), typeof(TMotivoDevolucion),
                typeof(TFormaFarmaceutica), typeof(TAccionFarmacologica), typeof(TTipoProducto), typeof(TCategoriaProducto), typeof(TEspecialidadMedica) })
            {
                // The catalogue is asked for by the name of its table.
                var nombre = tabla.BaseType.Name;
                InicioEjecSubPaso?.Invoke(nombre);
                var res = Validar(await App.Srv.GetValoresCatalogo(nombre));
                var mapa = App.Db.GetMapping(tabla);
                App.Db.RunInTransaction(() =>
                {
                    App.Db.DeleteAll(mapa);
                    foreach (var v in res.Lista)
                        App.Db.Execute("insert into \"" + mapa.TableName + "\" (Id, Codigo, Descripcion) values (?, ?, ?)", v.Id, v.Codigo, v.Descripcion);
                });
                tablasDescargadas.Add(tabla);
                // n sums the rows of every catalogue here plus the three lists below.
                n += res.Lista.Count;
            }
            n += await Bajar("Tipos de cliente", typeof(TTipoClienteDTO), App.Srv.GetTiposCliente);
            n += await Bajar("Categorías de cliente", typeof(TCategoriaClienteDTO), App.Srv.GetCategsCliente);
            n += await Bajar("Proveedores", typeof(TProveedorDTO), App.Srv.GetProveedores);
            return Resultado(n);
        }

        // SucursalID and ProductoId 0 ask for every branch of the seller's portfolio and every product.
        private async Task<SincroMethodResult> SincClientes()
        {
            return Resultado(await Bajar("Clientes", typeof(TClienteDTO), () => App.Srv.GetClientes(0))
                + await Bajar("Notas", typeof(TNotaClienteDTO), () => App.Srv.GetNotasClientes(0))
                + await Bajar("Descuentos por proveedor", typeof(TClienteDescuentoProveedorDTO), () => App.Srv.GetDescClientesPorProv(0)));
        }

        private async Task<SincroMethodResult> SincDocumentosClientes()
        {
            return Resultado(await Bajar("Facturas", typeof(TFacturaDTO), () => App.Srv.GetFacturasConSaldo(0))
                + await Bajar("Montos por proveedor", typeof(TFacturaMontoProveedorDTO), () => App.Srv.GetFacturaMontosProveedor(0))
                + await Bajar("Promociones de cobro", typeof(TFacturaPromocionCobroDTO), () => App.Srv.GetFacturaPromocionesCobro(0))
                + await Bajar("Notas de débito", typeof(TCCNotaDebitoDTO), () => App.Srv.GetNotasDebitoClientes(0))
                + await Bajar("Notas de crédito", typeof(TCCNotaCreditoDTO), () => App.Srv.GetNotasCreditoClientes(0)));
        }

        private async Task<SincroMethodResult> SincProductos()
        {
            return Resultado(await Bajar("Productos", typeof(TProductoDTO), () => App.Srv.GetProductos(0))
                + await Bajar("Notas", typeof(TNotaProductoDTO), () => App.Srv.GetNotasProductos(0))
                + await Bajar("Especialidades", typeof(TProductoEspecialidadDTO), () => App.Srv.GetEspecialidadesProductos(0)));
        }

        private async Task<SincroMethodResult> SincPrecios()
        {
            return Resultado(await Bajar("Precios", typeof(TProductoPrecioDTO), () => App.Srv.GetPrecios(0))
                + await Bajar("Bonificaciones", typeof(TProductoBonificacionDTO), () => App.Srv.GetBonificaciones(0))
                + await Bajar("Lotes", typeof(TLoteDTO), () => App.Srv.GetLotes(0))
                + await Bajar("Existencias", typeof(TExistenciaDTO), () => App.Srv.GetExistencias(0)));
        }

        private async Task<SincroMethodResult> SincPromociones()
        {
            return Resultado(await Bajar("Promociones", typeof(TPromocionDTO), App.Srv.GetPromociones)
                + await Bajar("Tipos de cliente", typeof(TPromoDominioTipoClienteDTO), App.Srv.GetPromocionesTiposCliente)
                + await Bajar("Categorías de cliente", typeof(TPromoDominioCatClienteDTO), App.Srv.GetPromocionesCatClientes)
                + await Bajar("Clientes", typeof(TPromoDominioClienteDTO), App.Srv.GetPromocionesClientes)
                + await Bajar("Ubicaciones", typeof(TPromoDominioUbicacionDTO), App.Srv.GetPromocionesUbicaciones)
                + await Bajar("Productos base", typeof(TPromocionProdBaseDTO), App.Srv.GetPromocionesProdBase)
                + await Bajar("Productos premio", typeof(TPromocionProdPremioDTO), App.Srv.GetPromocionesProdPremio));
        }

        /// <summary>
        /// Images have no staging table: they go straight into SfaProductoImagen, as Base64 text,
        /// keyed by the answer's Id (the product's id).
        /// </summary>
        private async Task<SincroMethodResult> SincImagenes()
        {
            InicioEjecSubPaso?.Invoke("Imágenes");
            var res = Validar(await App.Srv.GetImagenProducto(0));
            // A null image or thumbnail stays null; any other byte array becomes Base64 text.
            var imagenes = res.Lista.Select(x => new SfaProductoImagen
            {
                ProductoId = x.Id,
                Imagen = x.Imagen == null ? null : Convert.ToBase64String(x.Imagen),
                ImagenThumbnail = x.ImagenThumbnail == null ? null : Convert.ToBase64String(x.ImagenThumbnail)
            }).ToList();
            App.Db.RunInTransaction(() =>
            {
                // The table is emptied and refilled inside one transaction. tablasDescargadas is
                // not touched, so the transfer step skips these rows.
                App.Db.DeleteAll<SfaProductoImagen>();
                App.Db.InsertAll(imagenes, false);
            });
            return Resultado(imagenes.Count);
        }

        /// <summary>
        /// Shared download for one server list. It raises the sub-step, validates the answer,
        /// replaces the staging table's rows with it, records the type for the transfer and returns
        /// the row count.
        /// </summary>
        private async Task<int> Bajar<T>(string descripcion, Type tabla, Func<Task<GenericListCallResult<T>>> llamada)
        {
            InicioEjecSubPaso?.Invoke(descripcion);
            var res = Validar(await llamada());
            App.Db.RunInTransaction(() =>
            {
                App.Db.DeleteAll(App.Db.GetMapping(tabla));
                // Passing the staging type stores the DTO rows in that type's table. The false
                // argument is used because the enclosing RunInTransaction already holds the
                // transaction.
                App.Db.InsertAll(res.Lista, tabla, false);
            });
            // Added only after the write succeeds; if Validar throws, the type is not recorded.
            tablasDescargadas.Add(tabla);
            return res.Lista.Count;
        }

        /// <summary>
        /// Throws BusinessException with the server's message when Ok is false; EjecutarProceso
        /// turns that exception into a failed step.
        /// </summary>
        private static GenericListCallResult<T> Validar<T>(GenericListCallResult<T> res)
        {
            if (!res.Ok)
                throw new BusinessException(res.Message);
            return res;
        }

        private SincroMethodResult Resultado(int registros)
        {
            // Example: with PasoActual "Clientes" and 1234 rows, the message is "Clientes: 1,234
            // registro(s)" under a culture that groups digits with commas.
            return new SincroMethodResult { Count = registros, Mensage = String.Format("{0}: {1:N0} registro(s)", PasoActual, registros) };
        }
    }
}
