// Stand-in for USEncoder (the Unity Shift-JIS/UTF-8 encoder library), with the project's ToEncoding.Is2Byte; built on System.Text (code page 932).
using System;
using System.Text;

namespace USEncoder
{
    public static class ToEncoding
    {
        static Encoding sjis;

        static Encoding Sjis
        {
            get
            {
                if (sjis == null)
                {
                    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                    sjis = Encoding.GetEncoding(932);
                }
                return sjis;
            }
        }

        // True when the character takes two bytes in Shift-JIS (full-width); half-width kana and ASCII take one.
        public static bool Is2Byte(char ch)
        {
            if (ch < 0x80) return false;
            if (ch >= 0xFF61 && ch <= 0xFF9F) return false;
            if (char.IsSurrogate(ch)) return true;
            return Sjis.GetByteCount(new[] { ch }) >= 2 || ch > 0xFF;
        }

        public static int ByteCount(string text)
        {
            int n = 0;
            foreach (char c in text ?? "") n += Is2Byte(c) ? 2 : 1;
            return n;
        }

        public static byte[] ToSJIS(string text) { return Sjis.GetBytes(text ?? ""); }
        public static string ToUTF8(byte[] sjisBytes) { return Sjis.GetString(sjisBytes ?? new byte[0]); }
        public static string ToUnicode(byte[] sjisBytes) { return ToUTF8(sjisBytes); }
        public static string UrlEncodeSJIS(string text) { return System.Web.HttpUtility.UrlEncode(text ?? "", Sjis); }
        public static string UrlEncodeUTF8(string text) { return Uri.EscapeDataString(text ?? ""); }
    }
}
