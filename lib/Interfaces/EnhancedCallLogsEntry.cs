/*
 * Adds no members to CallLogsEntry; it differs only in type.
 */
namespace Interfaces
{
    public class EnhancedCallLogsEntry : CallLogsEntry
    {
    }
}
