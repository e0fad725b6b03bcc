/*
 * Draws a bitmap, optionally clipped to a circle, stretched into a new ARGB bitmap of the
 * requested size, from either a Bitmap or a Base64 string.
 */
using Android.Graphics;
using System;
using System.Linq;

namespace BraviRia.Helpers
{
    public class Images
    {
        public Bitmap GetRoundedShape(Bitmap scaleBitmapImage, int targetWidth, int targetHeight)
        {
            Bitmap targetBitmap = Bitmap.CreateBitmap(targetWidth, targetHeight, Bitmap.Config.Argb8888);

            Canvas canvas = new Canvas(targetBitmap);
            Path path = new Path();
            // The circle is centred on the target and its radius is half the smaller side. For
            // 100x80, the centre is (49.5, 39.5) and the radius is 40.
            path.AddCircle(((float)targetWidth - 1) / 2, ((float)targetHeight - 1) / 2, (Math.Min(((float)targetWidth), ((float)targetHeight)) / 2), Path.Direction.Ccw);

            canvas.ClipPath(path);
            Bitmap sourceBitmap = scaleBitmapImage;
            // The whole source rectangle is scaled into the whole target rectangle, so a source
            // with a different aspect ratio is stretched.
            canvas.DrawBitmap(sourceBitmap,
                new Rect(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                new Rect(0, 0, targetWidth, targetHeight), null);
            return targetBitmap;
        }

        public static Bitmap GetBitmapFromString(string image, int targetWidth, int targetHeight, bool rounded)
        {
            // Invalid Base64 throws FormatException here. Bytes that are not a decodable image
            // make DecodeByteArray return null.
            byte[] decodedString = Convert.FromBase64String(image);
            Bitmap decodedByte = BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length);

            var targetBitmap = Bitmap.CreateBitmap(targetWidth, targetHeight, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(targetBitmap);
            // Without rounding, the decoded image fills the full rectangle.
            if (rounded)
            {
                Path path = new Path();
                path.AddCircle(((float)targetWidth - 1) / 2, ((float)targetHeight - 1) / 2, (Math.Min(((float)targetWidth), ((float)targetHeight)) / 2), Path.Direction.Ccw);
                canvas.ClipPath(path);
            }

            Bitmap sourceBitmap = decodedByte;
            canvas.DrawBitmap(sourceBitmap,
                new Rect(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                new Rect(0, 0, targetWidth, targetHeight), null);

            return targetBitmap;
        }
    }
}
