/*
 * Before Start and after Dispose, messages are dropped, not buffered; Start can enable logging
 * again after Dispose.
 */
using System;
using System.Diagnostics;
using Interfaces;

namespace Welsarex.Log
{
    /// <summary>
    /// Information log of the program, written through Trace between Start and Dispose.
    /// </summary>
    public static class DebugHelper
    {
        private static bool _started;

        public static void Start()
        {
            _started = true;
        }

        public static void AddInformation(object sender, DateTime time, DIRECTION direction, string message, string details = null)
        {
            if (_started)
            {
                // Fields are tab-separated in the order time, direction, message, details; a null
                // details leaves the line ending in a tab.
                Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}", time, direction, message, details));
            }
        }

        public static void Dispose()
        {
            _started = false;
        }
    }
}
