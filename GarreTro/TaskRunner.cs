/*
 * Runs queued actions either as thread-pool tasks or one after another on the calling thread. It
 * then stops an EventTimer, stores its trimmed text in Duration and calls an optional completion
 * action. CompleteWith carries every run, and both Run methods call it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;

namespace GarreTro
{
    public class TaskRunner
    {
        /// <summary>
        /// Empty until a run completes; in parallel mode it is written later from a pool thread.
        /// </summary>
        public string Duration { get; set; } = "";

        private List<Action> m_actions = new List<Action>();
        private readonly bool m_multiThreaded;

        public TaskRunner(bool multiThreaded = true) => m_multiThreaded = multiThreaded;
        public void Add(Action action) => m_actions.Add(action);
        public void Clear() => m_actions.Clear();
        public void Run()
        {
            CompleteWith(null, ThreadPriority.Normal);
        }
        public void CompleteWith(Action completeAction,
            ThreadPriority priority = ThreadPriority.Normal)
        {
            EventTimer duration = new EventTimer();
            // The timer stops before completeAction runs, so Duration leaves out the completion
            // action.
            Action continueWithAction = () =>
            {
                duration.Stop();
                Duration = duration.GetDurationTrim(false, true);
                completeAction?.Invoke();
            };
            Action<Action, string> threadWrapperAction = (action, title) =>
            {
                // The requested priority applies only while the wrapped action runs.
                ThreadPriority prevPriority = Thread.CurrentThread.Priority;

                Thread.CurrentThread.Priority = priority;
                // The thread name is set and not restored.
                Thread.CurrentThread.Name = "TaskRunner " + title;
                try { action?.Invoke(); }
                // The priority is restored even if the action throws.
                finally { Thread.CurrentThread.Priority = prevPriority; }
            };
            List<Task> tasks = new List<Task>();

            // In sequential mode, an exception from an action leaves this method at once, so later
            // actions and completeAction do not run.
            foreach(Action action in m_actions)
            {
                if (m_multiThreaded)
                    tasks.Add(Task.Run(() => threadWrapperAction(action, "Action")));
                else
                    action?.Invoke();
            }
            // In parallel mode this returns at once, before the actions finish. Duration and
            // completeAction run later on a pool thread, and only if no action failed, as in
            // sequential mode.
            if (m_multiThreaded)
                Task.WhenAll(tasks).ContinueWith(antecedant => threadWrapperAction(continueWithAction, "Continue"), TaskContinuationOptions.OnlyOnRanToCompletion);
            else
            { 
                continueWithAction?.Invoke();
            }
        }
        /// <summary>
        /// Queues one action on a new multi-threaded runner and returns before it finishes.
        /// </summary>
        public static void Run(Action task, Action completeAction = null,
            ThreadPriority priority = ThreadPriority.Normal)
        {
            TaskRunner runner = new TaskRunner();

            runner.Add(task);
            runner.CompleteWith(completeAction, priority);
        }
    }
}
