using GTA;
using Xunit;

namespace MG_Liquidator.Tests
{
    public class SoundTests
    {
        [Fact]
        public void AClipPlaysForItsLengthOnTheGameClockAndThenEnds()
        {
            HostRun.Start();
            int start = HostRuntime.GameTime;
            AudioPlayer.Play(Sounds.PhoneBeep, 0, false);
            Assert.True(AudioPlayer.IsPlaying(0));
            Assert.False(AudioPlayer.IsPlaying(1));
            HostRuntime.RunFrame();
            Assert.True(AudioPlayer.IsPlaying(0));
            while (AudioPlayer.IsPlaying(0) && HostRuntime.GameTime < start + 60000) HostRuntime.RunFrame();
            Assert.False(AudioPlayer.IsPlaying(0));
            Assert.InRange(HostRuntime.GameTime - start, 32, 59999);
        }
    }
}
