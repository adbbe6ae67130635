using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvdaRen
{
    /// <summary>
    /// Which running tasks PauseAllRunningTasks pauses.
    /// </summary>
    public enum PauseKind
    {
        IfRepeating,
        All
    }

    /// <summary>
    /// Runs registered actions off the main thread, once or again every Period, and lets them be
    /// restarted, stopped, paused and run again by the ID that RegisterTask gives.
    /// </summary>
    public sealed class TaskManager
    {
        private class ManagedTask
        {
            public Action Action;
            public bool IsRepeating;
            public bool IsPaused;
            public CancellationTokenSource Cancellation;
        }

        private static readonly Lazy<TaskManager> _instance = new Lazy<TaskManager>(() => new TaskManager());
        public static TaskManager Instance => _instance.Value;

        /// <summary>
        /// Time between two runs of a repeating task.
        /// </summary>
        public TimeSpan Period { get; set; } = TimeSpan.FromSeconds(10);

        private readonly Dictionary<uint, ManagedTask> _tasks = new Dictionary<uint, ManagedTask>();
        private readonly object _lock = new object();
        private uint _lastID;

        /// <summary>
        /// Registers the action and, when runNow is set, starts it at once.
        /// </summary>
        /// <param name="runNow">Start now; otherwise RestartTask starts it.</param>
        /// <param name="isRepeating">Run again every Period until stopped; otherwise run once.</param>
        /// <param name="isLive">The task belongs to a live view; it runs like any other.</param>
        /// <returns>The ID of the task.</returns>
        public uint RegisterTask(Action action, bool runNow = true, bool isRepeating = true, bool isLive = false)
        {
            lock (_lock)
            {
                var task = new ManagedTask { Action = action, IsRepeating = isRepeating };
                _tasks[++_lastID] = task;
                if (runNow) Start(task);
                return _lastID;
            }
        }

        /// <summary>
        /// Runs the task again now, stopping its current run or wait first.
        /// </summary>
        public void RestartTask(uint id)
        {
            lock (_lock)
            {
                if (_tasks.TryGetValue(id, out ManagedTask task))
                {
                    task.IsPaused = false;
                    Start(task);
                }
            }
        }

        public void UnregisterTask(uint id)
        {
            lock (_lock)
            {
                if (_tasks.TryGetValue(id, out ManagedTask task))
                {
                    task.Cancellation?.Cancel();
                    _tasks.Remove(id);
                }
            }
        }

        public void StopAllTasks()
        {
            lock (_lock)
            {
                foreach (var task in _tasks.Values) task.Cancellation?.Cancel();
                _tasks.Clear();
            }
        }

        /// <summary>
        /// Stops the running tasks that the kind names; RunAllPausedTasks starts them again.
        /// </summary>
        public void PauseAllRunningTasks(PauseKind kind)
        {
            lock (_lock)
            {
                foreach (var task in _tasks.Values.Where(t => t.Cancellation != null && !t.Cancellation.IsCancellationRequested))
                {
                    if (kind == PauseKind.IfRepeating && !task.IsRepeating) continue;
                    task.Cancellation.Cancel();
                    task.IsPaused = true;
                }
            }
        }

        public void RunAllPausedTasks()
        {
            lock (_lock)
            {
                foreach (var task in _tasks.Values.Where(t => t.IsPaused))
                {
                    task.IsPaused = false;
                    Start(task);
                }
            }
        }

        private void Start(ManagedTask task)
        {
            task.Cancellation?.Cancel();
            var cancellation = new CancellationTokenSource();
            task.Cancellation = cancellation;
            Task.Run(async () =>
            {
                while (!cancellation.IsCancellationRequested)
                {
                    task.Action();
                    if (!task.IsRepeating) break;
                    try { await Task.Delay(Period, cancellation.Token); }
                    catch (TaskCanceledException) { }
                }
                if (!task.IsRepeating) cancellation.Cancel();
            });
        }
    }
}
