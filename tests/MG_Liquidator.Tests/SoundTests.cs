/*
 * Tests that AudioPlayer plays a clip on the game clock for the clip's length, measured frame by
 * frame, and then reports it stopped.
 */
using GTA;
using Xunit;

namespace MG_Liquidator.Tests
{
    public class SoundTests
    {
        // Sounds.PhoneBeep is 16 MPEG 2.5 layer III frames of 576 samples at 8 kHz: 1152 ms.
        [Fact]
        public void AClipPlaysForItsLengthOnTheGameClockAndThenEnds()
        {
            HostRun.Start();
            int start = HostRuntime.GameTime;
            AudioPlayer.Play(Sounds.PhoneBeep, 0, false);
            // The clip was started on slot 0, so slot 1 stays idle.
            Assert.False(AudioPlayer.IsPlaying(1));
            while (HostRuntime.GameTime - start <= 1152)
            {
                Assert.True(AudioPlayer.IsPlaying(0), $"stopped at {HostRuntime.GameTime - start} ms");
                HostRuntime.RunFrame();
            }
            Assert.False(AudioPlayer.IsPlaying(0));
            // It ends after 1152 ms, at most one frame of up to 16 ms later.
            Assert.InRange(HostRuntime.GameTime - start, 1153, 1152 + 16);
        }
    }
}
