// Stands in for RestSharp.Portable.HttpClient (the REST client package), which is not served: RestClient(Uri),
// Timeout and Execute<T> as the service's partial files SelridorService.*.cs call them, over HttpClient and Newtonsoft.Json.
// The request goes to baseUri + "/" + resource; a body is sent as JSON; a non-2xx status throws HttpRequestException.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RestSharp.Portable.HttpClient
{
    public class RestClient
    {
        private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly Uri _baseUri;

        public RestClient(Uri baseUri)
        {
            _baseUri = baseUri;
            Timeout = TimeSpan.FromSeconds(100);
        }

        public TimeSpan Timeout { get; set; }

        public async Task<IRestResponse<T>> Execute<T>(IRestRequest request)
        {
            var mensaje = new HttpRequestMessage(request.Method == Method.POST ? HttpMethod.Post : HttpMethod.Get,
                new Uri(_baseUri.ToString().TrimEnd('/') + "/" + request.Resource));
            if (request.Body != null)
                mensaje.Content = new StringContent(JsonConvert.SerializeObject(request.Body), Encoding.UTF8, "application/json");

            using (var cts = new CancellationTokenSource(Timeout))
            using (var respuesta = await Http.SendAsync(mensaje, cts.Token).ConfigureAwait(false))
            {
                respuesta.EnsureSuccessStatusCode();
                var contenido = await respuesta.Content.ReadAsStringAsync().ConfigureAwait(false);
                return new RestResponse<T> { Data = JsonConvert.DeserializeObject<T>(contenido) };
            }
        }

        private class RestResponse<T> : IRestResponse<T>
        {
            public T Data { get; set; }
        }
    }
}
