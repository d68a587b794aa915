using System;
using System.Collections;

namespace Interfaces
{
    /// <summary>
    /// Devices of one kind, by name; the current one is used by the line.
    /// </summary>
    public interface IDeviceList
    {
        event EventHandler CanSetDeviceChanged;
        event EventHandler DeviceChanged;

        bool CanSetDevice { get; }

        IEnumerable GetCurrentList();
        string GetCurrentDevice();
        void UseDevice(string device);
    }
}
