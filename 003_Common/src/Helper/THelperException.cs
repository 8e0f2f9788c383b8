/*
 * Formats an exception into one string: its type, message and Data count, the error codes when it
 * is a SocketException, and the stack trace, then each inner exception in turn by recursion.
 */
using System;
using System.Net.Sockets;

namespace Common.Helper
{
	public class THelperException
	{
		public static string TraceException( Exception e, Func< string > messageFunc )
		{
			// messageFunc is called once, and its text comes before the exception details.
			return "EXCEPTION CONTEXT " + messageFunc() + Environment.NewLine + TraceException( e ); ;
		}

		public static string TraceException( Exception e )
		{
			string message = "EXCEPTION " + e.GetType().Name + " " + e.Message + " Data.Count=" + e.Data.Count;

			if ( e is SocketException )
			{
				message += Environment.NewLine + "SocketErrorCode=" + ( e as SocketException ).SocketErrorCode;
				message += Environment.NewLine + "ErrorCode=" + ( e as SocketException ).ErrorCode;
			}

			message += Environment.NewLine + e.StackTrace;

			if ( e.InnerException != null )
			{
				message += Environment.NewLine + "WITH INNER EXCEPTION:";
				message += Environment.NewLine + THelperException.TraceException( e.InnerException );
			}

			return message;
		}
	}
}
