// Each channel plays its clip through NAudio: an MP3 reader (ACM decompression) feeding a
// WaveOutEvent. Where no output can be opened (a machine without a sound card; under Mono, which
// has no winmm or msacm32), the failure is logged once and from then on the player only keeps
// time: a clip counts as playing on its channel for the length read from its MP3 frames,
// measured by the game clock.
namespace MG_Liquidator
{
    using System;
    using System.IO;
    using GTA;
    using NAudio.Wave;

    public static class AudioPlayer
    {
        // Channels 0 to 2: the clip's start (game time), its length in ms, whether it loops, and
        // whether the channel holds a clip at all.
        private static readonly int[] startedAt = new int[3];
        private static readonly int[] lengthMs = new int[3];
        private static readonly bool[] looping = new bool[3];
        private static readonly bool[] playing = new bool[3];

        // Each channel's output and the reader feeding it, while the channel plays through one.
        private static readonly WaveOutEvent[] outputs = new WaveOutEvent[3];
        private static readonly Mp3FileReaderBase[] readers = new Mp3FileReaderBase[3];

        // Set once an output could not be opened: every later clip keeps time on the clock.
        private static bool noOutput;

        /// <summary>
        /// Starts a clip on a channel, cutting the one that channel was playing. A clip that
        /// cannot be read is logged and has length 0: it reports playing only at the game time it
        /// started, so a caller's "wait until playing" and "wait until stopped" loops both end.
        /// </summary>
        public static void Play(string path, int channel, bool loop)
        {
            Release(channel);
            lengthMs[channel] = ReadLength(path);
            startedAt[channel] = Game.GameTime;
            looping[channel] = loop;
            playing[channel] = true;
            if (noOutput || lengthMs[channel] == 0) return;
            try
            {
                readers[channel] = new Mp3FileReaderBase(path.Replace('\\', Path.DirectorySeparatorChar), format => new AcmMp3FrameDecompressor(format));
                outputs[channel] = new WaveOutEvent();
                outputs[channel].Init(loop ? new Loop(readers[channel]) : readers[channel]);
                outputs[channel].Play();
            }
            catch (Exception e)
            {
                Release(channel);
                noOutput = true;
                MG_Log.Write($"ERROR: No sound output, clips only keep time on the game clock: {e.GetType().Name}: {e.Message}");
            }
        }

        /// <summary>
        /// A clip on an output plays as long as the output does. On the clock, a looping clip
        /// plays until Cleanup; any other until its length has passed.
        /// </summary>
        public static bool IsPlaying(int channel)
        {
            if (outputs[channel] != null) return outputs[channel].PlaybackState == PlaybackState.Playing;
            return playing[channel] && (looping[channel] || Game.GameTime - startedAt[channel] <= lengthMs[channel]);
        }

        public static void Cleanup()
        {
            for (int channel = 0; channel < outputs.Length; channel++) Release(channel);
            Array.Clear(playing, 0, playing.Length);
        }

        /// <summary>
        /// Stops the channel's output and releases it and its reader.
        /// </summary>
        private static void Release(int channel)
        {
            outputs[channel]?.Dispose();
            readers[channel]?.Dispose();
            outputs[channel] = null;
            readers[channel] = null;
        }

        /// <summary>
        /// Reads a clip over and over: at its end it rewinds to its start.
        /// </summary>
        private sealed class Loop : IWaveProvider
        {
            private readonly WaveStream clip;

            public Loop(WaveStream clip) { this.clip = clip; }

            public WaveFormat WaveFormat => clip.WaveFormat;

            public int Read(byte[] buffer, int offset, int count)
            {
                int read = 0;
                while (read < count)
                {
                    int n = clip.Read(buffer, offset + read, count - read);
                    if (n == 0 && clip.Position == 0) break;
                    if (n == 0) clip.Position = 0;
                    read += n;
                }
                return read;
            }
        }

        /// <summary>
        /// Sums the samples of every MPEG audio frame after a leading ID3v2 tag. The paths use
        /// backslashes and are relative to the working folder, so they are turned into this
        /// system's separators. A first frame holding a Xing/Info header carries no audio.
        /// </summary>
        private static int ReadLength(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path.Replace('\\', Path.DirectorySeparatorChar)))
                {
                    Id3v2Tag.ReadTag(stream);
                    long samples = 0;
                    int sampleRate = 0;
                    Mp3Frame frame = Mp3Frame.LoadFromStream(stream);
                    if (frame != null && XingHeader.LoadXingHeader(frame) != null) frame = Mp3Frame.LoadFromStream(stream);
                    for (; frame != null; frame = Mp3Frame.LoadFromStream(stream))
                    {
                        samples += frame.SampleCount;
                        sampleRate = frame.SampleRate;
                    }
                    if (sampleRate == 0) MG_Log.Write($"ERROR: No MP3 frames in {path}.");
                    return sampleRate == 0 ? 0 : (int)(samples * 1000 / sampleRate);
                }
            }
            catch (Exception e)
            {
                MG_Log.Write($"ERROR: Cannot read {path}: {e.Message}");
                return 0;
            }
        }
    }
}
