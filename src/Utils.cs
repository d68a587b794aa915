using System;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace Welsarex.Lync.CI.Manager
{
    /// <summary>
    /// Dispatcher and serialization helpers shared by the program.
    /// </summary>
    public static class Utils
    {
        public static string CompanyName { get; set; }
        public static string ProductName { get; set; }

        public static void AppQueue(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        public static void AppWait(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }

        public static void Queue(this DispatcherObject owner, Action action)
        {
            owner.Dispatcher.BeginInvoke(action);
        }

        public static T Deserialize<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text);
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Copies a setting into the provisioning object. An IsReadOnly* flag is true with
        /// forceReadOnly, else taken from oldProvisioning when given, else from source.
        /// </summary>
        public static void CopyPropertyToProvisioning(object provisioning, string propertyName, object source, bool forceReadOnly, object oldProvisioning)
        {
            if (propertyName.StartsWith("IsReadOnly"))
                SetValue(provisioning, propertyName, forceReadOnly || (bool)GetValue(oldProvisioning ?? source, propertyName));
            else
                SetValue(provisioning, propertyName, GetValue(source, propertyName));
        }

        /// <summary>
        /// Copies the IsReadOnly flag of a setting (false with forceReadWrite) to target, and the
        /// value too on a first load or when the setting is read-only; otherwise the user's value stays.
        /// </summary>
        public static void CopyPropertyFromProvisioning(object target, string propertyName, object provisioning, bool firstTime, bool forceReadWrite)
        {
            var readOnly = !forceReadWrite && (bool)GetValue(provisioning, "IsReadOnly" + propertyName);
            SetValue(target, "IsReadOnly" + propertyName, readOnly);
            if (firstTime || readOnly)
                SetValue(target, propertyName, GetValue(provisioning, propertyName));
        }

        private static object GetValue(object owner, string propertyName)
        {
            return owner.GetType().GetProperty(propertyName).GetValue(owner);
        }

        private static void SetValue(object owner, string propertyName, object value)
        {
            owner.GetType().GetProperty(propertyName).SetValue(owner, value);
        }
    }
}
