/*
 * Tests that a start creates Main and the other scripts, ticks them for 300 frames, and logs no
 * error.
 */
using System.Linq;
using GTA;
using Xunit;

namespace MG_Liquidator.Tests
{
    public class StartTests
    {
        [Fact]
        public void HostCreatesMainAndEveryScriptAndTicksThem()
        {
            HostRun.Start();
            HostRuntime.RunFrames(300);

            var names = HostRuntime.Scripts.Select(s => s.GetType().Name).ToList();
            Assert.Contains("Main", names);
            Assert.Contains("PhoneContactScript", names);
            Assert.Contains("ActionKeyScript", names);
            Assert.DoesNotContain("[error]", HostRun.Output.ToString());
        }
    }
}
