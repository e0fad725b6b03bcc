using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DorraNex;
using DorraNex.BL;
using DorraNex.Service;
using DorraNex.ViewModel;
using MobileDataModel;
using MobileDataModel.CallContracts;
using Newtonsoft.Json;
using Xunit;

namespace Enterprise.Tests
{
    public class DorraNexTests
    {
        private class DeviceInfoOnline : IDeviceInfo
        {
            public string GetDeviceID() { return "test"; }
            public bool IsRunningOnEmulator { get { return false; } }
            public string DeviceName { get { return "test"; } }
            public bool IsInternetOn() { return true; }
            public bool HostEsAlcanzable(string host) { return true; }
        }

        [Fact]
        public void ReciboVM_Fecha_ReadsTheLongItStartsWithAndTheIntItIsSetTo()
        {
            AutenticacionBL.Usuario = new Usuario { Id = 7 };
            var recibo = new ReciboVM();

            // The constructor stores yyyyMMddHHmmss; the Fecha setter stores yyyyMMdd in the same field.
            Assert.True(Math.Abs((DateTime.Now - recibo.Fecha).TotalSeconds) < 5);
            recibo.Fecha = new DateTime(2024, 2, 29, 15, 30, 0);
            Assert.Equal(20240229L, recibo.Recibo.Fecha);
            Assert.Equal(new DateTime(2024, 2, 29), recibo.Fecha);
        }

        [Fact]
        public async Task GetVencidosCliente_SendsTheCredentialsSegmentAndDecodesTheServersList()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var http = new HttpListener();
            http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            http.Start();
            var rutas = new List<string>();
            var servidor = Task.Run(async () =>
            {
                while (http.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await http.GetContextAsync(); } catch (Exception) { return; }
                    rutas.Add(Uri.UnescapeDataString(ctx.Request.RawUrl));
                    var lista = new List<CVencido> { new CVencido { Producto = "Amoxicilina", Lote = "L1", Dpv = 12 } };
                    var cuerpo = ctx.Request.RawUrl.EndsWith("/check") ? "true"
                        : JsonConvert.SerializeObject(new CallResult(false) { Data = JsonConvert.SerializeObject(lista) });
                    var bytes = Encoding.UTF8.GetBytes(cuerpo);
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });

            try
            {
                App.InitializeNInject();
                App.Container.Bind<IDeviceInfo>().To<DeviceInfoOnline>();
                SelridorService.SERVICE_URL = string.Format("http://127.0.0.1:{0}", port);
                AutenticacionBL.Credentials = "vend1||secreto||DP";

                var res = await new SelridorService().GetVencidosCliente(1001);

                Assert.True(res.Ok);
                Assert.Equal("Amoxicilina", Assert.Single(res.Lista).Producto);
                Assert.Equal(12, res.Lista[0].Dpv);
                Assert.Equal(new[] { "/SelridorService.svc/check", "/SelridorService.svc/getVencidosCliente/vend1||secreto||DP/1001" }, rutas);
            }
            finally
            {
                http.Stop();
                SelridorService.SERVICE_URL = "";
            }
        }
    }
}
