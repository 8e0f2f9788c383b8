/*
 * Chooses between real threads and a single-threaded emulation behind one abstract API. A
 * process-wide instance is stored with InitSingleton and read back with GetSingleton. Subclasses
 * create thread handles and futures, and Tick drives the single-threaded variant.
 */
using System;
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
    /// Multithread / MonoThread
    /// </summary>
    public abstract class TThreadScheduler
    {
        protected readonly ILog LoggerOrNull;

        private static TThreadScheduler m_This;

        /// <summary>
        /// Replaces any earlier instance. GetSingleton returns null until this has been called.
        /// </summary>
        public static void InitSingleton(TThreadScheduler threadScheduler)
        {
            m_This = threadScheduler;
        }

        public static TThreadScheduler GetSingleton()
        {
            return m_This;
        }

        public abstract bool IsMultithread { get; }

        public TThreadScheduler(ILog loggerOrNull)
        {
            LoggerOrNull = loggerOrNull;
        }

        public abstract void Tick();

        public abstract TThreadHandle CreateThread(string name, Func<int> actionToRepeatReturnSleepMillisecond);

        public abstract TFuture<T> CreateFuture<T>(string name, Func<T> func);
    }
}
