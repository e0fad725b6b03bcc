/*
 * Wraps any .NET value in a Java.Lang.Object so it can pass through Android APIs that take Java
 * objects, and unwraps it later. ToNetObject accepts only JavaHolder instances made by
 * ToJavaObject. It disposes the wrapper after reading it, so each wrapper is meant to be unwrapped
 * once.
 */
using System;
using Android.Runtime;
using Android.Widget;

namespace BraviRia.Adapters
{
    public static class ObjectExtensions
    {
        public static TObject ToNetObject<TObject>(this Java.Lang.Object value)
        {
            if (value == null)
                return default(TObject);

            if (!(value is JavaHolder))
                throw new InvalidOperationException("Unable to convert to .NET object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");

            try
            {
                return (TObject)((JavaHolder)value).Instance;
            }
            finally
            {
                // Dispose runs even when the cast throws InvalidCastException.
                value.Dispose();
            }
        }

        public static Java.Lang.Object ToJavaObject<TObject>(this TObject value)
        {
            // Null references map to null, but value types are always wrapped, so ToJavaObject(0)
            // still returns a holder.
            if (object.Equals(value, default(TObject)) && !typeof(TObject).IsValueType)
                return null;

            return new JavaHolder(value);
        }
    }

    public class JavaHolder : Java.Lang.Object
    {
        public readonly object Instance;

        public JavaHolder(object instance)
        {
            Instance = instance;
        }
    }
}
