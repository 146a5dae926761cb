using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using RensazaCommon.Concurrency.Interfaces;

namespace RensazaCommon.Concurrency
{
    /// <summary>
    /// Runs actions concurrently and waits for all of them; an action may start more actions on the same waiter while it runs.
    /// </summary>
    public sealed class TaskWaiter : ITaskWaiter, IDisposable
    {
        private readonly ConcurrentQueue<Task> _Tasks = new ConcurrentQueue<Task>();

        public void Run(Action Action)
            => _Tasks.Enqueue(Task.Run(Action));

        /// <summary>
        /// Blocks until every action started by <see cref="Run(Action)"/> has finished, those started while waiting included; the failures of all of them are thrown together as an <see cref="AggregateException"/>.
        /// </summary>
        public void Wait()
        {
            var Failures = new ConcurrentQueue<Exception>();
            while (_Tasks.TryDequeue(out Task Task))
            {
                try
                {
                    Task.Wait();
                }
                catch (AggregateException Exception)
                {
                    foreach (var Inner in Exception.InnerExceptions)
                    {
                        Failures.Enqueue(Inner);
                    }
                }
            }

            if (!Failures.IsEmpty)
            {
                throw new AggregateException(Failures);
            }
        }

        /// <summary>
        /// Waits for the actions that are still running.
        /// </summary>
        public void Dispose()
        {
            while (_Tasks.TryDequeue(out Task Task))
            {
                try
                {
                    Task.Wait();
                }
                catch (AggregateException)
                {
                }
            }
        }
    }
}
