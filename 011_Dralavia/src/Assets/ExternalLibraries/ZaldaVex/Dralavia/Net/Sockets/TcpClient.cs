/*
 * Supplies TCP client, socket and socket exception types that hold no state. Connect returns at
 * once, DataAvailable and Connected report false, Client is null, SendBufferSize reads zero and
 * discards assignments, and Available is zero.
 */
using Dralavia.Security.Cryptography.X509Certificates;

namespace Dralavia.Net.Sockets
{
    public class TcpClient
    {
        public void Connect(string m_ServerAdress, int m_ServerPort)
        {
        }

        public bool DataAvailable { get { return false; } }
        public bool Connected { get { return false; } }
        public Socket Client { get { return null; } }
        public int SendBufferSize { get { return 0; } set { } }
    }
    public class Socket
    {
        public int Available { get { return 0; } }
    }

    public class SocketException : System.Exception
    {
    }
}
