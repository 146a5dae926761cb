using System;

namespace RensazaCommon.Concurrency.Interfaces
{
    /// <summary>
    /// Runs actions concurrently, to be waited for together.
    /// </summary>
    public interface ITaskWaiter
    {
        /// <summary>
        /// Starts <paramref name="Action"/> concurrently with the others.
        /// </summary>
        void Run(Action Action);
    }
}
