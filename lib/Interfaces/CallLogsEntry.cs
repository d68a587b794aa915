using System;

namespace Interfaces
{
    /// <summary>
    /// One call of a call log; also the base of the enhanced entries.
    /// </summary>
    public class CallLogsEntry
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public DateTime Time { get; set; }

        protected void CopyFrom(CallLogsEntry entry)
        {
            Name = entry.Name;
            PhoneNumber = entry.PhoneNumber;
            Time = entry.Time;
        }
    }
}
