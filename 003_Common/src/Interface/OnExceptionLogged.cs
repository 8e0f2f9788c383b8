/*
 * Handler signature for an exception and its deferred message; ILog.AddOnExceptionLogged takes it.
 */
using System;
using Common.Unit;
using Common.World;

namespace Common.Interface
{
    public delegate void OnExceptionLogged(Exception e, Func<string> messageFunc);
}
