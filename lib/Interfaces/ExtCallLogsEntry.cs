namespace Interfaces
{
    /// <summary>
    /// A call log entry with its category label (placed, received, missed), as sent through the pipe.
    /// </summary>
    public class ExtCallLogsEntry : CallLogsEntry
    {
        public string Category { get; set; }

        public ExtCallLogsEntry()
        {
        }

        public ExtCallLogsEntry(CallLogsEntry entry, string category)
        {
            CopyFrom(entry);
            Category = category;
        }
    }
}
