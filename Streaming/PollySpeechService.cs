/*
 * Speaks text through Amazon Polly and plays the audio it returns. GetVoicesAsync caches the
 * service's voices and lists one descriptor for each pairing of voice and supported engine.
 * SpeakAsync takes one of those pairings from the item, wraps the escaped text in SSML with
 * optional prosody attributes, requests 16 kHz PCM and hands a buffered 16-bit mono provider to
 * PlayOnDefaultDevice. Along the way the item is filled in with the markup, lengths, format and
 * raw audio.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Amazon;
using Amazon.Polly;
using Amazon.Polly.Model;
using Amazon.Runtime;
using NAudio.Wave;
using Speaker.Enums;
using Speaker.Models;
using OutputFormat = Amazon.Polly.OutputFormat;

#pragma warning disable

internal class PollySpeechService : SpeechPlayer
    {
        private readonly AmazonPollyClient _client;
        private List<Voice> _voices;

        private readonly List<string> SupportedEngines = new List<string>
        {
            "standard",
            "neural",
            "long-form",
            "generative",
            "graphic"
        };

        public PollySpeechService(string key, string secret)
        {
            var credentials = new BasicAWSCredentials(key, secret);
            // The client always talks to the US East 1 region.
            _client = new AmazonPollyClient(credentials, RegionEndpoint.USEast1);
            CurrentVoice = VoiceType.AmazonPolly;
        }

        public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
        {
            var describeVoicesRequest = new DescribeVoicesRequest();
            var described = await _client.DescribeVoicesAsync(describeVoicesRequest).ConfigureAwait(false);
            _voices = described.Voices;
            var voices = new List<VoiceDescriptor>();
            // A voice supporting both standard and neural engines yields two entries, one for each
            // engine, all sorted by Name.
            var voiceIds = _voices.SelectMany(x => x.SupportedEngines, (x, engine) => new VoiceConfiguration(x, engine))
                .Select(x => new VoiceDescriptor(x)).OrderBy(x => x.Name);

            voices.AddRange(voiceIds);
            return voices;
        }

        public override void Speak(SpeechItem speakRequest)
        {
            SpeakAsync(speakRequest).Wait();
        }

        internal async Task SpeakAsync(SpeechItem speakRequest)
        {
            var voiceConfiguration = speakRequest.VoiceSource as VoiceConfiguration;

            var request = new SynthesizeSpeechRequest();
            request.VoiceId = voiceConfiguration.SelectedVoice.Id;
            request.Engine = voiceConfiguration.SelectedEngine;
            request.OutputFormat = OutputFormat.Pcm;
            // This rate must match the 16000 used for the WaveFormat below, because the raw PCM
            // carries no header.
            request.SampleRate = "16000";

            var text = SecurityElement.Escape(speakRequest.Text);
            // Text is escaped first; every engine except neural then speaks only the result of
            // TextExtensions.LastWord.
            if (!request.Engine.Equals(Engine.Neural))
                text = TextExtensions.LastWord(text);

            var attributes = new List<string>();
            // Pitch is scaled by 5 and held within -100 to 100, so Pitch 30 gives 150, which
            // becomes 100. A result of 0 adds no attribute.
            double pitch = speakRequest.Pitch * 5;
            if (pitch > 100)
                pitch = 100;
            else if (pitch < -100)
                pitch = -100;

            if (pitch != 0)
                attributes.Add("pitch" + pitch.ToString("0") + "pitch");

            if (!request.Engine.Equals(Engine.Neural))
            {
                // Applied only to non-neural engines. Rate 1 gives 0, Rate 3 gives 10, and the
                // value is held within -50 to 50.
                double rate = (1 - speakRequest.Rate) * 5 * -1;
                if (rate > 50)
                    rate = 50;
                else if (rate < -50)
                    rate = -50;

                // Values are formatted with no decimals, so 7.4 is written as "7".
                if (rate != 0)
                    attributes.Add("volume" + rate.ToString("0") + "volume");
            }

            var sb = new StringBuilder();
            sb.Append("<speak>");

            if (attributes.Count > 0)
            {
                var speechOpeningTag = "<prosody " + string.Join(" ", attributes) + ">";
                sb.Append(speechOpeningTag);
                sb.Append(text);
                sb.Append("</prosody>");
            }
            else
            {
                sb.Append(text);
            }

            sb.Append("</speak>");
            speakRequest.Label = sb.ToString();
            speakRequest.TextLength = speakRequest.Text.Length;
            speakRequest.MarkupLength = sb.Length;

            // Marked as SSML because the text sent is the markup built above, not the plain input.
            request.TextType = TextType.Ssml;
            request.Text = speakRequest.Label;
            var synthesizeSpeechResponse = await _client.SynthesizeSpeechAsync(request);
            using (var memoryStream = new MemoryStream())
            {
                await synthesizeSpeechResponse.AudioStream.CopyToAsync(memoryStream);
                var audioData = memoryStream.ToArray();
                var waveFormat = new WaveFormat(16000, 16, 1);
                var waveProvider = new BufferedWaveProvider(waveFormat);
                waveProvider.BufferLength = audioData.Length;
                waveProvider.ReadFully = false;
                // GetBuffer can be longer than the data, so only memoryStream.Length bytes are
                // added; the buffer was sized to fit exactly that many.
                waveProvider.AddSamples(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                speakRequest.AudioFormat = waveFormat;
                speakRequest.AudioData = audioData;
                PlayOnDefaultDevice(waveProvider, VoiceType.AmazonPolly, speakRequest.DeviceId, speakRequest.Volume);
            }
        }
    }
