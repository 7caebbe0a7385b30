// Stand-in for the transports of the maker's syslog client library (SE.CS.SyslogClient.Transport), which is
// not served: a sender writes each syslog message as one UDP datagram, or as one octet-counted frame
// (RFC 6587) over a TCP connection.
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace SE.CS.SyslogClient.Transport
{
    public interface ISyslogMessageSender
    {
        void Send(byte[] message);

        void Disconnect();
    }

    public class SyslogUdpSender : ISyslogMessageSender
    {
        private readonly UdpClient m_client;

        public SyslogUdpSender(string hostname, int port)
        {
            m_client = new UdpClient();
            m_client.Connect(hostname, port);
        }

        public void Send(byte[] message)
        {
            m_client.Send(message, message.Length);
        }

        public void Disconnect()
        {
            m_client.Close();
        }
    }

    public class SyslogTcpSender : ISyslogMessageSender
    {
        private readonly string m_hostname;
        private readonly int m_port;
        private readonly int m_timeout;
        private TcpClient m_client;

        /// <param name="timeout">Connect and send timeout in milliseconds.</param>
        /// <param name="autoConnect">Connects at once; otherwise at the first message.</param>
        public SyslogTcpSender(string hostname, int port, int timeout, bool autoConnect)
        {
            m_hostname = hostname;
            m_port = port;
            m_timeout = timeout;
            if (autoConnect)
            {
                Connect();
            }
        }

        private void Connect()
        {
            var client = new TcpClient();
            if (!client.ConnectAsync(m_hostname, m_port).Wait(m_timeout))
            {
                client.Close();
                throw new TimeoutException("Syslog server " + m_hostname + ":" + m_port + " did not answer");
            }
            client.SendTimeout = m_timeout;
            m_client = client;
        }

        public void Send(byte[] message)
        {
            if (m_client == null || !m_client.Connected)
            {
                Connect();
            }
            byte[] length = Encoding.ASCII.GetBytes(message.Length.ToString(CultureInfo.InvariantCulture) + " ");
            NetworkStream stream = m_client.GetStream();
            stream.Write(length, 0, length.Length);
            stream.Write(message, 0, message.Length);
            stream.Flush();
        }

        public void Disconnect()
        {
            if (m_client != null)
            {
                m_client.Close();
                m_client = null;
            }
        }
    }
}
