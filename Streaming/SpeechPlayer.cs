/*
 * Base class for speech engines that play buffered audio through WASAPI and block the caller until
 * playback ends. PlayOnDefaultDevice starts the output, raises VoiceStart and waits on
 * ReadySignal. The PlaybackStopped handler then disposes the output, raises VoiceCompleted and
 * releases the wait. _waitForPlaybackStopped is set only between those two events, which is what
 * IsPlaybackGateSet and Stop read.
 */
using Speaker.Enums;
using System;
using System.Threading;
using NAudio.Wave;
using System.Collections.Generic;
using System.Threading.Tasks;
using NAudio.Wave.SampleProviders;
using NAudio.CoreAudioApi;
using System.Linq;

/// <summary>
/// All Synthesizer must implement this base Class.
/// </summary>

internal abstract class SpeechPlayer : ISpeechEngine
{

    public event EventHandler<VoiceType> VoiceStart;
    public event EventHandler<VoiceType> VoiceCompleted;

    internal readonly ManualResetEventSlim _waitForPlaybackStopped;
    protected VoiceType CurrentVoice;
    protected WasapiOut Output;
    protected readonly AutoResetEvent ReadySignal = new AutoResetEvent(false);

    public SpeechPlayer()
    {
        _waitForPlaybackStopped = new ManualResetEventSlim(false);
    }

    public abstract void Speak(SpeechItem item);

    public bool IsPlaybackGateSet()
    {
        return _waitForPlaybackStopped.IsSet;
    }

    protected virtual void OnVoiceStarted(VoiceType voice)
    {
        VoiceStart?.Invoke(this, voice);

        _waitForPlaybackStopped.Set();
    }

    protected virtual void OnVoiceCompleted(VoiceType voice)
    {
        _waitForPlaybackStopped.Reset();

        VoiceCompleted?.Invoke(this, voice);
    }


    /// <summary>
    /// Unhooks itself before disposing, so each output object fires this handler once. Completion
    /// is raised before ReadySignal is set, so listeners run before the blocked caller resumes.
    /// </summary>
    private void PlaybackStopped(object sender, StoppedEventArgs _)
    {
        Output.PlaybackStopped -= PlaybackStopped;
        Output.Dispose();
        Output = null;
        OnVoiceCompleted(CurrentVoice);
        ReadySignal.Set();
    }


    protected void PlayOnDefaultDevice(BufferedWaveProvider ws, VoiceType voice, Guid? deviceId, float volume = 1.0f)
    {
        // A null or empty id, or one that matches no active render endpoint, falls back to the
        // default device.
        MMDevice device = deviceId == null ? null : GetNAudioDevice(deviceId ?? Guid.Empty);

        if (device == null)
        {
            Output = new WasapiOut();
        }
        else
        {
            Output = new WasapiOut(device, AudioClientShareMode.Shared, true, 200);

        }

        Output.PlaybackStopped += PlaybackStopped;

        var volumeSampleProvider = new VolumeSampleProvider(ws.ToSampleProvider());
        volumeSampleProvider.Volume = volume;
        Output.Init(volumeSampleProvider);
        // Cleared before Play so that a signal left over from an earlier run cannot release the
        // wait early.
        ReadySignal.Reset();
        Output.Play();
        OnVoiceStarted(voice);
        ReadySignal.WaitOne();
    }

    private MMDevice GetNAudioDevice(Guid? id)
    {
        if (id == null || id == Guid.Empty)
            return null;

        var mmde = new MMDeviceEnumerator();

        // Matches when the endpoint ID contains the GUID in its default lowercase, hyphenated
        // form.
        foreach (var device in mmde.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
        {
            if (device.ID.Contains(id.ToString()))
            {
                return device;
            }
        }
        return null;
    }

    public abstract Task<List<VoiceDescriptor>> GetVoicesAsync();

    public virtual void Stop()
    {
        // Does nothing when no voice is playing; otherwise it spins until the stopped handler has
        // reset the gate.
        if (this._waitForPlaybackStopped.IsSet)
        {
            this.Output?.Stop();
            SpinWait.SpinUntil(() => !this._waitForPlaybackStopped.IsSet);
        }
    }
}
