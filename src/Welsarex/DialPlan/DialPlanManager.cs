using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Welsarex.DialPlan
{
    /// <summary>
    /// Dial-plan rules kept in one file as an XmlSerializer List&lt;DialPlanRule&gt; (root ArrayOfDialPlanRule).
    /// </summary>
    public class DialPlanManager : INotifyPropertyChanged
    {
        public enum Purpose
        {
            NORMALIZATION,
            Call,
            UIConfAccessCode,
            Search
        }

        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(List<DialPlanRule>));
        private readonly string _rulesFilePath;
        private readonly bool _localOnly;

        /// <summary>Receives the number, the purpose and a line describing each conversion.</summary>
        public static Action<string, Purpose, string> ConversionLogger { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public List<DialPlanRule> DialRules { get; private set; } = new List<DialPlanRule>();
        public bool IsReadOnly { get; set; }
        /// <summary>Provisioned rules replace the local ones unless the manager is local only.</summary>
        public bool UseProvisioning => !_localOnly;

        public DialPlanManager(string rulesFilePath, bool localOnly)
        {
            _rulesFilePath = rulesFilePath;
            _localOnly = localOnly;
            if (File.Exists(rulesFilePath))
            {
                using (var reader = File.OpenText(rulesFilePath))
                {
                    DialRules = (List<DialPlanRule>)_serializer.Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// Replaces the rules with those of an ArrayOfDialPlanRule element and keeps them in the file.
        /// </summary>
        public void LoadFromXml(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                DialRules = (List<DialPlanRule>)_serializer.Deserialize(reader);
            }
            SaveToFile();
        }

        public void SaveToFile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_rulesFilePath));
            using (var writer = File.Create(_rulesFilePath))
            {
                _serializer.Serialize(writer, DialRules);
            }
        }

        /// <summary>
        /// Applies, in order, each rule of the purpose whose pattern matches the number so far.
        /// </summary>
        public string ConvertRules(string number, Purpose purpose)
        {
            foreach (var rule in DialRules.Where(r => r.Purpose == purpose))
            {
                if (!Regex.IsMatch(number, rule.Pattern))
                    continue;
                var converted = Regex.Replace(number, rule.Pattern, rule.Replacement);
                ConversionLogger?.Invoke(number, purpose, string.Format("'{0}' -> '{1}' by '{2}'", number, converted, rule.Pattern));
                number = converted;
            }
            return number;
        }

        public void RaisePropertyChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
