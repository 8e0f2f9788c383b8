using System;

namespace Common.Generic
{
    /// <summary>
    /// Exception carrying a message; base of the collection errors (MessageCollec).
    /// </summary>
    public class MessageExeption : Exception
    {
        public MessageExeption(string message)
            : base(message)
        {
        }
    }
}
