// Stands in for Android.Content.Res (Mono.Android): the app's colours from res/values/colors.xml; a text's
// colour list, which the app only passes back (nothing is drawn).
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

    public class ColorStateList : Java.Lang.Object { }
}
