// Stand-in for UnityEngine.WWW: fetches a file:// URL (where the back-end stand-ins keep what
// they serve) or asks the in-process server an http(s) URL's host names (WebHosts); any other
// address is unreachable, as no network is reached from here.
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
            else if (uri != null && (uri.Scheme == "http" || uri.Scheme == "https"))
                Ask(new WebRequest { Method = "GET", Uri = uri });
            else
                error = "Cannot resolve destination host";
        }

        void Ask(WebRequest request)
        {
            try
            {
                WebResponse response = WebHosts.Send(request);
                bytes = System.Text.Encoding.UTF8.GetBytes(response.Body);
                if (response.StatusCode >= 400)
                    error = response.StatusCode + " " + ((System.Net.HttpStatusCode)response.StatusCode);
            }
            catch (System.Net.WebException)
            {
                error = "Cannot resolve destination host";
            }
        }

        public string text
        {
            get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); }
        }

        public override bool keepWaiting
        {
            // This is always false because the constructor has already fetched or failed before
            // returning, while Unity's WWW keeps waiting until its download is done.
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
