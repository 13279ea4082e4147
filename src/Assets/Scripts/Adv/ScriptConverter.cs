/*
 * Conversion entry points that, as written, set chapterCode to an empty string and return an empty
 * string or null.
 */
namespace Adv
{
    public static class ScriptConverter
    {
        public static string XlsToCsv(string path, string sheetName, out string chapterCode)
        {
            chapterCode = string.Empty;
            return string.Empty;
        }

        public static ScriptData XlsToScript(string path, string sheetName, out string chapterCode)
        {
            chapterCode = string.Empty;
            return null;
        }
	}
}
