// Stand-in for the Mapbox SDK for Unity (a renderer and tile server, not rebuilt):
// Mapbox.Unity.Location, the location providers. The device provider follows the Unity
// stand-in's Input.location (it does not start the service: the app does): each frame the
// service runs with a fix different from the last one, that fix becomes CurrentLocation and
// OnLocationUpdated is raised, from Update on the main thread.
using System;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Unity.Location
{
    /// <summary>A location fix.</summary>
    public struct Location
    {
        /// <summary>(latitude, longitude) in degrees.</summary>
        public Vector2d LatitudeLongitude;

        /// <summary>Horizontal accuracy in metres.</summary>
        public float Accuracy;
    }

    public interface ILocationProvider
    {
        /// <summary>The last fix; all zero before the first.</summary>
        Location CurrentLocation { get; }

        event Action<Location> OnLocationUpdated;
    }

    public abstract class AbstractLocationProvider : MonoBehaviour, ILocationProvider
    {
        protected Location _currentLocation;

        public Location CurrentLocation
        {
            get { return _currentLocation; }
        }

        public event Action<Location> OnLocationUpdated;

        /// <summary>Makes a fix current and tells the listeners.</summary>
        protected void SendLocation(Location location)
        {
            _currentLocation = location;
            if (OnLocationUpdated != null)
                OnLocationUpdated(location);
        }
    }

    /// <summary>The phone's GPS as a provider, read from Input.location.</summary>
    public class DeviceLocationProvider : AbstractLocationProvider
    {
        bool hasFix;
        LocationInfo lastFix;

        /// <summary>A provider made while the service runs has its fix at once; the event follows in its first Update.</summary>
        void Awake()
        {
            if (Input.location.status == LocationServiceStatus.Running)
                _currentLocation = ToLocation(Input.location.lastData);
        }

        void Update()
        {
            if (Input.location.status != LocationServiceStatus.Running)
                return;
            LocationInfo fix = Input.location.lastData;
            if (hasFix && fix.latitude == lastFix.latitude && fix.longitude == lastFix.longitude
                && fix.horizontalAccuracy == lastFix.horizontalAccuracy && fix.timestamp == lastFix.timestamp)
                return;
            hasFix = true;
            lastFix = fix;
            SendLocation(ToLocation(fix));
        }

        static Location ToLocation(LocationInfo fix)
        {
            return new Location
            {
                LatitudeLongitude = new Vector2d(fix.latitude, fix.longitude),
                Accuracy = fix.horizontalAccuracy
            };
        }
    }

    /// <summary>The scene's provider of location providers; its default is the device's GPS.</summary>
    public class LocationProviderFactory : MonoBehaviour
    {
        static LocationProviderFactory instance;
        DeviceLocationProvider deviceLocationProvider;

        /// <summary>The factory in the scene, null when there is none.</summary>
        public static LocationProviderFactory Instance
        {
            get { return instance; }
        }

        /// <summary>The device provider on the factory's object or below it (added when missing).</summary>
        public ILocationProvider DefaultLocationProvider
        {
            get
            {
                if (deviceLocationProvider == null)
                    deviceLocationProvider = GetComponentInChildren<DeviceLocationProvider>();
                if (deviceLocationProvider == null)
                    deviceLocationProvider = gameObject.AddComponent<DeviceLocationProvider>();
                return deviceLocationProvider;
            }
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
