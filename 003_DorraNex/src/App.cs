/*
 * Sets up the app's shared state in three steps, each stored in static properties:
 * InitializeNInject builds the Ninject kernel and its bindings, InitDB opens the SQLite connection
 * and creates its tables, and InitializeApp resolves the service and the printer. InitDB and
 * InitializeApp both resolve from Container, so InitializeNInject has to run first. If it has not,
 * Container is null and those calls throw NullReferenceException. Db, Srv and Printer are static,
 * so once they are set every caller shares one connection, one service instance and one printer.
 */
using DorraNex.Database;
using SQLite;
using Ninject;
using DorraNex.Service;
using DorraNex.Sof;
using DorraNex.Utils;

namespace DorraNex
{
    public class App
    {
        /// <summary>
        /// Assigned only in InitDB; until then it is null.
        /// </summary>
        static public SQLiteConnection Db { get; set; }
        /// <summary>
        /// Resolved once in InitializeApp and then reused; under Ninject's default transient scope,
        /// each Container.Get call would otherwise build a new SelridorService.
        /// </summary>
        static public ISelridorService Srv { get; set; }
        static public IPrinter Printer { get; set; }

        /// <summary>
        /// Gets the connection through the ISQLite binding and registers every mapped type. In
        /// sqlite-net, CreateTable creates a table that does not exist, and for an existing table
        /// it adds columns for newly mapped properties. Running this on every start therefore keeps
        /// existing rows, but it never drops columns whose properties were removed.
        /// </summary>
        static public void InitDB()
        {
            // The connection must be assigned before the first CreateTable call, since every call
            // below goes through App.Db.
            App.Db = Container.Get<ISQLite>().GetConnection();
            App.Db.CreateTable<Settings>();
            App.Db.CreateTable<MobileDataModel.Param>();
            App.Db.CreateTable<MobileDataModel.TasaCambio>();
            App.Db.CreateTable<TipoPrecio>();
            App.Db.CreateTable<MobileDataModel.DTO.TipoClienteDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.CategoriaClienteDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.ProveedorDTO>();
            App.Db.CreateTable<MobileDataModel.Usuario>();
            App.Db.CreateTable<MobileDataModel.DTO.CCNotaCreditoDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.CCNotaDebitoDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.ClienteDescuentoProveedorDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.ClienteDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.NotaClienteDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.ExistenciaDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.FacturaDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.FacturaMontoProveedorDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.FacturaPromocionCobroDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.LoteDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.ProductoBonificacionDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.ProductoDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.ProductoPrecioDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.PromocionDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.PromocionProdBaseDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.PromocionProdPremioDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.PromoDominioCatClienteDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.PromoDominioClienteDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.PromoDominioTipoClienteDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.PromoDominioUbicacionDTO>();
            App.Db.CreateTable<SfaProductoImagen>();
            App.Db.CreateTable<SfaPedido>();
            App.Db.CreateTable<SfaPedidoDetalle>();
            App.Db.CreateTable<SfaPedidoPromocion>();
            App.Db.CreateTable<SfaPedidoPromocionDetalle>();
            App.Db.CreateTable<PreferenciasDTO>();

            App.Db.CreateTable<FormaFarmaceutica>();
            App.Db.CreateTable<AccionFarmacologica>();
            App.Db.CreateTable<TipoProducto>();
            App.Db.CreateTable<CategoriaProducto>();
            App.Db.CreateTable<EspecialidadMedica>();

            App.Db.CreateTable<MobileDataModel.DTO.NotaProductoDTO>();
            App.Db.CreateTable<MobileDataModel.DTO.ProductoEspecialidadDTO>();

            App.Db.CreateTable<FormaPago>();
            App.Db.CreateTable<Moneda>();
            App.Db.CreateTable<EntidadBancaria>();

            App.Db.CreateTable<SccReciboColector>();
            App.Db.CreateTable<SccReciboDetFactura>();
            App.Db.CreateTable<SccReciboDetFormaPago>();
            App.Db.CreateTable<SccReciboDetNC>();
            App.Db.CreateTable<SccReciboDetND>();

            App.Db.CreateTable<MotivoDevolucion>();
            App.Db.CreateTable<SivDevolucion>();
            App.Db.CreateTable<SivDevolucionProducto>();
            App.Db.CreateTable<SivDevolucionProductoLote>();

            App.Db.CreateTable<SccDepositoBanco>();
            

            // This second group creates tables for T-prefixed types, each matching by name a type
            // whose table is created above, such as TParam for Param and TClienteDTO for
            // ClienteDTO.
            App.Db.CreateTable<TParam>();
            App.Db.CreateTable<TTasaCambio>();
            App.Db.CreateTable<TTipoPrecio>();

            App.Db.CreateTable<TFormaFarmaceutica>();
            App.Db.CreateTable<TAccionFarmacologica>();
            App.Db.CreateTable<TTipoProducto>();
            App.Db.CreateTable<TCategoriaProducto>();
            App.Db.CreateTable<TEspecialidadMedica>();

            App.Db.CreateTable<TTipoClienteDTO>();
            App.Db.CreateTable<TCategoriaClienteDTO>();
            App.Db.CreateTable<TFormaPago>();
            App.Db.CreateTable<TMoneda>();
            App.Db.CreateTable<TEntidadBancaria>();
            App.Db.CreateTable<TMotivoDevolucion>();
            App.Db.CreateTable<TProveedorDTO>();
            App.Db.CreateTable<TClienteDTO>();
            
            App.Db.CreateTable<TNotaClienteDTO>();
            App.Db.CreateTable<TClienteDescuentoProveedorDTO>();
            App.Db.CreateTable<TFacturaDTO>();
            App.Db.CreateTable<TFacturaMontoProveedorDTO>();
            App.Db.CreateTable<TFacturaPromocionCobroDTO>();
            App.Db.CreateTable<TCCNotaDebitoDTO>();
            App.Db.CreateTable<TCCNotaCreditoDTO>();
            App.Db.CreateTable<TProductoDTO>();
            App.Db.CreateTable<TNotaProductoDTO>();
            App.Db.CreateTable<TProductoEspecialidadDTO>();
            App.Db.CreateTable<TProductoPrecioDTO>();
            App.Db.CreateTable<TProductoBonificacionDTO>();
            App.Db.CreateTable<TLoteDTO>();
            App.Db.CreateTable<TExistenciaDTO>();
            App.Db.CreateTable<TPromocionDTO>();
            App.Db.CreateTable<TPromocionProdBaseDTO>();
            App.Db.CreateTable<TPromocionProdPremioDTO>();
            App.Db.CreateTable<TPromoDominioTipoClienteDTO>();
            App.Db.CreateTable<TPromoDominioCatClienteDTO>();
            App.Db.CreateTable<TPromoDominioClienteDTO>();
            App.Db.CreateTable<TPromoDominioUbicacionDTO>();
        }

        /// <summary>
        /// Must run after InitializeNInject. Srv and Printer are assigned first, so both are
        /// already set by the time InitAppInfo runs.
        /// </summary>
        static public void InitializeApp()
        {
            App.Srv = Container.Get<ISelridorService>();
            App.Printer = Container.Get<IPrinter>();
            BL.AutenticacionBL.InitAppInfo();
        }

        /// <summary>
        /// Null until InitializeNInject assigns it.
        /// </summary>
        static public IKernel Container { get; set; }

        /// <summary>
        /// Each call replaces the kernel with a new StandardKernel, so any bindings added to an
        /// earlier kernel are lost.
        /// </summary>
        static public void InitializeNInject()
        {
            App.Container = new StandardKernel();
            App.Container.Bind<ISelridorService>().To<SelridorService>();
            // Sof.Sof is qualified because the name Sof alone also refers to the imported
            // DorraNex.Sof namespace.
            App.Container.Bind<ISof>().To<Sof.Sof>();
        }

    }
}
