using System.Collections.Generic;

namespace Welsarex.Language
{
    /// <summary>
    /// English only: every caller passes its text in English, so that text is the translation.
    /// </summary>
    public static class LangManager
    {
        public static string LangCode { get; private set; } = "en";

        public static string GetValue(string key, string text)
        {
            return text;
        }

        public static Dictionary<string, string> GetLangCodeList()
        {
            return new Dictionary<string, string> { { "en", "English" } };
        }

        public static void SetLangCode(string langCode)
        {
            LangCode = langCode;
        }
    }
}
