// Stands in for the phone backend: what the program hands it at load.
using System;
using Interfaces;

namespace Welsarex.Satelite
{
    public class ProxyConfiguration
    {
        public ISkypeServices SkypeServices { get; set; }
        public Action ShowVoicemailGui { get; set; }
    }
}
