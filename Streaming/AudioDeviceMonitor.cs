/*
 * Keeps two live lists of Windows audio endpoints, one for playback (render) and one for recording
 * (capture), and raises events as they change. The constructor fills both lists through
 * RefreshDevices and only then registers itself with the Core Audio enumerator, whose
 * notifications arrive through the IMMNotificationClient methods below. Each list starts with a
 * "No audio" entry whose id is Guid.Empty, followed by one entry per endpoint keyed by the GUID
 * cut from its endpoint id. Notification handlers edit the lists in place and fire a per-device
 * event plus a list-changed event, while RefreshDevices rebuilds the lists without raising any
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;

public class AudioDeviceMonitor : IMMNotificationClient
{
    /// <summary>
    /// The properties are get-only, so each list keeps one instance for the object's lifetime; a
    /// consumer holding a reference sees every rebuild and callback edit.
    /// </summary>
    public ICollection<LabelledId> RenderDevices { get; } = new List<LabelledId>();
    public ICollection<LabelledId> CaptureDevices { get; } = new List<LabelledId>();

    /// <summary>
    /// Used both to enumerate endpoints and, in each callback, to look up the device behind the id
    /// it is given.
    /// </summary>
    private readonly MMDeviceEnumerator _enumerator;

    public event EventHandler RenderDeviceListChanged;
    public event EventHandler CaptureDeviceListChanged;
    public event EventHandler<LabelledId> RenderDeviceAdded;
    public event EventHandler<LabelledId> CaptureDeviceAdded;
    public event EventHandler<LabelledId> RenderDeviceRemoved;
    public event EventHandler<LabelledId> CaptureDeviceRemoved;
    public event EventHandler<LabelledId> RenderDeviceStateChanged;
    public event EventHandler<LabelledId> CaptureDeviceStateChanged;

    public AudioDeviceMonitor()
    {
        _enumerator = new MMDeviceEnumerator();

        // Loading before registering means no notification can arrive while the lists are still
        // empty.
        RefreshDevices();

        _enumerator.RegisterEndpointNotificationCallback(this);
    }

    /// <summary>
    /// Rebuilds both lists from scratch and raises none of the events, so subscribers must re-read
    /// the lists themselves.
    /// </summary>
    public void RefreshDevices()
    {
        LoadRenderDevices();
        LoadCaptureDevices();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void LoadRenderDevices()
    {
        // Clearing first drops stale entries, so the placeholder added next is always the first
        // entry.
        RenderDevices.Clear();

        // Placeholder for choosing no device; it is always active and uses Guid.Empty as its id.
        RenderDevices.Add(new()
        {
            Label = "No audio",
            Identifier = Guid.Empty,
            IsActive = true,

        });

        // DeviceState.All includes disabled, unplugged and not-present endpoints; they are listed
        // with IsActive false rather than skipped.
        foreach (var device in _enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.All))
        {
            // A failure reading or parsing one endpoint skips just that endpoint, and the loop
            // goes on to the next.
            try
            {
                // Windows endpoint ids have the form {0.0.x.00000000}.{guid}, so splitting on '.'
                // leaves the braced GUID as the fifth piece, which Guid.Parse accepts. Every
                // callback extracts the id the same way, so lookups match these entries.
                Guid id = Guid.Parse(device.ID.Split('.')[4]);

                LabelledId deviceData = new()
                {
                    Label = device.FriendlyName,
                    Identifier = id,
                    IsActive = device.State == DeviceState.Active
                };

                RenderDevices.Add(deviceData);
            }
            catch (Exception) { }
        }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void LoadCaptureDevices()
    {
        // Mirrors LoadRenderDevices for capture endpoints: the same placeholder, the same GUID
        // extraction and the same silent skip of endpoints that fail.
        CaptureDevices.Clear();

        CaptureDevices.Add(new()
        {
            Label = "No audio",
            Identifier = Guid.Empty,
            IsActive = true,

        });

        foreach (var device in _enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.All))
        {
            try
            {
                Guid id = Guid.Parse(device.ID.Split('.')[4]);

                LabelledId deviceData = new()
                {
                    Label = device.FriendlyName,
                    Identifier = id,
                    IsActive = device.State == DeviceState.Active
                };
                CaptureDevices.Add(deviceData);
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Builds an entry for the new endpoint and appends it to the list for its data flow. There is
    /// no duplicate check, so an id already listed gains a second entry, and unlike the load loops
    /// a parse failure here is not caught.
    /// </summary>
    public void OnDeviceAdded(string deviceId)
    {
        MMDevice device = _enumerator.GetDevice(deviceId);

        Guid id = Guid.Parse(device.ID.Split('.')[4]);

        LabelledId deviceData = new()
        {
            Label = device.FriendlyName,
            Identifier = id,
            IsActive = device.State == DeviceState.Active
        };

        if (device.DataFlow == DataFlow.Render)
        {
            RenderDevices.Add(deviceData);
            RenderDeviceAdded?.Invoke(this, deviceData);
            // Both events fire after the entry is added, the per-device event first.
            RenderDeviceListChanged?.Invoke(this, EventArgs.Empty);
        }
        else if (device.DataFlow == DataFlow.Capture)
        {
            CaptureDevices.Add(deviceData);
            CaptureDeviceAdded?.Invoke(this, deviceData);
            CaptureDeviceListChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Finds the removed endpoint by its GUID; an id that is not in its list, such as one skipped
    /// during loading, is ignored and raises no events.
    /// </summary>
    public void OnDeviceRemoved(string deviceId)
    {
        MMDevice device = _enumerator.GetDevice(deviceId);

        Guid id = Guid.Parse(device.ID.Split('.')[4]);

        // Any flow other than Render searches the capture list, but the removal below acts only on
        // an explicit Render or Capture.
        LabelledId deviceData = (device.DataFlow == DataFlow.Render ? RenderDevices : CaptureDevices).FirstOrDefault(d => d.Identifier == id);
        if (deviceData == null)
        {
            return;
        }

        if (device.DataFlow == DataFlow.Render)
        {
            RenderDevices.Remove(deviceData);
            RenderDeviceRemoved?.Invoke(this, deviceData);
            RenderDeviceListChanged?.Invoke(this, EventArgs.Empty);
        }
        else if (device.DataFlow == DataFlow.Capture)
        {
            CaptureDevices.Remove(deviceData);
            CaptureDeviceRemoved?.Invoke(this, deviceData);
            CaptureDeviceListChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An endpoint already listed has IsActive set from newState, while one not yet listed is added
    /// with IsActive read from the device's current State. Either way the list-changed event for
    /// that flow fires, so a state change alone also signals a list change.
    /// </summary>
    public void OnDeviceStateChanged(string deviceId, DeviceState newState)
    {
        MMDevice device = _enumerator.GetDevice(deviceId);

        Guid id = Guid.Parse(device.ID.Split('.')[4]);

        if (device.DataFlow == DataFlow.Render)
        {
            LabelledId renderingDevice = RenderDevices.FirstOrDefault(d => d.Identifier == id);
            if (renderingDevice != null)
            {
                renderingDevice.IsActive = newState == DeviceState.Active;
                RenderDeviceStateChanged?.Invoke(this, renderingDevice);
            }
            else
            {
                LabelledId deviceData = new()
                {
                    Label = device.FriendlyName,
                    Identifier = id,
                    IsActive = device.State == DeviceState.Active
                };
                RenderDevices.Add(deviceData);
                RenderDeviceAdded?.Invoke(this, deviceData);
            }
            RenderDeviceListChanged?.Invoke(this, EventArgs.Empty);
        }
        else if (device.DataFlow == DataFlow.Capture)
        {
            LabelledId captureDevice = CaptureDevices.FirstOrDefault(d => d.Identifier == id);
            if (captureDevice != null)
            {
                captureDevice.IsActive = newState == DeviceState.Active;
                CaptureDeviceStateChanged?.Invoke(this, captureDevice);
            }
            else
            {
                LabelledId deviceData = new()
                {
                    Label = device.FriendlyName,
                    Identifier = id,
                    IsActive = device.State == DeviceState.Active
                };
                CaptureDevices.Add(deviceData);
                CaptureDeviceAdded?.Invoke(this, deviceData);
            }
            CaptureDeviceListChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Default-device and property changes are ignored, so a renamed endpoint keeps its old label
    /// until the next RefreshDevices.
    /// </summary>
    public void OnDefaultDeviceChanged(DataFlow dataFlow, Role deviceRole, string defaultDeviceId)
    {
    }

    public void OnPropertyValueChanged(string deviceId, PropertyKey propertyKey)
    {
    }
}
