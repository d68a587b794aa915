/*
 * Groups call log entries into placed, received and missed categories, each starting null.
 */
namespace Interfaces
{
    public class CallLogs
    {
        public CallLogsCategory placed;
        public CallLogsCategory received;
        public CallLogsCategory missed;
    }
}
