/*
 * Event data tying a call id to a found name and number.
 */
using System;

namespace Interfaces
{
    public class NameFoundArgs : EventArgs
    {
        public string CallId { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    }
}
