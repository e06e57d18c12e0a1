/*
 * Checks that each machine state reports the building, connected, can-print, printing, paused and
 * configurable flags its table row expects. It also checks that a cloned state is a separate
 * object that still equals the original, and that a progress event formats its command counts and
 * times as one line of text.
 */
using System.Linq;
using S3GLib.Machine;
using Xunit;

namespace Tests
{
    public class MachineStateTests
    {
        [Fact]
        public void EachStateAllowsWhatItsRulesSay()
        {
            // state: building, connected, can print, printing, paused, configurable
            var rules = new (MachineState.State, bool[])[]
            {
                (MachineState.State.NOT_ATTACHED,     new[] { false, false, false, false, false, false }),
                (MachineState.State.CONNECTING,       new[] { false, false, false, false, false, false }),
                (MachineState.State.READY,            new[] { false, true,  true,  false, false, true  }),
                (MachineState.State.BUILDING,         new[] { true,  true,  false, true,  false, false }),
                (MachineState.State.BUILDING_OFFLINE, new[] { true,  false, false, true,  false, false }),
                (MachineState.State.PAUSED,           new[] { true,  true,  false, true,  true,  false }),
                (MachineState.State.ERROR,            new[] { false, true,  false, false, false, true  }),
            };
            foreach (var rule in rules)
            {
                MachineState state = new MachineState(rule.Item1);
                // The flags are read in the same order as the columns named above the table, so
                // adding a flag means extending every row and this array together.
                bool[] actual = { state.isBuilding(), state.isConnected(), state.canPrint(), state.isPrinting(), state.isPaused(), state.isConfigurable() };
                // The state name is the failure message, so a broken row names its own state.
                Assert.True(rule.Item2.SequenceEqual(actual), rule.Item1.ToString());
            }

            MachineState ready = new MachineState(MachineState.State.READY);
            // Clone returns object, so the cast is needed before equals can be called.
            MachineState copy = (MachineState)ready.Clone();
            Assert.NotSame(ready, copy);
            Assert.True(copy.equals(ready));
            Assert.False(copy.equals(new MachineState(MachineState.State.ERROR)));
        }

        [Fact]
        public void ProgressTextShowsCountsElapsedAndRemainingTime()
        {
            // Worked: 3725 s is 1:02:05 elapsed, and 7200 − 3725 = 3475 s is the 0:57:55
            // remaining; the counts 12 and 340 are right-aligned in fields seven wide.
            MachineProgressEvent progress = new MachineProgressEvent(3725, 7200, 12, 340);

            Assert.Equal("Commands:      12 /     340     |     Elapsed time: 1:02:05     |     Time remaining: 0:57:55", progress.toString());
        }
    }
}
