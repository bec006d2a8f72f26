// Stand-in for the vector tile service the map game's 3D map calls (vector.mapzen.com, a tile
// server that is gone): /osm/{layers}/{z}/{x}/{y}.json answers the tile's GeoJSON layers (an
// object of layer name to FeatureCollection) from the file z/x/y.json in the folder the host
// names with --tiles, keeping the layers asked for. A tile with no file fails as an unreachable
// host does.
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

public static class VectorTileServer
{
    public const string Host = "vector.mapzen.com";

    public static void Register(string folder)
    {
        WebHosts.Register(Host, request => Answer(folder, request));
    }

    static WebResponse Answer(string folder, WebRequest request)
    {
        string[] parts = request.Uri.AbsolutePath.Trim('/').Split('/');
        string file = folder != null && parts.Length == 5 && parts[0] == "osm" ? Path.Combine(folder, parts[2], parts[3], parts[4]) : null;
        if (file == null || !File.Exists(file))
            throw new WebException("No such host is known. (" + Host + ")", WebExceptionStatus.NameResolutionFailure);
        JObject tile = JObject.Parse(File.ReadAllText(file));
        string[] layers = parts[1].Split(',');
        foreach (string layer in tile.Properties().Select(p => p.Name).Where(name => !layers.Contains(name)).ToList())
            tile.Remove(layer);
        return new WebResponse { Body = tile.ToString(Newtonsoft.Json.Formatting.None) };
    }
}
