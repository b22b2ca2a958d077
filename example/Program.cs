// The host's part: creates the speaker, registers the system voices, speaks two lines and prints what happened.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Speaker.Enums;

var started = DateTime.Now;
var speaker = new VoiceSpeaker();
using var done = new CountdownEvent(2);
speaker.Queued += (sender, item) => Console.WriteLine($"Queued: {item.Text}");
speaker.StateChanged += (sender, state) => Console.WriteLine($"State: {state}");
speaker.SpeakingCompleted += (sender, item) => Console.WriteLine($"Speaking completed: {item.Text}");
speaker.Completed += (sender, item) => { Console.WriteLine($"Completed: {item.Text}"); done.Signal(); };
speaker.Failed += (sender, item) => { Console.WriteLine($"Failed: {item.Text}: {item.ErrorMessage}"); done.Signal(); };

await speaker.InitializeEngineAsync(VoiceType.SAPI5);
var voices = speaker.GetVoices();
Console.WriteLine($"{voices.Count} system voices:");
voices.ForEach(voice => Console.WriteLine($"  {voice.Name} ({voice.Detail})"));

speaker.Speak("Hello from the speech queue.", voices[0].Name);
speaker.Speak("This is the second line.", voices[0].Name);
done.Wait();

// Where the audio device (on this machine its stand-in, stubs/WindowsAudio) wrote what it played.
string folder = Environment.GetEnvironmentVariable("AUDIO_OUTPUT_DIR") ?? Path.Combine(Path.GetTempPath(), "audio-output");
Console.WriteLine($"Audio written to {folder}:");
foreach (var file in new DirectoryInfo(folder).GetFiles("*.wav").Where(file => file.LastWriteTime >= started))
    Console.WriteLine($"  {file.Name} ({file.Length} bytes)");
await speaker.StopAllAsync();
