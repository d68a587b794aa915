using System;

namespace Welsarex.Settings
{
    /// <summary>
    /// With Ignore = true, XmlHelper neither stores nor loads the property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttrIgnoreAttribute : Attribute
    {
        public bool Ignore { get; set; }
    }
}
