/*
 * Manages the registered engines at runtime. It rebuilds the shared voices list from every entry
 * in activeEngines, removes an engine, and shuts down both the engines and the queue worker. It
 * also plays one dequeued SpeechItem. PlayVoiceAsync is called from the queue loop and reports its
 * outcome only through the Cancelled, Completed and Failed handlers and through SetState.
 */
using System;
using System.Threading.Tasks;
using Speaker.Enums;

public partial class VoiceSpeaker
{
    public async Task RefreshVoicesAsync()
    {
        // Clearing first means voices reflects only the current engines. If one engine's
        // GetVoicesAsync throws, the list keeps only the voices added before that engine.
        voices.Clear();
        foreach (var kvp in activeEngines)
        {
            voices.AddRange(await kvp.Value.GetVoicesAsync().ConfigureAwait(false));
        }
    }
    public async Task RemoveVoiceAsync(VoiceType voice)
    {
        if (activeEngines.ContainsKey(voice))
        {
            activeEngines.Remove(voice);
            await RefreshVoicesAsync();
        }
        else
        {
            throw new ArgumentException($"{voice} does not exist in the engine.");
        }
    }
    public async Task StopVoicesAsync()
    {
        foreach (var kvp in activeEngines)
        {
            var engine = kvp.Value;
            switch (engine)
            {
                case WelderiaCloudSpeaker welderia:
                    await welderia.ValidateSessionAsync();
                    break;
                case CloudSpeechEngine cloud:
                    await cloud.LogoutAsync();
                    break;
                default:
                    break;
            }
        }
        // Cancelling the shared token ends the RunQueueAsync loop at its next check, and Join then
        // waits on the worker thread.
        cancellationSource.Cancel();
        worker.Join();
    }
    async Task PlayVoiceAsync(SpeechItem item)
    {
        if (item.IsCancelled)
        {
            cancelledHandler?.Invoke(this, item);
            return;
        }
        // This is set before Speak so that TryCancelCurrent, RemoveMatching and OnVoiceCompleted
        // see this item as the one playing.
        currentRequest = item;
        if (activeEngines.ContainsKey(item.Provider))
        {
            try
            {
                activeEngines[item.Provider].Speak(item);
                completedHandler?.Invoke(this, item);
            }
            catch (Exception ex)
            {
                currentRequest.ErrorMessage = ex.Message; 
                Console.WriteLine(currentRequest.Provider.ToString() + "ex.Message" + ex.Message);
                Serilog.Log.Error(ex, currentRequest.Provider.ToString() + " - " + "Speak() error");
                // Couldn't determine state, but error experienced while processing, so fire error event
                failedHandler?.Invoke(this, currentRequest);
                SetState(State.Error);
            }
        }
        else
        {
            throw new ArgumentException($"Voice profile {item.Provider} not found.");
        }
    }
}
