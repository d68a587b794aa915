using System;
using System.Configuration;
using System.IO;

namespace Interfaces
{
    /// <summary>
    /// The program's identity, read from the appSettings of its App.config (keys CompanyName,
    /// ProductName, PlatformType).
    /// </summary>
    public static class Properties
    {
        public static string CompanyName => ConfigurationManager.AppSettings["CompanyName"] ?? "Welsarex";

        public static string ProductName => ConfigurationManager.AppSettings["ProductName"] ?? "Lync CI Manager";

        public static PlatformType PlatformType =>
            Enum.TryParse(ConfigurationManager.AppSettings["PlatformType"], out PlatformType type) ? type : PlatformType.Ucatl;

        /// <summary>
        /// %APPDATA%\CompanyName\ProductName\, ending with a separator.
        /// </summary>
        public static string ApplicationDataFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyName, ProductName) + Path.DirectorySeparatorChar;
    }
}
