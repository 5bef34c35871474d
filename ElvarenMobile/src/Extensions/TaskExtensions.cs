using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Elvaren.Mobile.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets two tasks be awaited together: var (a, b) = await (taskA, taskB);
        /// </summary>
        public static TaskAwaiter<(T1, T2)> GetAwaiter<T1, T2>(this (Task<T1>, Task<T2>) tasks)
        {
            async Task<(T1, T2)> WhenBoth()
            {
                await Task.WhenAll(tasks.Item1, tasks.Item2);
                return (tasks.Item1.Result, tasks.Item2.Result);
            }

            return WhenBoth().GetAwaiter();
        }
    }
}
