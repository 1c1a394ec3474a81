using System;

namespace Velrovik.XmlRpc
{
    /// <summary>
    /// Marks errors meant to be shown to the end user.
    /// </summary>
    public class EEndUser : Exception
    {
        public EEndUser() { }
        public EEndUser(string Message) : base(Message) { }
        public EEndUser(string Message, Exception InnerException) : base(Message, InnerException) { }
    }

    /// <summary>
    /// Marks misuse of the client API by calling code.
    /// </summary>
    public class EClientProgrammer : Exception
    {
        public EClientProgrammer() { }
        public EClientProgrammer(string Message) : base(Message) { }
        public EClientProgrammer(string Message, Exception InnerException) : base(Message, InnerException) { }
    }

    /// <summary>
    /// Marks faults reported by or caused by the server.
    /// </summary>
    public class EServer : Exception
    {
        public EServer() { }
        public EServer(string Message) : base(Message) { }
        public EServer(string Message, Exception InnerException) : base(Message, InnerException) { }
    }

}
