// Stand-in for Java.Lang.Object and the Boolean/String wrappers (Mono.Android): plain .NET objects.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Empty here; in Mono.Android, Dispose releases the Java peer.
        /// </summary>
        public void Dispose() { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static implicit operator Object(bool value) => new Boolean(value);

        public static explicit operator string(Object value) => value?.ToString();

        public static explicit operator bool(Object value) => ((Boolean)value).BooleanValue();
    }

    public sealed class Boolean : Object
    {
        readonly bool _valor;

        public Boolean(bool value) { _valor = value; }

        public bool BooleanValue() => _valor;

        public override string ToString() => _valor ? "true" : "false";
    }

    public sealed class String : Object
    {
        readonly string _valor;

        public String(string value) { _valor = value; }

        public override string ToString() => _valor;
    }
}
