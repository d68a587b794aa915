/*
 * One category of call logs; its entries array starts null.
 */
namespace Interfaces
{
    public class CallLogsCategory
    {
        public CallLogsEntry[] callLogsEntry;
    }
}
