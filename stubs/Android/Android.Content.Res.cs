// Stands in for Android.Content.Res (Mono.Android): the app's colours from res/values/colors.xml.
using Android.Graphics;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instancia = new Resources();

        public Color GetColor(int id)
        {
            return Color.ParseColor(Dispositivo.Recursos.ColorHex(id));
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        ColorStateList(Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color)
        {
            return new ColorStateList(color);
        }
    }
}
