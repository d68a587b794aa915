/*
 * Event data holding one settable Number string.
 */
using System;

namespace Interfaces
{
    public class CallNewFromHistoryArgs : EventArgs
    {
        public string Number { get; set; }
    }
}
