/*
 * An EnhancedCallLogsExtendedEntry plus a Category string; the two-argument constructor hands the
 * entry to CopyFrom before setting the category, while the empty one sets nothing.
 */
namespace Interfaces
{
    public class ExtEnhancedCallLogsExtendedEntry : EnhancedCallLogsExtendedEntry
    {
        public string Category { get; set; }

        public ExtEnhancedCallLogsExtendedEntry()
        {
        }

        public ExtEnhancedCallLogsExtendedEntry(EnhancedCallLogsExtendedEntry entry, string category)
        {
            CopyFrom(entry);
            Category = category;
        }
    }
}
