/*
 * Exercises the shared TaskManager.Instance with a 40 ms period and counts the runs of registered
 * tasks with interlocked counters. Reaches waits up to five seconds for a count. CountAfter
 * samples a counter after a sleep, and two equal samples show that a task has stopped. Every test
 * unregisters or stops its tasks at the end.
 */
using System;
using System.Threading;
using EvdaRen;
using Xunit;

namespace EvdaRen.Tests
{
    public class TaskManagerTests
    {
        /// <summary>
        /// Every test class instance gets the same manager, so the period set below applies to all
        /// the tests.
        /// </summary>
        private readonly TaskManager manager = TaskManager.Instance;

        public TaskManagerTests()
        {
            manager.Period = TimeSpan.FromMilliseconds(40);
        }

        private static int CountAfter(ref int counter, int milliseconds)
        {
            Thread.Sleep(milliseconds);
            // The task increments the counter on another thread, so the read is volatile.
            return Volatile.Read(ref counter);
        }

        /// <summary>
        /// Waits up to five seconds for the counter to reach the count, so a busy machine does not fail the test.
        /// </summary>
        private static bool Reaches(ref int counter, int count)
        {
            for (int waited = 0; waited < 5000 && Volatile.Read(ref counter) < count; waited += 20) Thread.Sleep(20);
            return Volatile.Read(ref counter) >= count;
        }

        [Fact]
        public void OneShotTaskRunsOnceAndRestartRunsItAgain()
        {
            int runs = 0;
            // With the arguments true, false, false the test expects one run right away and none
            // after it.
            uint id = manager.RegisterTask(() => Interlocked.Increment(ref runs), true, false, false);
            Assert.True(Reaches(ref runs, 1));
            // 300 ms is more than seven periods, and the count must still be exactly one.
            Assert.Equal(1, CountAfter(ref runs, 300));

            manager.RestartTask(id);
            Assert.True(Reaches(ref runs, 2));
            Assert.Equal(2, CountAfter(ref runs, 300));
            manager.UnregisterTask(id);
        }

        [Fact]
        public void TaskRegisteredWithoutRunNowWaitsForRestart()
        {
            int runs = 0;
            uint id = manager.RegisterTask(() => Interlocked.Increment(ref runs), false, false, false);
            // With the first flag false, no run may happen within 200 ms.
            Assert.Equal(0, CountAfter(ref runs, 200));

            manager.RestartTask(id);
            Assert.True(Reaches(ref runs, 1));
            manager.UnregisterTask(id);
        }

        [Fact]
        public void RepeatingTaskRunsUntilUnregistered()
        {
            int runs = 0;
            // With the default arguments the test expects the task to repeat.
            uint id = manager.RegisterTask(() => Interlocked.Increment(ref runs));
            Assert.True(Reaches(ref runs, 3));

            manager.UnregisterTask(id);
            // The first sample is taken 100 ms after unregistering, so a run already under way can
            // finish; after that, the count must not change.
            int stopped = CountAfter(ref runs, 100);
            Assert.Equal(stopped, CountAfter(ref runs, 300));
        }

        [Fact]
        public void PauseStopsOnlyRepeatingTasksAndRunAllPausedStartsThemAgain()
        {
            int repeating = 0, once = 0;
            uint repeatingID = manager.RegisterTask(() => Interlocked.Increment(ref repeating));
            uint onceID = manager.RegisterTask(() => Interlocked.Increment(ref once), false, false, false);

            // Only the repeating task should stop; the other task was registered without a run.
            manager.PauseAllRunningTasks(PauseKind.IfRepeating);
            int paused = CountAfter(ref repeating, 100);
            Assert.Equal(paused, CountAfter(ref repeating, 300));

            manager.RunAllPausedTasks();
            Assert.True(Reaches(ref repeating, paused + 2));
            // Resuming paused tasks must not start the task that was never run.
            Assert.Equal(0, once);

            manager.StopAllTasks();
            int stopped = CountAfter(ref repeating, 100);
            Assert.Equal(stopped, CountAfter(ref repeating, 300));
            // After StopAllTasks, restarting the one-shot task must not run it within 200 ms.
            manager.RestartTask(onceID);
            Assert.Equal(0, CountAfter(ref once, 200));
        }
    }
}
