// Stand-in for the Mapbox SDK for Unity (a renderer and tile server, not rebuilt): MapboxAccess,
// the SDK's way to the Mapbox servers (access token, file source). No server is reached here;
// a Mapbox.Map.Map given it makes its tiles itself.
namespace Mapbox.Unity
{
    public sealed class MapboxAccess
    {
        static readonly MapboxAccess instance = new MapboxAccess();

        MapboxAccess()
        {
        }

        public static MapboxAccess Instance
        {
            get { return instance; }
        }
    }
}
