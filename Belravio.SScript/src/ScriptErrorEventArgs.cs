/*
 * Carries the message text of a script error to event handlers; the internal constructor rejects a
 * null message.
 */
using System;

namespace Belravio.SScript
{
    [Serializable]
    public class ScriptErrorEventArgs : EventArgs
    {
        readonly string message;

        public string Message
        {
            get { return message; }
        }

        internal ScriptErrorEventArgs(string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            this.message = message;
        }
    }
}
