/*
 * Saves a fixed set of marked properties to an XML file and reads them back, through one shared
 * instance that is created and loaded on first use. Reflection picks the properties: each needs
 * ToStore and, if it carries PlatformSpecific, a platform type equal to the current one. The
 * constructor rejects any picked property whose type is not double, string, bool or List<string>.
 * Load resets every picked property, then reads each one from the element of the same name under a
 * "settings" root; Save writes them back in that shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Interfaces;

namespace Welsarex.Lync.CI.Manager.Settings
{
	class UcatlSettings
	{
	    private string path;

        /// <summary>
        /// Null until the first read of Instance, which creates and loads it under a lock.
        /// </summary>
        private static UcatlSettings instance;
	    // each property that should be stored must have the ToStore attribute
		[ToStore]
		[IsXml]
		public string CallWindowPlacement { get; set; }
		[ToStore]
		[IsXml]
		public string VideoWindowPlacement { get; set; }
		[ToStore]
		public bool VideoWindowIsDocked { get; set; }
		[ToStore]
		public double VideoWindowLeftOffset { get; set; }
		[ToStore]
		public double VideoWindowTopOffset { get; set; }
		[ToStore]
		public bool IsEnabledVideo { get; set; }
		[ToStore]
		public string OutputId { get; set; }
        [ToStore]
        public string AppVersion { get; set; }
		[ToStore]
		public List<string> LastDialedNumbers { get; set; }
        [ToStore]
        [PlatformSpecific(PlatformType = PlatformType.Ucatl)]
        [DefaultValue("True")]
        public bool ShowPickupGroupNotifications { get; set; }
        [ToStore]
        [PlatformSpecific(PlatformType = PlatformType.Ucatl)]
		[DefaultValue("True")]
		public bool ShowTeamMemberNotifications { get; set; }

		private class ToStoreAttribute : Attribute
		{
			//empty atribute to decorate properties that need to be stored
		}
		private class IsXmlAttribute : Attribute
		{
			//empty atribute to decorate properties that are stored as xml
		}
        private class PlatformSpecificAttribute : Attribute
        {
            public PlatformType PlatformType { get; set; }
        }


        /// <summary>
        /// Init runs first, so a missing or unreadable file leaves every property reset; the outer
        /// catch resets them again if reading or parsing the file fails.
        /// </summary>
        public void Load()
        {
            Init();
            try
            {
                var doc = XDocument.Parse(File.ReadAllText(path));
                // The inner try isolates each property: one that throws keeps its reset value and
                // the loop goes on to the next.
                foreach (var pi in ToStoreProperties())
                    try
                    {
                        if (pi.PropertyType == typeof(double))
                        {
                            LoadDoubleProperty(doc, pi, v => pi.SetValue(this, v));
                        }
                        else if (pi.PropertyType == typeof(string))
                        {
                            // GetXmlValue returns null for a missing element, so ToString throws
                            // and the inner catch leaves the property reset.
                            if (IsXmlString(pi))
                                pi.SetValue(this, GetXmlValue(doc, pi).ToString());
                            else
                            pi.SetValue(this, GetStringValue(doc, pi));
                        }
                        else if (pi.PropertyType == typeof(bool))
                        {
                            // True only for the exact text "True". Example: with no element,
                            // ShowTeamMemberNotifications reads its default "True" and becomes
                            // true, while a stored "true" gives false.
                            pi.SetValue(this, GetStringValue(doc, pi) == "True");
                        }
                        else if (pi.PropertyType == typeof(List<string>))
                        {
                            List<string> list = new List<string>();
                            // A missing element yields an empty list rather than null.
                            var listElement = doc.Child("settings")?.Child(pi.Name);
                            if (listElement != null)
                                foreach (var item in listElement.Descendants("item"))
                                    list.Add(item.Value);
                            pi.SetValue(this, list);
                        }
                        else
                            throw new InvalidOperationException();
                    }
                    catch
                    {
                    }
            }
            catch
            {
                Init();
            }
		    
		}
		/// <summary>
		/// The whole document is built in memory and written only at the end, so an exception while
		/// building leaves the existing file as it was; exceptions are logged, not rethrown.
		/// </summary>
		public void Save()
		{
			try
			{
				XDocument doc = new XDocument();
				XElement settings = new XElement("settings");
				foreach (var pi in ToStoreProperties())
				{
					if (pi.PropertyType == typeof(double))
					{
						// Invariant culture matches the parse in LoadDoubleProperty, so a decimal
						// point survives a locale change.
						settings.Add(ElementWithContent(pi.Name, ((double)pi.GetValue(this)).ToString(CultureInfo.InvariantCulture)));
					}
					else if (pi.PropertyType == typeof(string))
					{
                        if (IsXmlString(pi))
                        {
                            try
                            {
                                // The stored string is parsed and its root element is nested
                                // inside the property's element. If parsing fails, an empty
                                // element is written, which Load cannot read back, so that
                                // property comes back reset.
                                XDocument d = XDocument.Parse((string)pi.GetValue(this));
                                settings.Add(new XElement(pi.Name, d.Elements().First()));
                            }
                            catch
                            {
                                settings.Add(ElementWithContent(pi.Name, String.Empty));
                            }
                        }
                        else
						settings.Add(ElementWithContent(pi.Name, (string)pi.GetValue(this)));
					}
					else if (pi.PropertyType == typeof(List<string>))
					{
						XElement arrElement = new XElement(pi.Name);
						if (pi.GetValue(this) != null)
							foreach (var item in (List<string>)pi.GetValue(this))
								arrElement.Add(ElementWithContent("item", item));
						settings.Add(arrElement);
					}
					else
						settings.Add(ElementWithContent(pi.Name, pi.GetValue(this).ToString()));

				}
				doc.Add(settings);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, doc.ToString());
			}
			catch (Exception ex)
			{
				ex.Log("Save");
			}
		}

        private static Boolean IsXmlString(PropertyInfo pi)
        {
            return Attribute.IsDefined(pi, typeof(IsXmlAttribute));
        }

        /// <summary>
        /// Keeps the list most recent first, without duplicates, and at most 10 long. Example:
        /// adding C to ten numbers A to J moves C to the front and the count stays 10; adding a new
        /// K makes 11, so J is dropped.
        /// </summary>
        public void AddDialedNumber(string number)
		{
			if (LastDialedNumbers == null)
				LastDialedNumbers = new List<string>();
			LastDialedNumbers.RemoveAll(n => n == number);
			LastDialedNumbers.Insert(0, number);
			if (LastDialedNumbers.Count > 10)
				LastDialedNumbers = LastDialedNumbers.Take(10).ToList();
		}
		public string GetLastDialedNumber()
		{
			if (LastDialedNumbers == null || LastDialedNumbers.Count == 0)
				return null;
			return LastDialedNumbers[0];
		}


		/// <summary>
		/// gets a static instance from this settings
		/// </summary>
		public static UcatlSettings Instance
		{
			get
			{
				// Load runs inside the lock, so a caller that races the first access still gets a
				// fully loaded instance.
				lock (typeof(UcatlSettings))
				{
					if (instance == null)
					{
						instance = new UcatlSettings();
						instance.Load();
					}
					return instance;
				}
			}
		}

        private void LoadDoubleProperty(XDocument doc, PropertyInfo pi, Action<double> setterAction)
        {
            double val;
            // A missing or non-numeric value becomes 0.0.
            if (!Double.TryParse(GetStringValue(doc, pi), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                val = 0.0;
            setterAction(val);
        }

        private static string GetStringValue(XDocument doc, PropertyInfo pi)
        {
            var val = doc.Child("settings")?.Child(pi.Name)?.Value;
            // The DefaultValue applies only when the element is absent; an element that is present
            // but empty gives "".
            if (val == null && Attribute.IsDefined(pi, typeof(DefaultValueAttribute)))
            {
                val = ((DefaultValueAttribute)Attribute.GetCustomAttribute(pi, typeof(DefaultValueAttribute))).Value.ToString();
            }
            return val;
        }

        private static XElement GetXmlValue(XDocument doc, PropertyInfo pi)
        {
            var settingsElement = doc.Child("settings");
            if (settingsElement == null)
                return null;
            var xmlElement = settingsElement.Child(pi.Name);
            if (xmlElement == null)
                return null;
            return xmlElement.Elements().First();
        }

		private XElement ElementWithContent(string elementName, string content)
		{
			return new XElement(elementName, new XText(content == null ? "" : content ));
		}
		private void Init()
		{
			foreach (var pi in ToStoreProperties())
				pi.SetValue(this, null);
		}
		private UcatlSettings()
		{
            // The file goes in the parent directory of ApplicationDataFolder, not inside it.
            this.path = Path.Combine(Path.GetDirectoryName(Interfaces.Properties.ApplicationDataFolder), "settings.xml");
            // A property of a type Load and Save cannot handle makes the constructor throw, so
            // Instance fails on its first use.
            CheckTypes();
		}
		private void CheckTypes()
		{
			Type[] allowedTypes = new Type[] { typeof(double), typeof(string), typeof(bool), typeof(List<string>) };
			foreach (var pi in ToStoreProperties())
			{
				if (!allowedTypes.Contains(pi.PropertyType))
					throw new InvalidOperationException();
			}
		}
		private IEnumerable<PropertyInfo> ToStoreProperties()
		{
			// Both Init and CheckTypes use this filter, so a property for another platform is
			// never reset, checked, read or written.
			return GetType().GetProperties().Where(pi => HasToStore(pi) && ForThisPlatform(pi));
		}
		private bool HasToStore(PropertyInfo pi)
		{
			return Attribute.IsDefined(pi, typeof(ToStoreAttribute));
		}

        private bool ForThisPlatform(PropertyInfo pi)
        {
            if (!Attribute.IsDefined(pi, typeof(PlatformSpecificAttribute)))
                return true;
            var attrib = (PlatformSpecificAttribute)Attribute.GetCustomAttribute(pi, typeof(PlatformSpecificAttribute));
            return attrib.PlatformType == Interfaces.Properties.PlatformType;
        }
	}
}
