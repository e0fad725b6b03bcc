// Stands in for Java.Net (Mono.Android): URL and URLConnection over HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        readonly string _direccion;

        public URL(string spec)
        {
            _direccion = spec;
        }

        public URLConnection OpenConnection()
        {
            return new URLConnection(_direccion);
        }

        public Stream OpenStream()
        {
            return OpenConnection().InputStream;
        }

        public override string ToString()
        {
            return _direccion;
        }
    }

    public class URLConnection : Java.Lang.Object
    {
        readonly string _direccion;
        HttpResponseMessage _respuesta;

        internal URLConnection(string direccion)
        {
            _direccion = direccion;
        }

        public int ConnectTimeout { get; set; }
        public int ReadTimeout { get; set; }

        public void Connect()
        {
            if (_respuesta != null) return;
            var cliente = new HttpClient();
            // Java applies each timeout separately, zero meaning none. Here their sum bounds the
            // whole request, and if either is zero, HttpClient's 100-second default applies.
            if (ConnectTimeout > 0 && ReadTimeout > 0)
                cliente.Timeout = TimeSpan.FromMilliseconds(ConnectTimeout + ReadTimeout);
            try
            {
                _respuesta = cliente.Send(new HttpRequestMessage(HttpMethod.Get, _direccion), HttpCompletionOption.ResponseHeadersRead);
            }
            catch (HttpRequestException ex) when (ex.InnerException is SocketException se && se.SocketErrorCode == SocketError.HostNotFound)
            {
                throw new UnknownHostException(ex.Message);
            }
            catch (System.Exception ex) when (ex is HttpRequestException || ex is System.Threading.Tasks.TaskCanceledException)
            {
                throw new Java.IO.IOException(ex.Message, ex);
            }
        }

        public int ContentLength
        {
            get {
                Connect();
                var largo = _respuesta.Content.Headers.ContentLength;
                return largo.HasValue && largo.Value <= int.MaxValue ? (int)largo.Value : -1;
            }
        }

        public Stream InputStream
        {
            get {
                Connect();
                if (!_respuesta.IsSuccessStatusCode)
                    throw new Java.Lang.Exception(_direccion);
                return _respuesta.Content.ReadAsStream();
            }
        }
    }

    public class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message) : base(message) { }
    }
}
