// Stands in for Android.Graphics and Android.Graphics.Drawables (Mono.Android): a bitmap is its
// size (read from a PNG or JPEG header, else 1x1); drawing does nothing.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height);
        }

        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config();
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var datos = new byte[length];
            Array.Copy(data, offset, datos, 0, length);
            // Data that is neither PNG nor JPEG gives a 1x1 bitmap here, where Android returns
            // null.
            int ancho = 1, alto = 1;
            if (length >= 24 && datos[0] == 0x89 && datos[1] == 'P' && datos[2] == 'N' && datos[3] == 'G')
            {
                ancho = Entero(datos, 16, 4);
                alto = Entero(datos, 20, 4);
            }
            else if (length >= 4 && datos[0] == 0xFF && datos[1] == 0xD8)
            {
                // Walks the JPEG segments up to the start-of-frame marker that carries the size.
                for (int i = 2; i + 9 < length && datos[i] == 0xFF; i += 2 + Entero(datos, i + 2, 2))
                {
                    byte marca = datos[i + 1];
                    if (marca >= 0xC0 && marca <= 0xCF && marca != 0xC4 && marca != 0xC8 && marca != 0xCC)
                    {
                        alto = Entero(datos, i + 5, 2);
                        ancho = Entero(datos, i + 7, 2);
                        break;
                    }
                }
            }
            return new Bitmap(ancho, alto);
        }

        static int Entero(byte[] datos, int inicio, int bytes)
        {
            int valor = 0;
            for (int i = 0; i < bytes; i++) valor = (valor << 8) | datos[inicio + i];
            return valor;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is drawn, and ClipPath always reports a non-empty clip.
        /// </summary>
        public Canvas(Bitmap bitmap) { }

        public bool ClipPath(Path path)
        {
            return true;
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
    }

    public class Paint : Java.Lang.Object
    {
    }

    [Flags]
    public enum PaintFlags
    {
        UnderlineText = 8
    }

    public class Path : Java.Lang.Object
    {
        public void AddCircle(float x, float y, float radius, Direction dir) { }

        public sealed class Direction : Java.Lang.Object
        {
            public static Direction Ccw { get; } = new Direction();
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom) { }
    }

    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color DarkGreen => new Color(unchecked((int)0xFF006400));
        public static Color DimGray => new Color(unchecked((int)0xFF696969));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0);

        /// <summary>"#RRGGBB" or "#AARRGGBB", as the app passes them.</summary>
        public static Color ParseColor(string colorString)
        {
            // Color names, which Android also accepts, throw here.
            if (colorString == null || colorString.Length != 7 && colorString.Length != 9 || colorString[0] != '#'
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint valor))
                throw new ArgumentException("Unknown color");
            if (colorString.Length == 7) valor |= 0xFF000000;
            return new Color(unchecked((int)valor));
        }

        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}
