// Stands in for the phone backend: the softphone's playback, recording and video devices.
using Interfaces;

namespace Welsarex.Satelite
{
    internal class DeviceDetectionService : IDeviceDetectionService
    {
        public readonly DeviceList Playback = new DeviceList();
        public readonly DeviceList Recording = new DeviceList();
        public readonly DeviceList Video = new DeviceList();

        public IDeviceList GetPlaybackDevicesList() => Playback;
        public IDeviceList GetRecordingDevicesList() => Recording;
        public IDeviceList GetVideoDevicesList() => Video;
    }
}
