// The network of the stand-ins: a request's host picks the in-process server that answers it
// (the back ends' stand-ins register by host name); any other host is unreachable, as no real
// network is reached from here; with the phone's internet off, none is. Cookies a server sets
// are kept per host and sent back, as an HTTP client's cookie jar does.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

public class WebRequest
{
    public string Method;
    public Uri Uri;
    public Dictionary<string, string> Headers = new Dictionary<string, string>();
    public Dictionary<string, string> Fields = new Dictionary<string, string>();
    public Dictionary<string, string> Cookies = new Dictionary<string, string>();
}

public class WebResponse
{
    public int StatusCode = 200;
    public string Body = "";
    public Dictionary<string, string> SetCookies = new Dictionary<string, string>();
}

public static class WebHosts
{
    static readonly Dictionary<string, Func<WebRequest, WebResponse>> servers = new Dictionary<string, Func<WebRequest, WebResponse>>();
    static readonly Dictionary<string, Dictionary<string, string>> jars = new Dictionary<string, Dictionary<string, string>>();
    static int resets = -1;

    public static void Register(string host, Func<WebRequest, WebResponse> server)
    {
        servers[host] = server;
    }

    /// <summary>
    /// The server's answer; throws as an unreachable host does when no server has the host, or
    /// when the phone's internet is off. Another client (not the phone) keeps no cookies.
    /// </summary>
    public static WebResponse Send(WebRequest request, bool otherClient = false)
    {
        if (resets != UnityEngine.Engine.Resets)
        {
            jars.Clear();
            resets = UnityEngine.Engine.Resets;
        }
        Func<WebRequest, WebResponse> server;
        if (!otherClient && UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
            throw new WebException("Network is unreachable", WebExceptionStatus.ConnectFailure);
        if (!servers.TryGetValue(request.Uri.Host, out server))
            throw new WebException("No such host is known. (" + request.Uri.Host + ")", WebExceptionStatus.NameResolutionFailure);
        if (otherClient)
            return server(request);
        Dictionary<string, string> jar;
        if (!jars.TryGetValue(request.Uri.Host, out jar))
            jars[request.Uri.Host] = jar = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> cookie in jar)
            request.Cookies[cookie.Key] = cookie.Value;
        WebResponse response = server(request);
        foreach (KeyValuePair<string, string> cookie in response.SetCookies)
        {
            if (cookie.Value == null)
                jar.Remove(cookie.Key);
            else
                jar[cookie.Key] = cookie.Value;
        }
        return response;
    }
}
