/*
 * Holds one invoice: ids, number and type strings, Int64 dates, day count, amounts and two flags.
 * Some fields are protected, so subclasses can read and write them directly, while others are
 * private and reachable only through the properties. Tipo, NoPedido and Estado start as
 * String.Empty, while NoFactura and CodEstado start null. No amount is derived from another.
 */
using System;

namespace MobileDataModel.DTO
{
        public class FacturaDTO
        {
            private Int64 id;
            private Int64 clienteId;
            private Int64 sucursalId;
            /// <summary>
            /// _noFactura has no initializer, unlike the three strings below, so NoFactura reads
            /// null on a new instance.
            /// </summary>
            protected String _noFactura;
            /// <summary>
            /// These initializers make Tipo, NoPedido and Estado read an empty string, not null,
            /// until assigned. Code that tests for null on them will not see a default value.
            /// </summary>
            protected String _tipo = String.Empty;
            protected String _noPedido = String.Empty;
            protected String _estado = String.Empty;
            private String codEstado;
            /// <summary>
            /// The three dates are Int64 and are not converted here. _fechaAppDescPP is stored
            /// apart from the other two.
            /// </summary>
            protected Int64 _fecha;
            protected Int64 _fechaVencimiento;
            protected Int64 _fechaAppDescPP;
            /// <summary>
            /// _dias is stored as given and is not computed from the dates.
            /// </summary>
            protected Int32 _dias;
            /// <summary>
            /// Subtotal, tax and discount are private, unlike the other amounts, so a subclass must
            /// use the properties for these three.
            /// </summary>
            private decimal _subtotalFactura;
            private decimal _impuestoFactura;
            private decimal _descuentoFactura;
            /// <summary>
            /// The total and the amounts applied against it are separate protected decimals, and
            /// their sum is never checked here.
            /// </summary>
            protected decimal _totalFacturado;
            protected decimal _abonado;
            protected decimal _descontado;
            protected decimal _retenido;
            protected decimal _otro;
            /// <summary>
            /// _saldo is not derived. With TotalFacturado 500 and Abonado 200, Saldo stays 0 until
            /// a caller sets 300 or any other value.
            /// </summary>
            protected decimal _saldo;
            /// <summary>
            /// _puedeAplicarDescPP starts false and is only stored. Nothing here compares it with
            /// the dates.
            /// </summary>
            private bool _puedeAplicarDescPP;
            private Boolean exenta;

            public Int64 ClienteId
            {
                get { return clienteId; }
                set { clienteId = value; }
            }
            public Int64 SucursalId
            {
                get { return sucursalId; }
                set { sucursalId = value; }
            }
            public String NoFactura
            {
                get { return _noFactura; }
                set { _noFactura = value; }
            }
            public String Tipo
            {
                get { return _tipo; }
                set { _tipo = value; }
            }
            public String NoPedido
            {
                get { return _noPedido; }
                set { _noPedido = value; }
            }
            public String Estado
            {
                get { return _estado; }
                set { _estado = value; }
            }
            public Int64 Fecha
            {
                get { return _fecha; }
                set { _fecha = value; }
            }
            public Int64 FechaVencimiento
            {
                get { return _fechaVencimiento; }
                set { _fechaVencimiento = value; }
            }
            public Int64 FechaAppDescPP
            {
                get { return _fechaAppDescPP; }
                set { _fechaAppDescPP = value; }
            }
            public Int32 Dias
            {
                get { return _dias; }
                set { _dias = value; }
            }
            public decimal TotalFacturado
            {
                get { return _totalFacturado; }
                set { _totalFacturado = value; }
            }
            public decimal Abonado
            {
                get { return _abonado; }
                set { _abonado = value; }
            }
            public decimal Descontado
            {
                get { return _descontado; }
                set { _descontado = value; }
            }
            public decimal Retenido
            {
                get { return _retenido; }
                set { _retenido = value; }
            }
            public decimal Otro
            {
                get { return _otro; }
                set { _otro = value; }
            }
            /// <summary>
            /// Returns the stored balance, which is unaffected by later changes to Abonado,
            /// Descontado, Retenido or Otro.
            /// </summary>
            public decimal Saldo
            {
                get { return _saldo; }
                set { _saldo = value; }
            }
            public String CodEstado
            {
                get { return codEstado; }
                set { codEstado = value; }
            }

            public Int64 Id
            {
                get { return id; }
                set { id = value; }
            }

            public decimal SubtotalFactura
            {
                get { return _subtotalFactura; }
                set { _subtotalFactura = value; }
            }

            public decimal ImpuestoFactura
            {
                get { return _impuestoFactura; }
                set { _impuestoFactura = value; }
            }

            public decimal DescuentoFactura
            {
                get { return _descuentoFactura; }
                set { _descuentoFactura = value; }
            }

            public bool PuedeAplicarDescPP
            {
                get { return _puedeAplicarDescPP; }
                set { _puedeAplicarDescPP = value; }
            }

            /// <summary>
            /// Exenta only records the flag. ImpuestoFactura is not zeroed or changed by it.
            /// </summary>
            public Boolean Exenta
            {
                get { return exenta; }
                set { exenta = value; }
            }
        }
}
