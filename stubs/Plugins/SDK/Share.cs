// Stand-in for the native share plugin (Share.Image / Share.Text): records the last shared item and reports success.
public static class Share
{
    public static string LastPath { get; private set; }
    public static string LastText { get; private set; }
    public static string LastMimeType { get; private set; }
    public static int Count { get; private set; }

    public static bool Image(string path, string text, string mimeType)
    {
        LastPath = path;
        LastText = text;
        LastMimeType = mimeType;
        Count++;
        UnityEngine.Debug.Log("[Share] image " + path);
        return true;
    }

    public static bool Text(string text)
    {
        LastPath = null;
        LastText = text;
        LastMimeType = "text/plain";
        Count++;
        UnityEngine.Debug.Log("[Share] text " + text);
        return true;
    }

    public static void Reset() { LastPath = null; LastText = null; LastMimeType = null; Count = 0; }
}
