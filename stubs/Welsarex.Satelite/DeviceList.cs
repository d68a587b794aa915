// Stands in for the phone backend: the devices of one kind the softphone can use (those Lync reported).
using System;
using System.Collections;
using System.Collections.Generic;
using Interfaces;

namespace Welsarex.Satelite
{
    internal class DeviceList : IDeviceList
    {
        private readonly List<string> _devices = new List<string>();
        private string _current;

        public event EventHandler CanSetDeviceChanged;
        public event EventHandler DeviceChanged;

        public bool CanSetDevice => _devices.Count > 0;

        public IEnumerable GetCurrentList() => _devices.ToArray();

        public string GetCurrentDevice() => _current;

        public void UseDevice(string device)
        {
            _current = device;
            DeviceChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void Add(string device)
        {
            if (device == "" || _devices.Contains(device))
                return;
            _devices.Add(device);
            CanSetDeviceChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
