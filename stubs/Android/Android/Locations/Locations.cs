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
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        public float Accuracy { get; set; }

        public long Time { get; set; }

        public bool HasAccuracy
        {
            get { return Accuracy > 0; }
        }
    }

    public interface ILocationListener : IJavaObject, IDisposable
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras);
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }

        public Power PowerRequirement { get; set; }
    }

    public enum Accuracy
    {
        NoRequirement = 0,
        Fine = 1,
        Coarse = 2
    }

    public enum Power
    {
        NoRequirement = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }

    /// <summary>Location updates: listeners get <see cref="SetLocation"/> calls (the Device plays the GPS) on the main queue.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        internal static readonly LocationManager Instance = new LocationManager();

        private static readonly List<ILocationListener> Listeners = new List<ILocationListener>();
        private static Location last;

        public static bool Enabled { get; set; } = true;

        /// <summary>Sets the phone's location and tells the listeners.</summary>
        public static void SetLocation(double latitude, double longitude)
        {
            var location = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude, Accuracy = 5, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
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

        public IList<string> AllProviders
        {
            get { return new List<string> { GpsProvider, NetworkProvider, PassiveProvider }; }
        }

        public bool IsProviderEnabled(string provider)
        {
            return Enabled;
        }

        public IList<string> GetProviders(bool enabledOnly)
        {
            return AllProviders;
        }

        public IList<string> GetProviders(Criteria criteria, bool enabledOnly)
        {
            return AllProviders;
        }

        public string GetBestProvider(Criteria criteria, bool enabledOnly)
        {
            return GpsProvider;
        }

        public Location GetLastKnownLocation(string provider)
        {
            return last;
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
            var known = last;
            if (known != null)
            {
                MainThreadQueue.Post(() => listener.OnLocationChanged(known));
            }
        }

        public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper)
        {
            RequestLocationUpdates(provider, 0, 0, listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (Listeners)
            {
                Listeners.Remove(listener);
            }
        }
    }

    public class Address : Java.Lang.Object
    {
        public string Locality { get; set; }

        public string CountryName { get; set; }

        public string GetAddressLine(int index)
        {
            return null;
        }
    }
}
