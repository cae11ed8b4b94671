// Stand-in for the Xam.Plugin.Connectivity package (Plugin.Connectivity, Plugin.Connectivity.Abstractions):
// CrossConnectivity.Current reports the device's network state. The Device (or a test) sets it through
// CrossConnectivity.SetConnected / Connectivity.IsConnected; a change raises ConnectivityChanged.
using System;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Arguments of the ConnectivityChanged event.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    /// <summary>
    /// The connectivity interface of the plug-in, as far as the app calls it.
    /// </summary>
    public interface IConnectivity : IDisposable
    {
        bool IsConnected { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    /// <summary>
    /// The device's network state as the plug-in reports it.
    /// </summary>
    public class ConnectivityImplementation : IConnectivity
    {
        private bool isConnected = true;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>
        /// Whether the device has a network. Setting a new value raises ConnectivityChanged.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            set
            {
                if (isConnected == value)
                {
                    return;
                }
                isConnected = value;
                OnConnectivityChanged(value);
            }
        }

        protected virtual void OnConnectivityChanged(bool connected)
        {
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
        }

        /// <summary>
        /// The plug-in's Dispose drops its platform receiver; here it forgets nothing, so that
        /// handlers added after a Dispose (as Login does) keep working.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Entry point of the plug-in.
    /// </summary>
    public static class CrossConnectivity
    {
        private static readonly object gate = new object();
        private static ConnectivityImplementation current;
        private static bool connected = true;

        /// <summary>
        /// The current implementation; created on first use with the device's network state.
        /// </summary>
        public static IConnectivity Current
        {
            get
            {
                return Implementation;
            }
        }

        /// <summary>
        /// The device's network state (what Current.IsConnected reports). Setting it raises ConnectivityChanged
        /// on the current implementation when the state changes.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                return connected;
            }
            set
            {
                SetConnected(value);
            }
        }

        /// <summary>
        /// Sets the device's network state (used by the Device and the tests).
        /// </summary>
        public static void SetConnected(bool value)
        {
            connected = value;
            Implementation.IsConnected = value;
            Android.Net.ConnectivityManager.IsConnected = value;
        }

        /// <summary>
        /// Follows the phone's network (the Device switches it and Android broadcasts the change).
        /// </summary>
        private class NetworkReceiver : Android.Content.BroadcastReceiver
        {
            public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
            {
                SetConnected(Android.Net.ConnectivityManager.IsConnected);
            }
        }

        private static ConnectivityImplementation Implementation
        {
            get
            {
                lock (gate)
                {
                    if (current == null)
                    {
                        current = new ConnectivityImplementation();
                        connected = Android.Net.ConnectivityManager.IsConnected;
                        current.IsConnected = connected;
                        Android.App.Application.Context.RegisterReceiver(new NetworkReceiver(), new Android.Content.IntentFilter(Android.Net.ConnectivityManager.ConnectivityAction));
                    }
                    return current;
                }
            }
        }

        /// <summary>
        /// Disposes the current implementation. The handlers stay attached, as the app
        /// re-adds its handler right after and the device's network state does not change.
        /// </summary>
        public static void Dispose()
        {
            lock (gate)
            {
                current?.Dispose();
            }
        }
    }
}
