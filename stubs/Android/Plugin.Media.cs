// Stands in for Xam.Plugin.Media (Plugin.Media, Plugin.Media.Abstractions): camera and gallery
// hand back the picture file the device console's `photo FILE` command named, once; null if none.
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    class MediaImplementation : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        /// <summary>
        /// Options are ignored here, while Xam.Plugin.Media resizes, compresses and stores the
        /// photo by them.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(FotoPendiente());

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(FotoPendiente());

        static MediaFile FotoPendiente()
        {
            string ruta = Android.Dispositivo.FotoPendiente;
            Android.Dispositivo.FotoPendiente = null;
            return ruta == null ? null : new MediaFile(ruta);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public enum PhotoSize
    {
        Medium = 1
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }
}
