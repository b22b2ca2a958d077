/*
 * Checks that AudioDeviceMonitor mirrors MMDeviceEnumerator's endpoints in two lists, one per data
 * flow, each headed by an active "No audio" entry with an empty Guid. The tests change endpoints
 * through the enumerator's static AddEndpoint, RemoveEndpoint and SetEndpointState and assert at
 * once, with no waiting. So the monitor must react inside those calls, raising the flow's specific
 * event and then its ListChanged event, in the order the changes were made. The endpoint set is
 * static and shared by the tests, so each test removes the endpoints it added before it ends.
 */
using NAudio.CoreAudioApi;
using Xunit;

public class AudioDeviceMonitorTests
{
    /// <summary>
    /// The monitor's Identifier must equal the Guid parsed from the fifth dot-separated part of the
    /// endpoint id; Guid.Parse accepts that part with its braces.
    /// </summary>
    private static Guid GuidOf(string endpointId) => Guid.Parse(endpointId.Split('.')[4]);

    [Fact]
    public void ListsANoAudioEntryThenEachEndpoint()
    {
        var monitor = new AudioDeviceMonitor();
        var enumerator = new MMDeviceEnumerator();

        // The same checks run for both flows; each list is paired with the DataFlow whose
        // endpoints it must hold.
        foreach (var (list, flow) in new[] { (monitor.RenderDevices, DataFlow.Render), (monitor.CaptureDevices, DataFlow.Capture) })
        {
            var first = list.First();
            Assert.Equal(("No audio", Guid.Empty, true), (first.Label, first.Identifier.Value, first.IsActive));
            // DeviceState.All includes inactive endpoints, so after its first entry the list must
            // hold every endpoint in the enumerator's order, not just the active ones.
            var endpoints = enumerator.EnumerateAudioEndPoints(flow, DeviceState.All).ToList();
            Assert.NotEmpty(endpoints);
            // Identifier is a nullable Guid, hence the cast, so both sides compare as (friendly
            // name, Guid?) pairs.
            Assert.Equal(endpoints.Select(d => (d.FriendlyName, (Guid?)GuidOf(d.ID))), list.Skip(1).Select(d => (d.Label, d.Identifier)));
        }
    }

    [Fact]
    public void AddedEndpointJoinsTheListOfItsFlow()
    {
        var monitor = new AudioDeviceMonitor();
        var raised = new List<string>();
        // The handlers record events in the order they are raised, which the assertion below
        // compares exactly.
        monitor.RenderDeviceAdded += (_, d) => raised.Add("RenderDeviceAdded " + d.Label);
        monitor.CaptureDeviceAdded += (_, d) => raised.Add("CaptureDeviceAdded " + d.Label);
        monitor.RenderDeviceListChanged += (_, _) => raised.Add("RenderDeviceListChanged");
        monitor.CaptureDeviceListChanged += (_, _) => raised.Add("CaptureDeviceListChanged");

        string headphones = MMDeviceEnumerator.AddEndpoint(DataFlow.Render, "Headphones");
        string headset = MMDeviceEnumerator.AddEndpoint(DataFlow.Capture, "Headset");

        // A new endpoint is appended at the end of its own flow's list only.
        Assert.Equal(GuidOf(headphones), monitor.RenderDevices.Last().Identifier);
        Assert.Equal(GuidOf(headset), monitor.CaptureDevices.Last().Identifier);
        Assert.Equal(new[] { "RenderDeviceAdded Headphones", "RenderDeviceListChanged", "CaptureDeviceAdded Headset", "CaptureDeviceListChanged" }, raised);
        // Removing the endpoints restores the shared set for the other tests.
        MMDeviceEnumerator.RemoveEndpoint(headphones);
        MMDeviceEnumerator.RemoveEndpoint(headset);
    }

