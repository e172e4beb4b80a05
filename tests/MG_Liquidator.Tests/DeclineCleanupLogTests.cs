/*
 * Tests two things. First, repeated declines of the contact's offer are counted until calls are
 * blocked, after which a call only insults the player. Second, MG_Log.Error writes the message,
 * the exception text and the stack trace to the log file beside the mod.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using Xunit;

namespace MG_Liquidator.Tests
{
    public class DeclineCleanupLogTests
    {
        /// <summary>
        /// Screen lines pile up during a test, so each reply adds one to the count.
        /// </summary>
        static int Lines(string text) => HostRuntime.ScreenLines.Count(l => l.Contains(text));

        [Fact]
        public void DeclinesAreAnsweredAndCountedThenCallsAreBlockedAndOnlyInsult()
        {
            HostRun.Start();
            // Earlier tests may have left declines or a block in the static state.
            GameState.DeclineCount = 0;
            GameState.CallsBlocked = false;
            for (int i = 1; i <= 3; i++)
            {
                HostRun.Call(Keys.D0);
                Assert.Equal(i, GameState.DeclineCount);
                Assert.Equal(i, Lines("Mission declined"));
                Assert.False(GameState.CallsBlocked);
            }
            Assert.False(LiquidatorMission.MissionActive);
            // Over the three declines the insult speech was played exactly once.
            Assert.Equal(1, Function.Log.Count(c => c.Args.Contains("GENERIC_INSULT_HIGH")));

            // The fourth decline blocks calls without a reply; the next call only insults.
            HostRun.Call(Keys.D0);
            Assert.True(GameState.CallsBlocked);
            Assert.Equal(3, Lines("Mission declined"));
            // Menu headers counted before the call so the next check is relative.
            int menus = Lines("Select contract");
            HostRun.Call();
            // No new menu header was shown: the blocked call opens no menu.
            Assert.Equal(menus, Lines("Select contract"));
            Assert.Contains(Function.Log, c => c.Args.Contains("GENERIC_FUCK_YOU"));
            // The blocked call still enables the cellphone again afterwards.
            Assert.False(PlayerState.DisableCellphone);
            // Restores the static state so later tests can call the contact.
            GameState.CallsBlocked = false;
            GameState.DeclineCount = 0;
        }

        [Fact]
        public void AnErrorIsWrittenWithItsStackToTheLogBesideTheMod()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(MG_Log).Assembly.Location), "MG_Liquidator.log");
            Exception error = null;
            // Thrown and caught so the exception has a stack trace to log.
            try { throw new InvalidOperationException("no candidate"); }
            catch (Exception e) { error = e; }

            MG_Log.Error("Error in SearchTarget", error);

            string log = File.ReadAllText(file);
            // The expected format is the message, a pipe, the exception message, a new line, and
            // then the stack trace.
            Assert.Contains("ERROR: Error in SearchTarget | Exception: no candidate" + Environment.NewLine + error.StackTrace, log);
        }
    }
}
