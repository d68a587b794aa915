// Stands in for the Lync client SDK (Microsoft.Lync.Model): the devices the client uses; null when there is none.
namespace Microsoft.Lync.Model.Device
{
    public class DeviceManager
    {
        public Device ActiveAudioDevice { get; set; }
        public Device ActiveVideoDevice { get; set; }
    }
}
