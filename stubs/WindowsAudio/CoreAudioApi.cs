// Stand-in for NAudio.Wasapi's device list (NAudio.CoreAudioApi, Windows only): one render and one capture
// endpoint with Windows-style IDs; endpoints plugged in, pulled out or changed are told to the registered clients.
using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.CoreAudioApi.Interfaces;

namespace NAudio.CoreAudioApi
{
    /// <summary>
    /// Has only Render and Capture here, unlike NAudio's DataFlow, which also has All for both
    /// directions.
    /// </summary>
    public enum DataFlow
    {
        Render,
        Capture
    }

    [Flags]
    public enum DeviceState
    {
        Active = 1,
        Disabled = 2,
        NotPresent = 4,
        Unplugged = 8,
        All = 15
    }

    /// <summary>
    /// Empty here, whereas NAudio's Role has Console, Multimedia and Communications.
    /// </summary>
    public enum Role
    {
    }

    /// <summary>
    /// Only Shared here; NAudio also has Exclusive.
    /// </summary>
    public enum AudioClientShareMode
    {
        Shared
    }

    /// <summary>
    /// No fields here, whereas NAudio's PropertyKey carries a format GUID and a property ID.
    /// </summary>
    public struct PropertyKey
    {
    }

    public class MMDevice
    {
        internal MMDevice(DataFlow dataFlow, string friendlyName)
        {
            // Windows names render endpoints {0.0.0.00000000}.{guid} and capture endpoints {0.0.1.00000000}.{guid}.
            ID = (dataFlow == DataFlow.Render ? "{0.0.0.00000000}." : "{0.0.1.00000000}.") + Guid.NewGuid().ToString("B");
            DataFlow = dataFlow;
            FriendlyName = friendlyName;
        }

        public string ID { get; }

        public string FriendlyName { get; }

        public DataFlow DataFlow { get; }

        public DeviceState State { get; internal set; } = DeviceState.Active;
    }

    public class MMDeviceEnumerator
    {
        private static readonly List<MMDevice> Endpoints = new List<MMDevice>
        {
            new MMDevice(DataFlow.Render, "Speakers (Stand-in Audio)"),
            new MMDevice(DataFlow.Capture, "Microphone (Stand-in Audio)")
        };

        private static readonly List<IMMNotificationClient> Clients = new List<IMMNotificationClient>();

        /// <summary>
        /// Returns a snapshot list taken under the lock, rather than NAudio's MMDeviceCollection.
        /// </summary>
        public IEnumerable<MMDevice> EnumerateAudioEndPoints(DataFlow dataFlow, DeviceState stateMask)
        {
            lock (Endpoints)
            {
                return Endpoints.Where(device => device.DataFlow == dataFlow && (device.State & stateMask) != 0).ToList();
            }
        }

        public MMDevice GetDevice(string id)
        {
            lock (Endpoints)
            {
                return Endpoints.FirstOrDefault(device => device.ID == id) ?? throw new ArgumentException("No audio endpoint " + id);
            }
        }

        public void RegisterEndpointNotificationCallback(IMMNotificationClient client)
        {
            lock (Clients)
            {
                Clients.Add(client);
            }
        }

        // Plugs in an endpoint (as a host or test would) and tells the registered clients; returns its ID.
        public static string AddEndpoint(DataFlow dataFlow, string friendlyName)
        {
            var device = new MMDevice(dataFlow, friendlyName);
            lock (Endpoints)
            {
                Endpoints.Add(device);
            }
            Notify(client => client.OnDeviceAdded(device.ID));
            return device.ID;
        }

        // Tells the registered clients first, while the endpoint can still be looked up, then drops it.
        public static void RemoveEndpoint(string id)
        {
            Notify(client => client.OnDeviceRemoved(id));
            lock (Endpoints)
            {
                Endpoints.RemoveAll(device => device.ID == id);
            }
        }

        public static void SetEndpointState(string id, DeviceState state)
        {
            lock (Endpoints)
            {
                Endpoints.First(device => device.ID == id).State = state;
            }
            Notify(client => client.OnDeviceStateChanged(id, state));
        }

        private static void Notify(Action<IMMNotificationClient> notification)
        {
            IMMNotificationClient[] clients;
            lock (Clients)
            {
                clients = Clients.ToArray();
            }
            foreach (var client in clients)
            {
                notification(client);
            }
        }
    }
}

namespace NAudio.CoreAudioApi.Interfaces
{
    public interface IMMNotificationClient
    {
        void OnDeviceStateChanged(string deviceId, DeviceState newState);

        void OnDeviceAdded(string pwstrDeviceId);

        void OnDeviceRemoved(string deviceId);

        void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId);

        void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key);
    }
}
