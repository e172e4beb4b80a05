// No sound is output: the machines this mod is built and tested on have no sound card, so the
// player only keeps time. A clip counts as playing on its channel for the length read from its
// MP3 frames (NAudio), measured by the game clock, which Script.Wait advances.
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

        /// <summary>
        /// Starts a clip on a channel, cutting the one that channel was playing. A clip that
        /// cannot be read is logged and has length 0: it reports playing only at the game time it
        /// started, so a caller's "wait until playing" and "wait until stopped" loops both end.
        /// </summary>
        public static void Play(string path, int channel, bool loop)
        {
            lengthMs[channel] = ReadLength(path);
            startedAt[channel] = Game.GameTime;
            looping[channel] = loop;
            playing[channel] = true;
        }

        /// <summary>
        /// A looping clip plays until Cleanup; any other until its length has passed.
        /// </summary>
        public static bool IsPlaying(int channel)
        {
            return playing[channel] && (looping[channel] || Game.GameTime - startedAt[channel] <= lengthMs[channel]);
        }

        public static void Cleanup()
        {
            Array.Clear(playing, 0, playing.Length);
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
