/*
 * Base for a named repeating job. The job's action returns how many milliseconds to wait before
 * its next run. The handle holds a shutdown flag that subclasses' loops or schedulers read to
 * stop. Start and Join are left to the threaded and single-threaded variants.
 */
using System;
using System.Threading;
using Common.Helper;
using Common.Base;
using Common.RealTime;
using Common.Unit;
using Common.World;
using Common.Interface;
using Common.Generic;
using Common.CommandBase;

namespace Common.Lib
{
    /// <summary>
    /// Multithread class
    /// </summary>
    public abstract class TThreadHandle : TSuper
    {
        public readonly string Name;
        protected readonly Func<int> ActionToRepeatReturnSleepMillisecond;
        protected readonly ILog LoggerOrNull;
        /// <summary>
        /// Set to true only by AskShutdown and never cleared afterwards.
        /// </summary>
        private bool m_IsShutdownAsked;

        internal TThreadHandle(string name, Func<int> actionToRepeatReturnSleepMillisecond, ILog loggerOrNull)
        {
            ActionToRepeatReturnSleepMillisecond = actionToRepeatReturnSleepMillisecond;
            m_IsShutdownAsked = false;
            LoggerOrNull = loggerOrNull;
            Name = name;
        }

        public bool IsShutdownAsked
        {
            get
            {
                return m_IsShutdownAsked;
            }
        }

        /// <summary>
        /// Only raises the flag and does not wait for the work to stop. Call Join afterwards to
        /// wait for a real thread to finish.
        /// </summary>
        public void AskShutdown()
        {
            if (LoggerOrNull != null)
            {
                LoggerOrNull.Log(-1, () => Name + " thread = " + System.Threading.Thread.CurrentThread.ManagedThreadId + " ask shutdown");
            }

            m_IsShutdownAsked = true;
        }

        public abstract void Start();

        public abstract void Join();
    }
}
