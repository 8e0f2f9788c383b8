/*
 * Debug assertion helpers. A failed check builds a message with the current call stack and passes
 * it to the m_OnAssertionFailed handler if one is set. Without a handler, Assert writes the
 * message to the console and throws TContractException, while the soft variant never throws.
 * Because of [Conditional("DEBUG")], calls and their argument expressions are removed from builds
 * without DEBUG.
 */
using System;
using System.Diagnostics;

using Common.Helper;

/// <summary>
/// Used in Debug build only
/// </summary>
public class Contract
{
    /// <summary>
    /// If an assertion happens, this method is called.
    /// </summary>
    public static Action<string> m_OnAssertionFailed;

    /// <summary>
    /// Get call stack as string using .NET StackTrace
    /// </summary>
    public static string GetCallStack()
    {
        StackTrace st = new StackTrace();
        string res = THelperStackFrame.TraceStack( st );
        return res;
    }

    [Conditional( "DEBUG" )]
    public static void SendAssertWithoutSideEffect_IFN( bool parCondition )
    {
        // With no handler set, a failed soft assertion does nothing at all.
        if (!parCondition)
        {
            string message = "soft assertion failed";
            if (m_OnAssertionFailed != null)
            {
                m_OnAssertionFailed( message + Environment.NewLine + GetCallStack() );
            }
        }
    }

    [Conditional( "DEBUG" )]
    public static void Assert( bool parCondition )
    {
        if (!parCondition)
        {
            string message = "assertion failed";
            if (m_OnAssertionFailed != null)
            {
                m_OnAssertionFailed( message + Environment.NewLine + GetCallStack() );
                // A handler replaces the exception, so execution continues past the failed
                // assertion.
                return;
            }
            else
            {
                Console.WriteLine( message );
                throw new TContractException( message );
            }
        }
    }

    /// <summary>
    /// If no handler is set, will throw an exception when assertion fails
    /// </summary>
    [Conditional( "DEBUG" )]
    public static void Assert( bool parCondition, Func<string> getAssertionDetail )
    {
        // The detail delegate runs only on failure, so building the message costs nothing when the
        // condition holds; a null delegate leaves only the prefix.
        if (!parCondition)
        {
            string message = "assertion failed: ";
            if (getAssertionDetail != null)
            {
                message = message + getAssertionDetail();
            }

            if (m_OnAssertionFailed != null)
            {
                m_OnAssertionFailed( message + Environment.NewLine + GetCallStack() );
                return;
            }
            else
            {
                Console.WriteLine( message );
                throw new TContractException( message );
            }
        }
    }

    /// <summary>
    /// Thrown by Assert only when no handler is set.
    /// </summary>
    public class TContractException : Exception
    {
        public TContractException()
        {
        }

        public TContractException( string message ) : base( message )
        {
        }
        public TContractException( string message, Exception innerException ) : base( message, innerException )
        {
        }
    }
}
