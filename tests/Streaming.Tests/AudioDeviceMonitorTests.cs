using NAudio.CoreAudioApi;
using Xunit;

public class AudioDeviceMonitorTests
{
    private static Guid GuidOf(string endpointId) => Guid.Parse(endpointId.Split('.')[4]);

    [Fact]
    public void ListsANoAudioEntryThenEachEndpoint()
    {
        var monitor = new AudioDeviceMonitor();
        var enumerator = new MMDeviceEnumerator();

        foreach (var (list, flow) in new[] { (monitor.RenderDevices, DataFlow.Render), (monitor.CaptureDevices, DataFlow.Capture) })
        {
            var first = list.First();
            Assert.Equal(("No audio", Guid.Empty, true), (first.Label, first.Identifier.Value, first.IsHidden));
            var endpoints = enumerator.EnumerateAudioEndPoints(flow, DeviceState.All).ToList();
            Assert.NotEmpty(endpoints);
            Assert.Equal(endpoints.Select(d => (d.FriendlyName, (Guid?)GuidOf(d.ID))), list.Skip(1).Select(d => (d.Label, d.Identifier)));
        }
    }

    [Fact]
    public void AddedEndpointJoinsTheListOfItsFlow()
    {
        var monitor = new AudioDeviceMonitor();
        var raised = new List<string>();
        monitor.DeviceAdded += (_, d) => raised.Add("DeviceAdded " + d.Label);
        monitor.RenderDeviceAdded += (_, d) => raised.Add("RenderDeviceAdded " + d.Label);
        monitor.DeviceListChanged += (_, _) => raised.Add("DeviceListChanged");
        monitor.DefaultDeviceChanged += (_, _) => raised.Add("DefaultDeviceChanged");

        string headphones = MMDeviceEnumerator.AddEndpoint(DataFlow.Render, "Headphones");
        string headset = MMDeviceEnumerator.AddEndpoint(DataFlow.Capture, "Headset");

        Assert.Equal(GuidOf(headphones), monitor.RenderDevices.Last().Identifier);
        Assert.Equal(GuidOf(headset), monitor.CaptureDevices.Last().Identifier);
        Assert.Equal(new[] { "DeviceAdded Headphones", "DeviceListChanged", "RenderDeviceAdded Headset", "DefaultDeviceChanged" }, raised);
        MMDeviceEnumerator.RemoveEndpoint(headphones);
        MMDeviceEnumerator.RemoveEndpoint(headset);
    }

    [Fact]
    public void RemovedEndpointLeavesTheListOfItsFlow()
    {
        string headphones = MMDeviceEnumerator.AddEndpoint(DataFlow.Render, "Headphones");
        string headset = MMDeviceEnumerator.AddEndpoint(DataFlow.Capture, "Headset");
        var monitor = new AudioDeviceMonitor();
        var raised = new List<string>();
        monitor.DeviceRemoved += (_, d) => raised.Add("DeviceRemoved " + d.Label);
        monitor.CaptureDeviceRemoved += (_, d) => raised.Add("CaptureDeviceRemoved " + d.Label);
        monitor.DeviceListChanged += (_, _) => raised.Add("DeviceListChanged");
        monitor.DefaultDeviceChanged += (_, _) => raised.Add("DefaultDeviceChanged");

        MMDeviceEnumerator.RemoveEndpoint(headphones);
        MMDeviceEnumerator.RemoveEndpoint(headset);

        Assert.DoesNotContain(monitor.RenderDevices, d => d.Identifier == GuidOf(headphones));
        Assert.DoesNotContain(monitor.CaptureDevices, d => d.Identifier == GuidOf(headset));
        Assert.Equal(new[] { "DeviceRemoved Headphones", "DeviceListChanged", "CaptureDeviceRemoved Headset", "DefaultDeviceChanged" }, raised);
    }

    [Fact]
    public void StateChangeUpdatesAKnownEndpointAndAddsAnUnknownOne()
    {
        string headphones = MMDeviceEnumerator.AddEndpoint(DataFlow.Render, "Headphones");
        string headset = MMDeviceEnumerator.AddEndpoint(DataFlow.Capture, "Headset");
        var monitor = new AudioDeviceMonitor();
        var raised = new List<string>();
        monitor.DeviceStateChanged += (_, d) => raised.Add("DeviceStateChanged " + d.Label);
        monitor.DeviceStateUpdated += (_, d) => raised.Add("DeviceStateUpdated " + d.Label);
        monitor.DeviceAdded += (_, d) => raised.Add("DeviceAdded " + d.Label);
        monitor.DeviceListChanged += (_, _) => raised.Add("DeviceListChanged");
        monitor.DefaultDeviceChanged += (_, _) => raised.Add("DefaultDeviceChanged");
        var headphonesEntry = monitor.RenderDevices.Single(d => d.Identifier == GuidOf(headphones));
        var headsetEntry = monitor.CaptureDevices.Single(d => d.Identifier == GuidOf(headset));
        Assert.True(headphonesEntry.IsHidden);

        MMDeviceEnumerator.SetEndpointState(headphones, DeviceState.Unplugged);
        MMDeviceEnumerator.SetEndpointState(headset, DeviceState.Disabled);
        monitor.RenderDevices.Remove(headphonesEntry);
        MMDeviceEnumerator.SetEndpointState(headphones, DeviceState.Active);

        Assert.False(headsetEntry.IsHidden);
        Assert.True(monitor.RenderDevices.Single(d => d.Identifier == GuidOf(headphones)).IsHidden);
        Assert.Equal(new[]
        {
            "DeviceStateChanged Headphones", "DeviceListChanged",
            "DeviceStateUpdated Headset", "DefaultDeviceChanged",
            "DeviceAdded Headphones", "DeviceListChanged"
        }, raised);
        Assert.False(headphonesEntry.IsHidden);
        MMDeviceEnumerator.RemoveEndpoint(headphones);
        MMDeviceEnumerator.RemoveEndpoint(headset);
    }
}
