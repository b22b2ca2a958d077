// Stand-in for NAudio.Wasapi's WasapiOut (Windows audio output): plays in real time on its own thread into a WAV
// file in the folder named by the setting AUDIO_OUTPUT_DIR (default: audio-output under the temp directory).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NAudio.CoreAudioApi;

namespace NAudio.Wave
{
    public class WasapiOut : IDisposable
    {
        private static int played;
        private readonly MMDevice device;
        private readonly int latency;
        private readonly ManualResetEventSlim stopRequested = new ManualResetEventSlim(false);
        private IWaveProvider source;

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public WasapiOut()
            : this(new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).First(), AudioClientShareMode.Shared, true, 200)
        {
        }

        /// <summary>
        /// The share mode and event sync are ignored here, where NAudio opens the device with them;
        /// only the device, whose ID goes into the file name, and the latency, which sizes each
        /// read, are kept.
        /// </summary>
        public WasapiOut(MMDevice device, AudioClientShareMode shareMode, bool useEventSync, int latency)
        {
            this.device = device;
            this.latency = latency;
        }

        public void Init(ISampleProvider sampleProvider)
        {
            source = sampleProvider.ToWaveProvider();
        }

        public void Play()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stopRequested.Set();
        }

        public void Dispose()
        {
            stopRequested.Set();
        }

        private void Run()
        {
            Exception error = null;
            try
            {
                string folder = Environment.GetEnvironmentVariable("AUDIO_OUTPUT_DIR") ?? Path.Combine(Path.GetTempPath(), "audio-output");
                Directory.CreateDirectory(folder);
                string name = $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Interlocked.Increment(ref played)}-{device.ID.Split('.')[4].Trim('{', '}')}.wav";
                var buffer = new byte[source.WaveFormat.ConvertLatencyToByteSize(latency)];
                var clock = Stopwatch.StartNew();
                long written = 0;
                using (var writer = new WaveFileWriter(Path.Combine(folder, name), source.WaveFormat))
                {
                    int read;
                    while (!stopRequested.IsSet && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        writer.Write(buffer, 0, read);
                        written += read;
                        // Wait until the device would have played what it was handed.
                        var ahead = TimeSpan.FromSeconds((double)written / source.WaveFormat.AverageBytesPerSecond) - clock.Elapsed;
                        if (ahead > TimeSpan.Zero)
                        {
                            stopRequested.Wait(ahead);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                error = exception;
            }
            PlaybackStopped?.Invoke(this, new StoppedEventArgs(error));
        }
    }
}
