using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RensazaCommon.Extensions.System.Threading.Tasks
{
    /// <summary>
    /// Extensions of tasks.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Blocks until every task of <paramref name="This"/> is done; their failures are thrown together as an <see cref="global::System.AggregateException"/>.
        /// </summary>
        public static void WaitAll(this IEnumerable<Task> This)
            => Task.WaitAll(This.ToArray());
    }
}
