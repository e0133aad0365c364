/*
 * Per-provider queue that holds analytics events in memory and sends them on background tasks.
 * When the application is suspended, it writes any unsent events to a binary file in the temp
 * folder. The constructor loads and deletes any saved file, hooks the suspend handler, registers
 * Next as the provider's flush callback and starts sending. Each send takes the oldest event; if
 * the provider refuses it or throws, the event goes back to the front and sending stops until Next
 * runs again, which keeps the order. All access to the list goes through the _pool lock.
 */
using System;
using Dalvinia.Utils;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using Xamarin;

namespace Dalvinia.Analytics
{
    internal class EventPool
    {
        public AnalyticsProvider Provider { get; protected set; }

        public string Name {
            // Example: a provider class named FooProvider gives the name "FooProviderEventPool"
            // and the file FooProviderEventPool.bin in the temp directory.
            get { return String.Format ("{0}EventPool", Provider.GetType ().Name); }
        }

        public string FilePath {
            get { return Path.Combine (Path.GetTempPath (), String.Format ("{0}.bin", Name)); }
        }

        private List<Event> _events;

        private object _pool = new object();

        public EventPool (AnalyticsProvider provider) {
            if (provider == null)
                throw new ArgumentNullException ("provider");

            Provider = provider;
            // Lets the provider restart sending itself, since a refused event otherwise waits
            // until the next Queue or Next call.
            Provider.FlushEventPool = () => Next ();

            // Must run before the first Next, because it creates _events; after this the list is
            // never null.
            Deserialize ();
			Dalvinia.ApplicationSuspended += () => Serialize();
            Next ();
        }

        public void Queue (Event analyticsEvent) {
            lock (_pool) {
                // Events whose type is not serializable are dropped without notice, so Serialize
                // can write everything left in the list.
                if (analyticsEvent.GetType ().IsSerializable) {
                    _events.Add (analyticsEvent);
                }
            }

            Next ();
        }

        public void Requeue (Event analyticsEvent) {
            lock (_pool) {
                if (analyticsEvent.GetType ().IsSerializable) {
                    // The event goes to the front so that a retried event is sent before any later
                    // ones; this method does not start a new send.
                    _events.Insert (0, analyticsEvent);
                }
            }
        }

        /// <summary>
        /// Returns the oldest event and removes it, or null when the queue is empty or removal
        /// fails; null ends the send chain.
        /// </summary>
        private Event Dequeue() {
            try {
                lock (_pool) {
                    if (_events.Count > 0) {
                        Event sendable = _events [0];
                        _events.RemoveAt (0);
                        return sendable;
                    }
                    else {
                        return null;
                    }
                }
            }
            catch (Exception e) {
                Insights.Report (e, Insights.Severity.Warning);
                Log.WriteLine(Log.Layer.BL, "{0}: Failed to dequeue analyticsEvent: {1}", Name, e);
                return null;
            }
        }

        /// <summary>
        /// Returns at once; the task takes the pool lock, so at most one send chain runs for a pool
        /// at a time.
        /// </summary>
        public void Next() {
            // Send event on a non-UI thread
            Task.Run (() => {
                lock (_pool) {
                    SendNext ();
                }
            });
        }

        /// <summary>
        /// Sends events one after another by calling itself after each success, so one call drains
        /// the queue until it is empty or the provider refuses. A refused or failing event is put
        /// back at the front and the chain stops without a retry.
        /// </summary>
        private void SendNext() {
            lock (_pool) {
                Event sendable = Dequeue();

                if (sendable != null) {
                    try {
                        if (Provider.CanSendEvent (sendable)) {
                            Provider.Send (sendable);

                            Log.WriteLine (Log.Layer.BL, "{0}: Sent {1}(title: '{2}', label: '{3}')", Name, sendable.GetType ().Name, sendable.Title, sendable.Label);

                            SendNext ();
                        }
                        else {
                            Requeue (sendable);
                        }
                    }
                    catch (Exception e) {
                        Requeue (sendable);
                        Insights.Report (e, Insights.Severity.Warning);
                    }
                }
            }
        }

        private void Serialize () {
            lock (_pool) {
                // An empty pool deletes any old file, so stale events are not reloaded on the next
                // start.
                if (_events.Count > 0) {
                    try {
                        IFormatter formatter = new BinaryFormatter ();
                        using (Stream stream = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
                            formatter.Serialize (stream, _events);

                        Log.WriteLine (Log.Layer.BL, "{0}: Serialized to file: {1}", Name, FilePath);
                    }
                    catch (Exception e) {
                        Log.WriteLine (Log.Layer.BL, Log.Type.Exceptions, "{0}: Error during serialization: {1}", Name, e);
                    }
                }
                else {
                    if (File.Exists (FilePath))
                        File.Delete (FilePath);
                }
            }
        }

        private void Deserialize () {
            lock (_pool) {
                List<Event> events = null;

                if (File.Exists (FilePath)) {
                    try {
                        IFormatter formatter = new BinaryFormatter ();
                        // The binder limits which types the file may produce.
                        formatter.Binder = new EventBinder ();
                        using (Stream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                            events = (List<Event>) formatter.Deserialize (stream);

                        // The file is deleted only after a successful read, so events are not
                        // loaded twice; if reading throws, the file stays and the pool starts
                        // empty.
                        File.Delete (FilePath);

                        Log.WriteLine (Log.Layer.BL, "{0}: Deserialized from file: {1}", Name, FilePath);
                    }
                    catch (Exception e) {
                        Log.WriteLine (Log.Layer.BL, Log.Type.Exceptions, "{0}: Error during deserialization: {1}", Name, e);
                    }
                }

                if (events == null)
                    events = new List<Event> ();

                _events = events;
            }
        }

        /// <summary>
        /// Accepts a type only if it resolves and belongs to Event's assembly or the core library
        /// assembly; any other type throws SerializationException, which Deserialize catches and
        /// logs.
        /// </summary>
        private sealed class EventBinder : SerializationBinder
        {
            public override Type BindToType (string assemblyName, string typeName) {
                Type type = Type.GetType (String.Format ("{0}, {1}", typeName, assemblyName), false);

                if (type == null || (type.Assembly != typeof (Event).Assembly && type.Assembly != typeof (object).Assembly))
                    throw new SerializationException (String.Format ("Type not allowed: {0}", typeName));

                return type;
            }
        }
    }
}
