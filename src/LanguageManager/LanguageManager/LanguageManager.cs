/*
 * Holds a process-wide language code, "A" by default and write-only from outside, and forwards
 * text lookups to an external language manager, using that code when the caller omits one.
 */
namespace EvviLin
{
    public class LanguageManager
    {
        public static string Language
        {
            set
            {
                _LanguageID = value;
            }
        }

        public static string GetLanguage(string moduleID, string id, string languageID)
        {
            return Torvoza.Eip.LanguageManager.GetLanguage(moduleID, id, languageID);
        }

        public static string GetLanguage(string moduleID, string id)
        {
            return GetLanguage(moduleID, id, _LanguageID);
        }

        private static string _LanguageID = "A";
    }
}
