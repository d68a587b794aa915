/*
 * Starts a named thread at once; a background thread does not keep the process running after the
 * foreground threads end.
 */
using System.Threading;

namespace Interfaces
{
    public static class ThreadUtils
    {
        public static void StartBackgroundThread(ThreadStart start, string name, bool isBackground)
        {
            new Thread(start) { Name = name, IsBackground = isBackground }.Start();
        }
    }
}
