namespace Interfaces
{
    /// <summary>
    /// Items are all EnhancedCallLogsEntry or all EnhancedCallLogsExtendedEntry.
    /// </summary>
    public class EnhancedCallLogsCategory
    {
        public object[] Items;
    }
}
