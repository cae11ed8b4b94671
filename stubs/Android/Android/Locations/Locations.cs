// Stand-in for Android (Mono.Android): Android.Locations (the phone's location, set by the Device).
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public class Location : Java.Lang.Object
    {
        /// <summary>
        /// The provider is dropped here, unlike Android, which stores it for later reads.
        /// </summary>
        public Location(string provider)
        {
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public interface ILocationListener : IJavaObject, IDisposable
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras);
    }

    /// <summary>Location updates: listeners get <see cref="SetLocation"/> calls (the Device plays the GPS) on the main queue.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Instance = new LocationManager();

        private static readonly List<ILocationListener> Listeners = new List<ILocationListener>();
        private static Location last;

        /// <summary>Sets the phone's location and tells the listeners.</summary>
        public static void SetLocation(double latitude, double longitude)
        {
            var location = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude };
            last = location;
            ILocationListener[] copy;
            lock (Listeners)
            {
                copy = Listeners.ToArray();
            }
            foreach (var listener in copy)
            {
                MainThreadQueue.Post(() => listener.OnLocationChanged(location));
            }
        }

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (Listeners)
            {
                if (!Listeners.Contains(listener))
                {
                    Listeners.Add(listener);
                }
            }
            // A new listener gets the last location at once here, which Android does not do. The
            // provider, time and distance arguments are ignored.
            var known = last;
            if (known != null)
            {
                MainThreadQueue.Post(() => listener.OnLocationChanged(known));
            }
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (Listeners)
            {
                Listeners.Remove(listener);
            }
        }
    }
}
