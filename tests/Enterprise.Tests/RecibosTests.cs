using System;
using System.IO;
using System.Linq;
using DorraNex.Database;
using DorraNex.Utils;
using MobileDataModel.DTO;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Receipts: the list and the receipt editor (jobs 44-53, 55-76).
    /// </summary>
    public class RecibosTests
    {
        // A new receipt for SUC. NORTE (client C0001, branch 1001: invoices 90001 and 90002, ND-0001, NC-0001).
        private static Telefono Recibo()
        {
            var t = Telefono.EnInicio();
            using (var db = Db(t))
                db.Insert(new PreferenciasDTO { PrinterName = "Zebra ZQ520", TipoImpresora = "Genérica" });
            t.Ejecutar("menu home", "menu nav_recibos", "menu menu_add", "tap layNombreCliente", "item VClientes_ListView 0");
            return t;
        }

        private static void Factura(Telefono t, int fila, string monto)
        {
            t.Ejecutar("tap tabFacturas", "menu mnu_recibo_agregar", "item lvFacturas " + fila, "type txtMtoPagar " + monto, "tap imgAceptar", "back");
        }

        private static void Efectivo(Telefono t)
        {
            t.Ejecutar("tap tabPago", "menu mnu_recibo_agregar", "tap imgAceptar");
        }

        // A receipt paying 90001 in full in cash, sent; back on the list.
        private static Telefono Enviado()
        {
            var t = Recibo();
            Factura(t, 0, "4896");
            Efectivo(t);
            t.Ejecutar("menu mnu_recibo_enviar", "button positive", "button positive", "button positive", "back");
            return t;
        }

        private static SQLiteConnection Db(Telefono t)
        {
            return new SQLiteConnection(Path.Combine(t.Dir, "localdb.db3"));
        }

        [Fact]
        public void Job45_55_NuevoRecibo_ConSuCliente()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_recibos", "menu menu_add");
                Assert.Contains("== MainActivity: Nuevo recibo ==", t.Pantalla);
                Assert.Contains("[TextView txtCliente]\n", t.Pantalla);
                t.Ejecutar("menu mnu_recibo_agregar");
                Assert.Contains("Seleccione primero el cliente del recibo.", t.Pantalla);
                t.Ejecutar("button positive", "tap layNombreCliente", "item VClientes_ListView 0");
                Assert.Contains("[TextView txtCliente] C0001 - SUC. NORTE/FARMACIA CENTRAL", t.Pantalla);
                Assert.Contains("[ImageView imgCxC]", t.Pantalla);
                Factura(t, 0, "100");
                t.Ejecutar("tap layNombreCliente");
                Assert.Contains("No es posible cambiar el cliente", t.Pantalla);
            }
        }

        [Fact]
        public void Job56_AgregarFactura_MontoMayorAlSaldoRechazado()
        {
            using (var t = Recibo())
            {
                t.Ejecutar("menu mnu_recibo_agregar");
                Assert.Contains("2 Facturas", t.Pantalla);
                t.Ejecutar("item lvFacturas 0", "type txtMtoPagar 5000", "tap imgAceptar");
                Assert.Contains("!El monto debe menor o igual que 4,896.00", t.Pantalla);
                t.Ejecutar("type txtMtoPagar 1000", "tap imgAceptar");
                Assert.Contains("1 Facturas", t.Pantalla);
                t.Ejecutar("back");
                Assert.Contains("[TextView txtLabelFacturas] FACS (1)", t.Pantalla);
                Assert.Contains("[TextView tvTipoPago] Abono", t.Pantalla);
                Assert.Contains("[TextView tvMtoNeto] 1,000.00", t.Pantalla);
                using (var db = Db(t))
                    Assert.Equal(1000m, db.Table<SccReciboDetFactura>().Single().Monto);
            }
        }

        [Fact]
        public void Job64_FormaPago_ChequeConFoto()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                t.Ejecutar("tap tabPago", "menu mnu_recibo_agregar", "type txtMtoPagar 2000", "tap imgAceptar");
                Assert.Contains("no debe ser mayor al faltante de pago del recibo (1,000.00)", t.Pantalla);
                t.Ejecutar("type txtMtoPagar 1000", "select spinFormaPago 1", "select spinEntidadBancaria 1", "type txtNumero 555",
                    "tap txtFechaPagoChk", "date " + DateTime.Today.ToString("yyyy-MM-dd"), "tap imgAceptar");
                Assert.Contains("Favor capturar o adjuntar foto del cheque.", t.Pantalla);
                var png = Path.Combine(t.Dir, "cheque.png");
                File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
                t.Ejecutar("photo " + png, "tap imgCamera", "tap imgAceptar");
                Assert.Contains("[TextView txtLabelPago] PAGOS (1)", t.Pantalla);
                using (var db = Db(t))
                {
                    var fp = db.Table<SccReciboDetFormaPago>().Single();
                    Assert.Equal("555", fp.Numero);
                    Assert.StartsWith("89504E47", fp.Imagen.ToUpper());
                }
            }
        }

        [Fact]
        public void Job73_74_EnviarDesdeElEditor_YImprime()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "4896");
                t.Ejecutar("menu mnu_recibo_enviar");
                Assert.Contains("no cuadran", t.Pantalla);
                t.Ejecutar("button positive");
                Efectivo(t);
                t.Ejecutar("menu mnu_recibo_enviar", "button positive");
                Assert.Contains("se le ha asignado el número 7002", t.Pantalla);
                Assert.Contains("[TextView txtNumero] 00007002", t.Pantalla);
                var g = t.Datos.Recibos.Single(x => x.Recibo.Numero == 7002);
                Assert.Equal(4896m, g.Recibo.TotalRecibo);
                Assert.Equal(0m, t.Datos.Facturas.Single(x => x.NoFactura == "90001").Saldo);
                t.Ejecutar("button positive");
                Assert.Contains("CUATRO MIL OCHOCIENTOS NOVENTA Y", t.Impreso);
                Assert.DoesNotContain("mnu_recibo_enviar", t.Pantalla);
                File.Delete(Path.Combine(t.Dir, "printer.txt"));
                t.Ejecutar("menu mnu_recibo_imprimir");
                Assert.Contains("FA  90001     C     4,896.00", t.Impreso);
            }
        }

        [Fact]
        public void Job44_Lista_YBusqueda()
        {
            using (var t = Enviado())
            {
                using (var db = Db(t))
                    db.Insert(new SccReciboColector { CodEstado = "REGISTRADO", Fecha = DateTime.Now.ToLong(), Referencia = 130, NombreCliente = "OTRO CLIENTE", TotalRecibo = 10 });
                t.Ejecutar("back", "menu home", "menu nav_recibos");
                Assert.Contains("[TextView txtCuentaRegistros] 2 Recibos (4,906.00)", t.Pantalla);
                t.Ejecutar("type txtBuscar norte");
                Assert.Contains("[TextView txtCuentaRegistros] 1 Recibos (4,896.00)", t.Pantalla);
                Assert.Contains("[TextView tvNumero] 00007002", t.Pantalla);
            }
        }

        [Fact]
        public void Job46_AbrirYEditar()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                t.Ejecutar("back", "back", "menu home", "menu nav_recibos", "tap recibosListView 0 layItem");
                Assert.Contains("== MainActivity: Editar recibo ==", t.Pantalla);
                Assert.Contains("[TextView txtCliente] C0001 - SUC. NORTE/FARMACIA CENTRAL", t.Pantalla);
                Assert.Contains("[TextView tvNumFactura] 90001", t.Pantalla);
                Assert.Contains("[TextView tvMtoNeto] 1,000.00", t.Pantalla);
            }
        }

        [Fact]
        public void Job47_Eliminar()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                t.Ejecutar("back", "back", "menu home", "menu nav_recibos", "tap recibosListView 0 imgCmdBorrar");
                Assert.Contains("¿Confirma que desea eliminar el recibo '122'?", t.Pantalla);
                t.Ejecutar("button positive");
                Assert.Contains("El recibo ha sido eliminado.", t.Pantalla);
                Assert.Contains("[TextView txtCuentaRegistros] 0 Recibos (0.00)", t.Pantalla);
                using (var db = Db(t))
                {
                    Assert.Empty(db.Table<SccReciboColector>());
                    Assert.Empty(db.Table<SccReciboDetFactura>());
                }
            }
        }

        [Fact]
        public void Job48_49_EnviarDesdeLaLista_AplicaElSaldoEImprime()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                t.Ejecutar("back", "back", "menu home", "menu nav_recibos", "tap recibosListView 0 imgCmdEnviar");
                Assert.Contains("no cuadran", t.Pantalla);
                t.Ejecutar("button positive", "tap recibosListView 0 layItem");
                Efectivo(t);
                t.Ejecutar("back", "tap recibosListView 0 imgCmdEnviar", "button positive");
                Assert.Contains("se le ha asignado el número 7002", t.Pantalla);
                Assert.Contains("[TextView tvNumero] 00007002", t.Pantalla);
                Assert.Equal(3896m, t.Datos.Facturas.Single(x => x.NoFactura == "90001").Saldo);
                using (var db = Db(t))
                    Assert.Equal(3896m, db.Table<FacturaDTO>().ToList().Single(x => x.NoFactura == "90001").Saldo);
                t.Ejecutar("button positive");
                Assert.Contains("Abono/cancelacion", t.Impreso);
                File.Delete(Path.Combine(t.Dir, "printer.txt"));
                t.Ejecutar("button positive", "tap recibosListView 0 imgCmdPrint", "button positive");
                Assert.Contains("El recibo ha sido enviado a la impresora.", t.Pantalla);
                Assert.Contains("FA  90001     A     1,000.00", t.Impreso);
            }
        }

        [Fact]
        public void Job50_51_RefrescarEstados_YEliminarFinalizados()
        {
            using (var t = Enviado())
            {
                t.Datos.Recibos.Single(x => x.Recibo.Numero == 7002).Recibo.CodEstado = "ANULADO";
                t.Ejecutar("menu menu_refrescar");
                Assert.Contains("Se han refrescado 1 recibos.", t.Pantalla);
                Assert.Contains("<ic_action_deny>", t.Pantalla);
                t.Ejecutar("button positive", "menu menu_eliminar_completados", "button positive");
                Assert.Contains("Se han eliminado 1 recibos.", t.Pantalla);
                Assert.Contains("[TextView txtCuentaRegistros] 0 Recibos", t.Pantalla);
                t.Ejecutar("button positive", "menu menu_eliminar_completados", "button positive");
                Assert.Contains("No hay recibos pendientes de eliminar.", t.Pantalla);
            }
        }

        [Fact]
        public void Job52_53_Tasas_FichaYCxC()
        {
            using (var t = Enviado())
            {
                t.Ejecutar("menu menu_consulta_tasas");
                Assert.Contains("[TextView tvTasa] 36.62", t.Pantalla);
                t.Ejecutar("back", "tap recibosListView 0 imgCmdFicha");
                Assert.Contains("== MainActivity: Ficha del cliente ==", t.Pantalla);
                Assert.Contains("[TextView txtSaldo] 3,461.50", t.Pantalla);
                t.Ejecutar("back", "tap recibosListView 0 imgCmdCxC");
                Assert.Contains("== MainActivity: Cuentas por cobrar ==", t.Pantalla);
                Assert.Contains("90002", t.Pantalla);
            }
        }
    }
}
