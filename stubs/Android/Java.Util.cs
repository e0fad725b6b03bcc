// Stands in for Java.Util (Mono.Android): UUID, Properties and IEnumeration.
using System;
using System.Collections.Generic;

namespace Java.Util
{
    public class UUID : Java.Lang.Object
    {
        readonly Guid _valor;

        UUID(Guid valor)
        {
            _valor = valor;
        }

        public static UUID FromString(string name)
        {
            return new UUID(Guid.Parse(name));
        }

        public override string ToString()
        {
            return _valor.ToString();
        }
    }

    public interface IEnumeration
    {
        bool HasMoreElements { get; }
        Java.Lang.Object NextElement();
    }

    public class Properties : Java.Lang.Object
    {
        readonly Dictionary<string, string> _valores = new Dictionary<string, string>();

        public string GetProperty(string name)
        {
            return _valores.TryGetValue(name, out var valor) ? valor : null;
        }

        internal void SetProperty(string name, string value)
        {
            _valores[name] = value;
        }

        public IEnumeration PropertyNames()
        {
            return new Enumeracion(new List<string>(_valores.Keys));
        }

        class Enumeracion : IEnumeration
        {
            readonly List<string> _claves;
            int _pos;

            public Enumeracion(List<string> claves)
            {
                _claves = claves;
            }

            public bool HasMoreElements => _pos < _claves.Count;

            public Java.Lang.Object NextElement()
            {
                // Past the end this throws InvalidOperationException, where Java throws
                // NoSuchElementException.
                if (_pos >= _claves.Count) throw new InvalidOperationException("NoSuchElementException");
                return _claves[_pos++];
            }
        }
    }
}
