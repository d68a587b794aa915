// Stands in for the Lync client SDK (Microsoft.Lync.Model): an audio or video device.
namespace Microsoft.Lync.Model.Device
{
    public class Device
    {
        public Device(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
