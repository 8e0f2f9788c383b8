namespace Common.Helper
{
    /// <summary>
    /// Log levels given to ILog.Log.
    /// </summary>
    public class eLogLevel
    {
        public const int eDebug = 2;
    }
}
