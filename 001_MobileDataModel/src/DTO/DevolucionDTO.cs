/*
 * Holds a return header: ids of the related order, client, branch, seller, reason and state,
 * together with their codes and descriptions, flags and monetary totals. Each private field sits
 * behind a getter and setter that store the value unchanged. The class computes nothing: no total
 * is derived and no code is looked up from its id. A new instance reads 0, false or null
 * everywhere until filled.
 */
using System;

namespace MobileDataModel.DTO
{
    public class DevolucionDTO
    {
        /// <summary>
        /// DevolucionDtoId is an int auto-property kept apart from the Int64 Id. The two are never
        /// synchronized, so both must be set when both are used.
        /// </summary>
        public int DevolucionDtoId { get; set; }
        private Int64 id;
        /// <summary>
        /// referencia, numeroCentral and the two Numero fields below are Int32, so they cannot hold
        /// values above Int32.MaxValue even though the ids beside them are Int64.
        /// </summary>
        private Int32 referencia;
        private Int32 numeroCentral;
        /// <summary>
        /// fecha, fechaEnviada and fechaFacturacion are Int64 and are not converted here. All three
        /// start at 0.
        /// </summary>
        private Int64 fecha;
        private Int64 objPedidoDevueltoID;
        private Int32 numeroPedidoDevuelto;
        private Int32 numeroFacturaDevuelta;
        private Int64 objVendedorID;
        private Int64 objClienteID;
        private Int64 objSucursalID;
        private String nombreCliente;
        /// <summary>
        /// The motive is kept three ways: the id, codMotivo and descMotivo. Setting one does not
        /// update the others.
        /// </summary>
        private Int64 objMotivoID;
        private String codMotivo;
        private String descMotivo;
        /// <summary>
        /// tipoTramite is a free string. No set of allowed values is enforced here.
        /// </summary>
        private String tipoTramite;
        /// <summary>
        /// These Boolean flags, like especial, pedidoTienePromociones, pedidoYaDevuelto,
        /// preRegistro and offLine further down, are independent and start false.
        /// </summary>
        private Boolean deVencido;
        private Boolean parcial;
        private Boolean aplicacionInmediata;
        private String nota;
        private String observacion;
        /// <summary>
        /// The amounts come in plain and Ven pairs, such as total and totalVen. Each member of a
        /// pair is stored separately and neither is computed from the other.
        /// </summary>
        private decimal subtotal;
        private decimal impuesto;
        private decimal montoPromocion;
        private decimal montoPromocionVen;
        private decimal montoCargoAdm;
        private decimal montoCargoAdmVen;
        private decimal montoVinieta;
        /// <summary>
        /// total is not summed from its parts. With Subtotal 100 and Impuesto 15, Total still reads
        /// 0 until assigned 115 or any other value.
        /// </summary>
        private decimal total;
        private decimal totalVen;
        /// <summary>
        /// The state is held as an id, a description and codEstado. The cause of the state has its
        /// own id and description. Nothing keeps them in agreement.
        /// </summary>
        private Int64 objEstadoID;
        private String descEstado;
        private String codEstado;
        private Int64 objCausaEstadoID;
        private String descCausaEstado;
        private Boolean especial;
        private decimal montoCargoVendedor;
        private decimal montoBonif;
        private decimal montoBonifVen;
        private decimal impuestoVen;
        /// <summary>
        /// The key is stored as a plain string exactly as assigned.
        /// </summary>
        private String claveAutorizaAplicacionInmediata;
        private Int64 fechaEnviada;
        private Int64 fechaFacturacion;
        private Boolean pedidoTienePromociones;
        private Boolean pedidoYaDevuelto;
        /// <summary>
        /// referenciaNC is an Int32 separate from referencia. Each is set on its own.
        /// </summary>
        private Int32 referenciaNC;
        private Boolean preRegistro;
        private Boolean offLine;
        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }
        public Int32 Referencia
        {
            get { return referencia; }
            set { referencia = value; }
        }
        public Int32 NumeroCentral
        {
            get { return numeroCentral; }
            set { numeroCentral = value; }
        }
        public Int64 Fecha
        {
            get { return fecha; }
            set { fecha = value; }
        }
        public Int64 ObjPedidoDevueltoID
        {
            get { return objPedidoDevueltoID; }
            set { objPedidoDevueltoID = value; }
        }
        public Int32 NumeroPedidoDevuelto
        {
            get { return numeroPedidoDevuelto; }
            set { numeroPedidoDevuelto = value; }
        }
        public Int32 NumeroFacturaDevuelta
        {
            get { return numeroFacturaDevuelta; }
            set { numeroFacturaDevuelta = value; }
        }
        public Int64 ObjVendedorID
        {
            get { return objVendedorID; }
            set { objVendedorID = value; }
        }
        public Int64 ObjClienteID
        {
            get { return objClienteID; }
            set { objClienteID = value; }
        }
        public Int64 ObjSucursalID
        {
            get { return objSucursalID; }
            set { objSucursalID = value; }
        }
        public String NombreCliente
        {
            get { return nombreCliente; }
            set { nombreCliente = value; }
        }
        public Int64 ObjMotivoID
        {
            get { return objMotivoID; }
            set { objMotivoID = value; }
        }
        public String DescMotivo
        {
            get { return descMotivo; }
            set { descMotivo = value; }
        }
        public String TipoTramite
        {
            get { return tipoTramite; }
            set { tipoTramite = value; }
        }
        public Boolean DeVencido
        {
            get { return deVencido; }
            set { deVencido = value; }
        }
        public Boolean Parcial
        {
            get { return parcial; }
            set { parcial = value; }
        }
        public Boolean AplicacionInmediata
        {
            get { return aplicacionInmediata; }
            set { aplicacionInmediata = value; }
        }
        public String Nota
        {
            get { return nota; }
            set { nota = value; }
        }
        public String Observacion
        {
            get { return observacion; }
            set { observacion = value; }
        }
        public decimal Subtotal
        {
            get { return subtotal; }
            set { subtotal = value; }
        }
        public decimal Impuesto
        {
            get { return impuesto; }
            set { impuesto = value; }
        }
        public decimal MontoPromocion
        {
            get { return montoPromocion; }
            set { montoPromocion = value; }
        }
        public decimal MontoPromocionVen
        {
            get { return montoPromocionVen; }
            set { montoPromocionVen = value; }
        }
        public decimal MontoCargoAdm
        {
            get { return montoCargoAdm; }
            set { montoCargoAdm = value; }
        }
        public decimal MontoCargoAdmVen
        {
            get { return montoCargoAdmVen; }
            set { montoCargoAdmVen = value; }
        }
        /// <summary>
        /// Returns whatever was last assigned. It is not recalculated when Subtotal, Impuesto or
        /// the other amounts change.
        /// </summary>
        public decimal Total
        {
            get { return total; }
            set { total = value; }
        }
        public decimal TotalVen
        {
            get { return totalVen; }
            set { totalVen = value; }
        }
        public Int64 ObjEstadoID
        {
            get { return objEstadoID; }
            set { objEstadoID = value; }
        }
        public String DescEstado
        {
            get { return descEstado; }
            set { descEstado = value; }
        }
        public Int64 ObjCausaEstadoID
        {
            get { return objCausaEstadoID; }
            set { objCausaEstadoID = value; }
        }
        public String DescCausaEstado
        {
            get { return descCausaEstado; }
            set { descCausaEstado = value; }
        }
        public Boolean Especial
        {
            get { return especial; }
            set { especial = value; }
        }
        public decimal MontoCargoVendedor
        {
            get { return montoCargoVendedor; }
            set { montoCargoVendedor = value; }
        }
        public decimal MontoBonif
        {
            get { return montoBonif; }
            set { montoBonif = value; }
        }
        public decimal MontoBonifVen
        {
            get { return montoBonifVen; }
            set { montoBonifVen = value; }
        }
        public decimal ImpuestoVen
        {
            get { return impuestoVen; }
            set { impuestoVen = value; }
        }
        public String ClaveAutorizaAplicacionInmediata
        {
            get { return claveAutorizaAplicacionInmediata; }
            set { claveAutorizaAplicacionInmediata = value; }
        }
        public Int64 FechaEnviada
        {
            get { return fechaEnviada; }
            set { fechaEnviada = value; }
        }
        /// <summary>
        /// CodEstado and CodMotivo are declared after most properties but back the same fields
        /// described above.
        /// </summary>
        public String CodEstado
        {
            get { return codEstado; }
            set { codEstado = value; }
        }
        public String CodMotivo
        {
            get { return codMotivo; }
            set { codMotivo = value; }
        }
        public Int64 FechaFacturacion
        {
            get { return fechaFacturacion; }
            set { fechaFacturacion = value; }
        }
        public Boolean PedidoTienePromociones
        {
            get { return pedidoTienePromociones; }
            set { pedidoTienePromociones = value; }
        }
        public Boolean PedidoYaDevuelto
        {
            get { return pedidoYaDevuelto; }
            set { pedidoYaDevuelto = value; }
        }

        public decimal MontoVinieta
        {
            get { return montoVinieta; }
            set { montoVinieta = value; }
        }

        public Int32 ReferenciaNC
        {
            get { return referenciaNC; }
            set { referenciaNC = value; }
        }

        public Boolean PreRegistro
        {
            get { return preRegistro; }
            set { preRegistro = value; }
        }

        /// <summary>
        /// OffLine, like PreRegistro, only records the flag. Nothing in this class acts on it.
        /// </summary>
        public Boolean OffLine
        {
            get { return offLine; }
            set { offLine = value; }
        }
    }
}
