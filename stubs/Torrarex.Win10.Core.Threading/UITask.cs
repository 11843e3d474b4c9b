// Stand-in (a replacement written for this build) for the maker's Core UI-thread helper (not to be
// had here): there is no UI thread here, so the work runs on the caller's thread.
using System;
using System.Threading.Tasks;

namespace Torrarex.Win10.Core.Threading
{
    public static class UITask
    {
        public static Task Run(Action action)
        {
            action();
            return Task.CompletedTask;
        }

        public static Task Run(Func<Task> action)
        {
            return action();
        }

        public static Task<T> Run<T>(Func<Task<T>> action)
        {
            return action();
        }
    }
}
