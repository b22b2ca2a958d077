// Shared piece of the stand-ins in stubs/: the installed voices and the speech come from espeak-ng,
// and sox converts the audio to the rate, sample size and channels that a caller reads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Stubs.Espeak
{
    public sealed class EspeakVoice
    {
        public string Name { get; set; }

        public string Language { get; set; }

        // "M" or "F"
        public string Gender { get; set; }
    }

    public static class EspeakNg
    {
        private static IReadOnlyList<EspeakVoice> voices;

        public static IReadOnlyList<EspeakVoice> Voices()
        {
            // The list is read once from espeak-ng --voices and kept for later calls; the header
            // line is skipped, and of each row of five or more columns, the second is the
            // language, the third gives F when it ends in F (M for any other value), and the
            // fourth is the name with its underscores turned to spaces.
            return voices ??= Run("espeak-ng", new[] { "--voices" }, null)
                .Split('\n')
                .Skip(1)
                .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Where(columns => columns.Length >= 5)
                .Select(columns => new EspeakVoice
                {
                    Language = columns[1],
                    Gender = columns[2].EndsWith("F") ? "F" : "M",
                    Name = columns[3].Replace('_', ' ')
                })
                .ToList();
        }

        // Renders text (or SSML when ssml is set) and returns a WAV file: 22050 Hz, 16-bit, mono.
        // voice is an espeak-ng voice name or language; wordsPerMinute, pitch (0-99) and amplitude (0-200) are espeak-ng's.
        public static byte[] Speak(string text, string voice = null, bool ssml = false, int? wordsPerMinute = null, int? pitch = null, int? amplitude = null)
        {
            string output = Path.GetTempFileName();
            try
            {
                var arguments = new List<string> { "-w", output, "--stdin" };
                if (ssml) arguments.Add("-m");
                if (!string.IsNullOrEmpty(voice)) arguments.AddRange(new[] { "-v", voice });
                if (wordsPerMinute.HasValue) arguments.AddRange(new[] { "-s", Math.Clamp(wordsPerMinute.Value, 80, 450).ToString() });
                if (pitch.HasValue) arguments.AddRange(new[] { "-p", Math.Clamp(pitch.Value, 0, 99).ToString() });
                if (amplitude.HasValue) arguments.AddRange(new[] { "-a", Math.Clamp(amplitude.Value, 0, 200).ToString() });
                Run("espeak-ng", arguments, text ?? "");
                return File.ReadAllBytes(output);
            }
            finally
            {
                File.Delete(output);
            }
        }

        // Converts a WAV file to headerless signed little-endian PCM.
        public static byte[] ToPcm(byte[] wav, int sampleRate, int bitsPerSample = 16, int channels = 1)
        {
            return Convert(wav, "raw", sampleRate, bitsPerSample, channels);
        }

        // Converts a WAV file to another WAV file of the given format.
        public static byte[] ToWav(byte[] wav, int sampleRate, int bitsPerSample = 16, int channels = 1)
        {
            return Convert(wav, "wav", sampleRate, bitsPerSample, channels);
        }

        private static byte[] Convert(byte[] wav, string type, int sampleRate, int bitsPerSample, int channels)
        {
            string input = Path.GetTempFileName();
            string output = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(input, wav);
                Run("sox", new[]
                {
                    "-t", "wav", input,
                    "-t", type, "-r", sampleRate.ToString(), "-b", bitsPerSample.ToString(), "-c", channels.ToString(),
                    "-e", bitsPerSample == 8 ? "unsigned-integer" : "signed-integer", "-L", output
                }, null);
                return File.ReadAllBytes(output);
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }

        private static string Run(string program, IEnumerable<string> arguments, string input)
        {
            var start = new ProcessStartInfo(program)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            foreach (string argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(input ?? "");
                process.StandardInput.Close();
                // Standard error is read in the background while standard output is read to its
                // end, so a full pipe cannot stall the process.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(program + " failed: " + error.Result);
                }
                return output;
            }
        }
    }
}
