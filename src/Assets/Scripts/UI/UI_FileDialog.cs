/*
 * Both methods ignore their arguments and always return an empty string.
 */
namespace UI
{
    public static class FileDialog
    {
        public static string Open(string fileFilter = "")
        {
            return string.Empty;
        }

        public static string Save(string desc = "", string initialDirectory = "")
        {
            return string.Empty;
        }
    }
}
