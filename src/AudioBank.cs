/*
 * Loads the web-shooter WAV clips once, in the static constructor, giving each its own
 * DirectSoundOut output, and plays one picked at random on request. PlayWebSound does nothing
 * unless UseAudio has been set to true and at least one clip was found on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace Spiderman
{
    public static class AudioBank
    {
        private const string Path = "./scripts/Spiderman/Audio/";

        private static readonly List<AudioFile> _webShooterSounds = new List<AudioFile>();
        private static readonly string[] _webShooterFiles =
        {
            "web_shooter1.wav", "web_shooter2.wav", "web_shooter3.wav"
        };
        private static readonly Random _random = new Random();

        /// <summary>
        /// Missing files are skipped, so the list can end up holding anywhere from zero to three
        /// clips.
        /// </summary>
        static AudioBank()
        {
            foreach (var filename in _webShooterFiles)
            {
                var fullPath = Path + filename;
                if (!File.Exists(fullPath))
                    continue;

                var reader = new WaveFileReader(fullPath);
                var output = new DirectSoundOut();
                var channel = new WaveChannel32(reader);
                output.Init(channel);
                var file = new AudioFile(channel, output);
                _webShooterSounds.Add(file);
            }
        }

        public static bool UseAudio { private get; set; }

        public static void PlayWebSound()
        {
            if (!UseAudio) return;
            if (_webShooterSounds.Count == 0) return;

            // Random.Next(count) returns a value from 0 to count - 1, so with two loaded clips the
            // index is 0 or 1.
            var file = _webShooterSounds[_random.Next(_webShooterSounds.Count)];
            // Rewinding before Play lets the same clip sound again from its start after an earlier
            // play.
            file.Channel.Position = 0;
            file.Channel.CurrentTime = TimeSpan.Zero;
            file.Channel.Volume = 0.5f;
            file.Output.Play();
        }
    }

    public class AudioFile
    {
        public AudioFile(WaveChannel32 channel, DirectSoundOut output)
        {
            Channel = channel;
            Output = output;
        }

        public WaveChannel32 Channel { get; }

        public DirectSoundOut Output { get; }
    }
}
