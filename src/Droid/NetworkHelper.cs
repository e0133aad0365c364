/*
 * Reports network connectivity. IsConnected checks the active network once, and StartMonitoring
 * registers a receiver for connectivity-change broadcasts that calls back only when the connected
 * state flips. The receiver returned by StartMonitoring is the handle to pass to StopMonitoring
 * with the same context.
 */
using Android.Content;
using Android.Net;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Network helper.
    /// </summary>
    public class NetworkHelper
    {
        public delegate void OnConnectionChanged(bool connected);

        /// <summary>
        /// Is the network connected or not.
        /// </summary>
        /// <returns><c>true</c>, if connected, <c>false</c> otherwise.</returns>
        /// <param name="context">Context.</param>
        public static bool IsConnected(Context context)
        {
            // Any exception is logged and reported as not connected, and a network that is still
            // connecting counts as connected.
            try
            {
                ConnectivityManager nw = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
                NetworkInfo nwInfo = nw.ActiveNetworkInfo;
                return nw.ActiveNetworkInfo != null && nw.ActiveNetworkInfo.IsConnectedOrConnecting;
            }
            catch (System.Exception e)
            {
                Debugger.E(e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Register for the network change notify.
        /// </summary>
        /// <returns>The monitoring.</returns>
        /// <param name="context">Context.</param>
        /// <param name="callback">Callback.</param>
        public static BroadcastReceiver StartMonitoring(Context context, OnConnectionChanged callback)
        {
            // Returns null if creating or registering the receiver throws, so the caller then has
            // no receiver to unregister.
            try
            {
                IntentFilter filter = new IntentFilter();
                filter.AddAction("android.net.conn.CONNECTIVITY_CHANGE");

                BroadcastReceiver receiver = new ConnectionReceiver(context, callback);
                context.RegisterReceiver(receiver, filter);

                return receiver;
            }
            catch (System.Exception e)
            {
                Debugger.E(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Stop receiving network changed notify.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="receiver">Receiver.</param>
        public static void StopMonitoring(Context context, BroadcastReceiver receiver)
        {
            context.UnregisterReceiver(receiver);
        }

        /// <summary>
        /// Broadcast receiver for the network change.
        /// </summary>
        internal class ConnectionReceiver : BroadcastReceiver
        {
            public event OnConnectionChanged ConnectionChange;

            private bool mConnected = false;

            public ConnectionReceiver(Context context, OnConnectionChanged callback)
            {
                ConnectionChange = callback;
                // Records the state at registration, so only later changes are reported.
                mConnected = IsConnected(context);
            }

            public override void OnReceive(Context context, Intent intent)
            {
                var conn = IsConnected(context);
                // Broadcasts that leave the state unchanged are ignored. For example, one received
                // while still connected fires nothing, while going from connected to disconnected
                // calls back with false.
                if (conn != mConnected)
                {
                    mConnected = conn;
                    if (ConnectionChange != null)
                        ConnectionChange(mConnected);
                }
            }
        }
    }
}
