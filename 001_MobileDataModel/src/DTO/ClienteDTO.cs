/*
 * Holds one client record. Most members are private fields behind pass-through properties, and a
 * few are auto-properties. The class stores related records only as Int64 ids, never as object
 * references, and none of its setters validate or convert. New instances read 0 for numbers, false
 * for flags and null for strings.
 */
using System;

namespace MobileDataModel.DTO
{
    public class ClienteDTO
    {
        private Int64 idCliente;
        private String codigo;
        private String nombreCliente;
        private Int64 idSucursal;
        /// <summary>
        /// These three ids are plain Int64 values exposed as objPrecioVentaID,
        /// objCategoriaClienteID and objTipoClienteID. No lookup or reference is held, so 0 is the
        /// only value they carry before assignment.
        /// </summary>
        private Int64 m_objPrecioVentaID;
        private Int64 m_objCategoriaClienteID;
        private Int64 _objTipoClienteID;
        /// <summary>
        /// The bool flags are independent of each other and all start false. Nothing here makes one
        /// flag depend on another.
        /// </summary>
        private bool aplicaBonificacion;
        private bool permiteBonifEspecial;
        private bool permitePrecioEspecial;
        private String ug;
        private String ubicacion;
        private String nombreLegalCliente;
        private bool aplicaOtrasDeducciones;
        /// <summary>
        /// montoMinimoAbono is a decimal and accepts any value, including 0 or negatives, because
        /// the setter stores it unchanged.
        /// </summary>
        private decimal montoMinimoAbono;
        /// <summary>
        /// plazoDescuento, PlazoCredito and MaxDiasChequePostFechado are separate integer counts.
        /// None is derived from another.
        /// </summary>
        private int plazoDescuento;
        private bool permiteDevolucion;
        /// <summary>
        /// These auto-properties behave like the field-backed ones below: LimiteCredito starts at
        /// 0, and Direccion and Telefono start null.
        /// </summary>
        public decimal LimiteCredito { get; set; }
        public String Direccion { get; set; }
        public String Telefono { get; set; }
        public int PlazoCredito { get; set; }
        public Int32 MaxDiasChequePostFechado { get; set; }
        public Int64 IdCliente
        {
            get { return idCliente; }
            set { idCliente = value; }
        }
        public String NombreCliente
        {
            get { return nombreCliente; }
            set { nombreCliente = value; }
        }
        public Int64 IdSucursal
        {
            get { return idSucursal; }
            set { idSucursal = value; }
        }
        public String Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }
        /// <summary>
        /// The property name keeps the obj prefix while its field uses the m_ prefix. Both names
        /// refer to the same stored Int64.
        /// </summary>
        public Int64 objPrecioVentaID
        {
            get { return m_objPrecioVentaID; }
            set { m_objPrecioVentaID = value; }
        }

        public Int64 objCategoriaClienteID
        {
            get { return m_objCategoriaClienteID; }
            set { m_objCategoriaClienteID = value; }
        }

        public Int64 objTipoClienteID
        {
            get { return _objTipoClienteID; }
            set { _objTipoClienteID = value; }
        }

        public bool AplicaBonificacion
        {
            get { return aplicaBonificacion; }
            set { aplicaBonificacion = value; }
        }

        public bool PermiteBonifEspecial
        {
            get { return permiteBonifEspecial; }
            set { permiteBonifEspecial = value; }
        }

        public bool PermitePrecioEspecial
        {
            get { return permitePrecioEspecial; }
            set { permitePrecioEspecial = value; }
        }

        /// <summary>
        /// UG is a free string and is stored as assigned.
        /// </summary>
        public String UG
        {
            get { return ug; }
            set { ug = value; }
        }

        public String Ubicacion
        {
            get { return ubicacion; }
            set { ubicacion = value; }
        }

        public String NombreLegalCliente
        {
            get { return nombreLegalCliente; }
            set { nombreLegalCliente = value; }
        }

        public bool AplicaOtrasDeducciones
        {
            get { return aplicaOtrasDeducciones; }
            set { aplicaOtrasDeducciones = value; }
        }

        public decimal MontoMinimoAbono
        {
            get { return montoMinimoAbono; }
            set { montoMinimoAbono = value; }
        }

        public int PlazoDescuento
        {
            get { return plazoDescuento; }
            set { plazoDescuento = value; }
        }

        public bool PermiteDevolucion
        {
            get { return permiteDevolucion; }
            set { permiteDevolucion = value; }
        }
    }
}
