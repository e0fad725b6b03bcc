// Stands in for Java.IO (Mono.Android): File and the byte streams, over System.IO.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string _ruta;

        public File(string pathname)
        {
            _ruta = pathname;
        }

        public string AbsolutePath => Path.GetFullPath(_ruta);

        public bool Exists()
        {
            return System.IO.File.Exists(_ruta) || Directory.Exists(_ruta);
        }

        public bool Delete()
        {
            // A directory gives false here and stays, unlike Java's File.delete, which also
            // removes an empty directory.
            if (!System.IO.File.Exists(_ruta)) return false;
            System.IO.File.Delete(_ruta);
            return true;
        }

        public override string ToString()
        {
            return _ruta;
        }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message, System.Exception inner = null) : base(message, inner) { }
    }

    public class InputStream : Java.Lang.Object
    {
        readonly Stream _flujo;

        protected InputStream(Stream flujo)
        {
            _flujo = flujo;
        }

        /// <summary>
        /// As Java does: the count of bytes read, or -1 at the end of the stream.
        /// </summary>
        public virtual int Read(byte[] b)
        {
            int leidos = _flujo.Read(b, 0, b.Length);
            return leidos == 0 && b.Length > 0 ? -1 : leidos;
        }

        public virtual void Close()
        {
            _flujo.Dispose();
        }
    }

    public class BufferedInputStream : InputStream
    {
        public BufferedInputStream(Stream @in, int size) : base(new BufferedStream(@in, size)) { }
    }

    public class OutputStream : Java.Lang.Object
    {
        readonly Stream _flujo;

        protected OutputStream(Stream flujo)
        {
            _flujo = flujo;
        }

        public virtual void Write(byte[] b, int off, int len)
        {
            _flujo.Write(b, off, len);
        }

        public virtual void Flush()
        {
            _flujo.Flush();
        }

        public virtual void Close()
        {
            _flujo.Dispose();
        }
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(string name) : base(new FileStream(name, FileMode.Create, FileAccess.Write)) { }
    }
}
