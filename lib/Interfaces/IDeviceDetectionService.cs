/*
 * Returns one IDeviceList each for playback, recording and video devices.
 */
namespace Interfaces
{
    public interface IDeviceDetectionService
    {
        IDeviceList GetPlaybackDevicesList();
        IDeviceList GetRecordingDevicesList();
        IDeviceList GetVideoDevicesList();
    }
}
