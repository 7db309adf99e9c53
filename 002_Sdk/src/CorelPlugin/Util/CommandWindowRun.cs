using System;
using System.Windows.Threading;

namespace CorelPlugin.Util
{
    /// <summary>
    /// Runs a window command later on the current dispatcher.
    /// </summary>
    public class CommandWindowRun
    {
        private readonly Action action;

        public CommandWindowRun(Action action)
        {
            this.action = action;
        }

        /// <summary>
        /// Queues the action and returns at once.
        /// </summary>
        public void Run()
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(action);
        }
    }
}
