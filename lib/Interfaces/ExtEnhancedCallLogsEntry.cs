/*
 * An EnhancedCallLogsEntry plus a Category string; the two-argument constructor hands the entry to
 * CopyFrom, then sets the category.
 */
namespace Interfaces
{
    public class ExtEnhancedCallLogsEntry : EnhancedCallLogsEntry
    {
        public string Category { get; set; }

        public ExtEnhancedCallLogsEntry()
        {
        }

        public ExtEnhancedCallLogsEntry(EnhancedCallLogsEntry entry, string category)
        {
            CopyFrom(entry);
            Category = category;
        }
    }
}
