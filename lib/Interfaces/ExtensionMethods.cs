using System;
using System.Diagnostics;
using System.Xml.Linq;

namespace Interfaces
{
    public static class ExtensionMethods
    {
        public static void Log(this Exception ex, string methodName)
        {
            Trace.WriteLine(methodName + "\tError\t" + ex);
        }

        /// <summary>
        /// Marks an exception as deliberately dropped after it has been logged.
        /// </summary>
        public static void Forget(this Exception ex)
        {
        }

        public static XElement Child(this XContainer container, string name)
        {
            return container.Element(name);
        }
    }
}
