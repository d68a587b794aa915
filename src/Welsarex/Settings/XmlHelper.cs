using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Welsarex.Settings
{
    /// <summary>
    /// Stores the public read/write properties of the subclass not marked [AttrIgnore(Ignore = true)]
    /// in SettingsFolderPath\SubGroupName\settings.xml: a settings root with one element per
    /// property holding its invariant string.
    /// </summary>
    public abstract class XmlHelper
    {
        public static string CompanyName { get; set; }
        public static string ProductName { get; set; }
        public static string SettingsFolderPath { get; set; }
        /// <summary>Provisioning XML handed over by CoreManager.</summary>
        public static string SettingsXml { get; set; }
        public static string ProvisioningUser { get; set; }
        public static string ProvisioningPwd { get; set; }
        public static bool IsFirstTime { get; set; }

        public event Action<object, bool> OnPreLoaded;
        public event Action<object, bool> OnLoaded;
        public event Action<object, bool> OnChanged;

        [AttrIgnore(Ignore = true)]
        public string SubGroupName { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsProvisioningSettingsXml { get; set; }
        public string ProvisioningFileData { get; private set; }
        public bool SettingsFilePresent { get; private set; }

        private string FolderPath => Path.Combine(SettingsFolderPath, SubGroupName);
        private string FilePath => Path.Combine(FolderPath, "settings.xml");

        /// <summary>
        /// Reads SettingsFolderPath\provisioning.xml, when present, into ProvisioningFileData.
        /// </summary>
        public void CheckFileProvisioning()
        {
            var path = Path.Combine(SettingsFolderPath, "provisioning.xml");
            ProvisioningFileData = File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// Reads the stored values, then raises OnPreLoaded; the subclass finishes with Loaded.
        /// </summary>
        public void Load(bool isCancel)
        {
            SettingsFilePresent = File.Exists(FilePath);
            IsFirstTime = !SettingsFilePresent;
            if (SettingsFilePresent)
            {
                var root = XDocument.Load(FilePath).Root;
                foreach (var pi in StoredProperties())
                {
                    var element = root.Element(pi.Name);
                    if (element != null)
                        pi.SetValue(this, TypeDescriptor.GetConverter(pi.PropertyType).ConvertFromInvariantString(element.Value));
                }
            }
            OnPreLoaded?.Invoke(this, isCancel);
        }

        protected void Loaded(bool isCancel)
        {
            OnLoaded?.Invoke(this, isCancel);
        }

        /// <summary>
        /// Writes the stored values and raises OnChanged; silent reaches the handlers as isCancel,
        /// so they skip a save made while loading.
        /// </summary>
        public void Save(bool silent)
        {
            Directory.CreateDirectory(FolderPath);
            new XElement("settings", StoredProperties().Select(pi => new XElement(pi.Name,
                TypeDescriptor.GetConverter(pi.PropertyType).ConvertToInvariantString(pi.GetValue(this))))).Save(FilePath);
            SettingsFilePresent = true;
            OnChanged?.Invoke(this, silent);
        }

        private IEnumerable<PropertyInfo> StoredProperties()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(pi => pi.GetGetMethod() != null && pi.GetSetMethod() != null
                    && !(pi.GetCustomAttribute<AttrIgnoreAttribute>()?.Ignore ?? false));
        }
    }
}
