// Stand-in for UnityEngine.WWW: fetches a file:// URL (where the back-end stand-ins keep what
// they serve); any other address is unreachable, as no network is reached from here.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && File.Exists(uri.LocalPath))
                bytes = File.ReadAllBytes(uri.LocalPath);
            else
                error = "Cannot resolve destination host";
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                if (bytes != null)
                    tex.LoadImage(bytes);
                return tex;
            }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace("+", " "));
        }
    }
}
