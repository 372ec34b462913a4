// Stands in for the server connector library's error types (DavinciConnector): a failure of the
// connection and a failure the server answered with.
namespace DavinciConnector
{
    /// <summary>
    /// A request that failed: no connection, a bad answer, or (as ServerError) a refusal by the
    /// server.
    /// </summary>
    public partial class Error
    {
        private readonly string m_message;

        public Error(string message)
        {
            m_message = message;
        }

        public string Message
        {
            get { return m_message; }
        }

        public override string ToString()
        {
            return "Error: " + m_message;
        }
    }

    /// <summary>
    /// The server answered with an error status and message, e.g. "unknown username".
    /// </summary>
    public partial class ServerError : Error
    {
        private readonly int m_statusCode;
        private readonly string m_serverMessage;

        public ServerError(int statusCode, string serverMessage)
            : base(serverMessage)
        {
            m_statusCode = statusCode;
            m_serverMessage = serverMessage;
        }

        public int StatusCode
        {
            get { return m_statusCode; }
        }

        public string ServerMessage
        {
            get { return m_serverMessage ?? string.Empty; }
        }

        public override string ToString()
        {
            return "ServerError " + m_statusCode + ": " + m_serverMessage;
        }
    }
}
