/*
 * Same three categories as CallLogs but typed EnhancedCallLogsCategory; all start null.
 */
namespace Interfaces
{
    public class EnhancedCallLogs
    {
        public EnhancedCallLogsCategory placed;
        public EnhancedCallLogsCategory received;
        public EnhancedCallLogsCategory missed;
    }
}