    [Fact]
    public void RemovedEndpointLeavesTheListOfItsFlow()
    {
        // The endpoints exist before the monitor is built, so they are already in its initial
        // lists.
        string headphones = MMDeviceEnumerator.AddEndpoint(DataFlow.Render, "Headphones");
        string headset = MMDeviceEnumerator.AddEndpoint(DataFlow.Capture, "Headset");
        var monitor = new AudioDeviceMonitor();
        var raised = new List<string>();
        monitor.RenderDeviceRemoved += (_, d) => raised.Add("RenderDeviceRemoved " + d.Label);
        monitor.CaptureDeviceRemoved += (_, d) => raised.Add("CaptureDeviceRemoved " + d.Label);
        monitor.RenderDeviceListChanged += (_, _) => raised.Add("RenderDeviceListChanged");
        monitor.CaptureDeviceListChanged += (_, _) => raised.Add("CaptureDeviceListChanged");

        MMDeviceEnumerator.RemoveEndpoint(headphones);
        MMDeviceEnumerator.RemoveEndpoint(headset);

        Assert.DoesNotContain(monitor.RenderDevices, d => d.Identifier == GuidOf(headphones));
        Assert.DoesNotContain(monitor.CaptureDevices, d => d.Identifier == GuidOf(headset));
        // Each removal raises Removed, whose entry still carries its label, and then ListChanged
        // for that flow.
        Assert.Equal(new[] { "RenderDeviceRemoved Headphones", "RenderDeviceListChanged", "CaptureDeviceRemoved Headset", "CaptureDeviceListChanged" }, raised);
    }

    [Fact]
    public void StateChangeUpdatesAKnownEndpointAndAddsAnUnknownOne()
    {
        string headphones = MMDeviceEnumerator.AddEndpoint(DataFlow.Render, "Headphones");
        string headset = MMDeviceEnumerator.AddEndpoint(DataFlow.Capture, "Headset");
        var monitor = new AudioDeviceMonitor();
        var raised = new List<string>();
        monitor.RenderDeviceStateChanged += (_, d) => raised.Add("RenderDeviceStateChanged " + d.Label);
        monitor.CaptureDeviceStateChanged += (_, d) => raised.Add("CaptureDeviceStateChanged " + d.Label);
        monitor.RenderDeviceAdded += (_, d) => raised.Add("RenderDeviceAdded " + d.Label);
        monitor.RenderDeviceListChanged += (_, _) => raised.Add("RenderDeviceListChanged");
        monitor.CaptureDeviceListChanged += (_, _) => raised.Add("CaptureDeviceListChanged");
        // The entries are held so that the in-place state update can be checked on the same
        // objects later.
        var headphonesEntry = monitor.RenderDevices.Single(d => d.Identifier == GuidOf(headphones));
        var headsetEntry = monitor.CaptureDevices.Single(d => d.Identifier == GuidOf(headset));
        Assert.True(headphonesEntry.IsActive);

        // Unplugged and Disabled both make IsActive false; a change to a listed endpoint raises
        // StateChanged, not Added.
        MMDeviceEnumerator.SetEndpointState(headphones, DeviceState.Unplugged);
        MMDeviceEnumerator.SetEndpointState(headset, DeviceState.Disabled);
        // With its entry taken out of the list by hand, the next state change finds no entry for
        // the headphones, so the monitor adds a new one and raises RenderDeviceAdded instead of
        // StateChanged.
        monitor.RenderDevices.Remove(headphonesEntry);
        MMDeviceEnumerator.SetEndpointState(headphones, DeviceState.Active);

        Assert.False(headsetEntry.IsActive);
        Assert.True(monitor.RenderDevices.Single(d => d.Identifier == GuidOf(headphones)).IsActive);
        Assert.Equal(new[]
        {
            "RenderDeviceStateChanged Headphones", "RenderDeviceListChanged",
            "CaptureDeviceStateChanged Headset", "CaptureDeviceListChanged",
            "RenderDeviceAdded Headphones", "RenderDeviceListChanged"
        }, raised);
        // The removed entry keeps the state it had when it was taken out, because the activation
        // went to the new entry only.
        Assert.False(headphonesEntry.IsActive);
        MMDeviceEnumerator.RemoveEndpoint(headphones);
        MMDeviceEnumerator.RemoveEndpoint(headset);
    }
}
