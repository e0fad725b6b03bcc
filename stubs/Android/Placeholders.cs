// Stands in for Mono.Android/AndroidX namespaces the app imports but takes no type from: one empty
// type each, so that the usings resolve.
namespace Android.Database { public sealed class DatabaseUtils { } }
namespace Android.Hardware { public sealed class SensorManager { } }
namespace Android.Hardware.Display { public sealed class DisplayManager { } }
namespace Android.Media.Session { public sealed class MediaSession { } }
namespace Android.Views.Animations { public sealed class AnimationUtils { } }
namespace AndroidX.RecyclerView.Widget { public sealed class RecyclerView { } }
namespace Java.Interop { public sealed class JniEnvironment { } }
namespace Java.Text { public sealed class Normalizer { } }
namespace Javax.Security.Auth { public sealed class AuthPermission { } }
