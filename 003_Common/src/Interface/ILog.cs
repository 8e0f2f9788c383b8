/*
 * Leveled logger that takes messages as Func<string>, so callers can defer building the text. It
 * also logs exceptions and lets handlers subscribe to them.
 */
using System;
using Common.Unit;
using Common.World;

namespace Common.Interface
{
    public interface ILog
    {
        int Level { get; }
        void Log(int logLevel, Func<string> messageFunc);
        void LogException(Exception e, Func<string> messageFunc);
        void AddOnExceptionLogged(OnExceptionLogged onExceptionLogged);
    }
}
