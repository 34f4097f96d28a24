/*
 * Values and checks that the whole library shares.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public static class ELOIXGlobals
    {
        /// <summary>Memo prefixes that mark a node as a dynamic register instructor.</summary>
        public static string[] DynRegInstructors = new string[] { "GENERATOR2 DYNREG", "DYNREG" };
    }

    public static class ELOGlobal
    {
        /// <summary>True when the text is a language code such as "de" or "en-US".</summary>
        public static bool IsLangCode(string text)
        {
            if (string.IsNullOrEmpty(text) || !Regex.IsMatch(text, "^[a-zA-Z]{2}([-_][a-zA-Z]{2})?$")) return false;
            try
            {
                return !CultureInfo.GetCultureInfo(text.Replace('_', '-')).EnglishName.StartsWith("Unknown");
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }
    }

    public class ELOIXCacheEntry
    {
    }
}
