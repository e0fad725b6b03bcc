/*
 * Device identification, emulator detection, connectivity and host-reachability checks for
 * platform-specific implementation.
 */
namespace DorraNex
{
    public interface IDeviceInfo
    {
        string GetDeviceID();

        bool IsRunningOnEmulator { get; }

        string DeviceName { get; }

        bool IsInternetOn();

        bool HostEsAlcanzable(string host);
    }
}
