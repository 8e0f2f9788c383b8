/*
 * Turns a stack trace into text with one line per frame, giving the declaring type name, the
 * method name and the source line. The line is 0 when the frame has no debug line information.
 */
using System.Diagnostics;
using System.Text;

namespace Common.Helper
{
    public class THelperStackFrame
    {
        public static string TraceStack(StackTrace stackTrace)
        {
            StackFrame[] frameList = stackTrace.GetFrames();
            StringBuilder stringBuilder = new StringBuilder();
            foreach (StackFrame frame in frameList)
            {
                stringBuilder.AppendLine(frame.GetMethod().DeclaringType.Name + "." + frame.GetMethod().Name + ", line " + frame.GetFileLineNumber());
            }

            return stringBuilder.ToString();
        }
    }
}
