using System;
using Velrovik.Utility;

namespace Velrovik.XmlRpc
{
    // This exception should be used to communiate to the end user that something has gone 
    // wrong. An example would be an invalid input from the user.
    public class EEndUser : Exception
    {
        /// <summary>
        /// All three types derive straight from Exception and not from each other, so a catch for
        /// one never catches the others; callers must name each type or catch Exception.
        /// </summary>
        public EEndUser() : base() { }
        public EEndUser(String Message) : base(Message) { }
        /// <summary>
        /// Pass the caught exception here so its message and stack trace stay reachable from this
        /// one.
        /// </summary>
        public EEndUser(String Message, Exception InnerException)
            : base(Message, InnerException)
        {
        }
    }

    // This exception should be used for a programming error on the client programmer.
    public class EClientProgrammer : Exception
    {
        public EClientProgrammer() : base() { }
        public EClientProgrammer(String Message) : base(Message) { }
        public EClientProgrammer(String Message, Exception InnerException)
            : base(Message, InnerException)
        {
        }
    }

    // This exception should be used to communicate errors that have happened on
    // the server while processing xmlRpc.
    public class EServer : Exception
    {
        public EServer() : base() { }
        public EServer(String Message) : base(Message) { }
        public EServer(String Message, Exception InnerException)
            : base(Message, InnerException)
        {
        }
    }
}
