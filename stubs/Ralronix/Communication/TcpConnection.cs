// Stand-in for the maker's library Ralronix.Core.Communication (not served by any registry):
// only the members the client library calls. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ralronix.Core.Communication
{
    public delegate void ClientMessageTransmittedDelegate(TcpConnection connection, StreamMessage message);
    public delegate void ConnectionLostDelegate(TcpConnection connection, Exception ex);
    public delegate void ServerInformationDelegate(string hostName, IPEndPoint serverEndPoint);

    /// <summary>
    /// TCP client connection. On the wire a StreamMessage is its ushort type, its Int32 length,
    /// then its bytes. After Connect a background thread reads whole messages and raises
    /// MessageReceivedEvent for each; when the peer closes or a read fails (not after Disconnect)
    /// it raises ConnectionLostEvent once. Connect may be called again after Disconnect.
    /// </summary>
    public class TcpConnection
    {
        private TcpClient client;
        private object sendLock = new object();

        public event ClientMessageTransmittedDelegate MessageReceivedEvent;
        public event ConnectionLostDelegate ConnectionLostEvent;

        public bool Connected
        {
            get { return client != null; }
        }

        public void Connect(IPEndPoint endPoint)
        {
            TcpClient newClient = new TcpClient();
            newClient.Connect(endPoint);
            newClient.NoDelay = true;
            client = newClient;
            Thread reader = new Thread(ReadMessages);
            reader.IsBackground = true;
            reader.Start(newClient);
        }

        public void Disconnect()
        {
            TcpClient oldClient = client;
            client = null;
            if (oldClient != null)
            {
                oldClient.Close();
            }
        }

        public void Send(StreamMessage message)
        {
            TcpClient current = client;
            if (current == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            List<byte> data = new List<byte>(BitConverter.GetBytes(message.Type));
            data.AddRange(BitConverter.GetBytes(message.DataAsArray().Length));
            data.AddRange(message.DataAsArray());
            lock (sendLock)
            {
                current.GetStream().Write(data.ToArray(), 0, data.Count);
            }
        }

        private void ReadMessages(object state)
        {
            TcpClient own = (TcpClient)state;
            try
            {
                BinaryReader reader = new BinaryReader(own.GetStream());
                while (true)
                {
                    ushort type = reader.ReadUInt16();
                    int length = reader.ReadInt32();
                    byte[] data = reader.ReadBytes(length);
                    if (data.Length < length)
                    {
                        throw new EndOfStreamException("The connection closed inside a message.");
                    }
                    if (MessageReceivedEvent != null)
                    {
                        MessageReceivedEvent(this, new StreamMessage(type, data));
                    }
                }
            }
            catch (Exception ex)
            {
                // After Disconnect the client is no longer ours: the loss was asked for.
                if (Interlocked.CompareExchange(ref client, null, own) == own)
                {
                    own.Close();
                    if (ConnectionLostEvent != null)
                    {
                        ConnectionLostEvent(this, ex);
                    }
                }
            }
        }

        #region Server discovery
        /// <summary>
        /// Searches for servers over UDP in the background and returns at once. A probe is sent to
        /// each end point in turn, waiting probeInterval milliseconds after each; answers are then
        /// awaited for answerTimeout milliseconds more. found is called once for each server that
        /// answers, with its host name and TCP end point. An answer is the server's host name
        /// (string) then its TCP port (Int32), written with ObjectSerializer.
        /// </summary>
        public static void FindServers(IPEndPoint[] endPoints, ServerInformationDelegate found, int answerTimeout, int probeInterval)
        {
            Thread search = new Thread(delegate() { Search(endPoints, found, answerTimeout, probeInterval); });
            search.IsBackground = true;
            search.Start();
        }

        private static void Search(IPEndPoint[] endPoints, ServerInformationDelegate found, int answerTimeout, int probeInterval)
        {
            byte[] probe = ObjectSerializer.Serialize("FindServers");
            List<IPEndPoint> answered = new List<IPEndPoint>();
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                foreach (IPEndPoint endPoint in endPoints)
                {
                    try
                    {
                        udp.Send(probe, probe.Length, endPoint);
                    }
                    catch (SocketException)
                    {
                        // An address with no route is simply not searched.
                    }
                    ReadAnswers(udp, answered, found, probeInterval);
                }
                ReadAnswers(udp, answered, found, answerTimeout);
            }
        }

        private static void ReadAnswers(UdpClient udp, List<IPEndPoint> answered, ServerInformationDelegate found, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            int left;
            while ((left = (int)(end - DateTime.Now).TotalMilliseconds) > 0)
            {
                if (!udp.Client.Poll(left * 1000, SelectMode.SelectRead))
                {
                    continue;
                }
                try
                {
                    IPEndPoint from = null;
                    byte[] answer = udp.Receive(ref from);
                    int index = 0;
                    string hostName = ObjectSerializer.DeserializeString(answer, ref index);
                    IPEndPoint server = new IPEndPoint(from.Address, ObjectSerializer.DeserializeInt32(answer, ref index));
                    if (!answered.Contains(server))
                    {
                        answered.Add(server);
                        found(hostName, server);
                    }
                }
                catch (Exception)
                {
                    // What is not an answer is passed over.
                }
            }
        }
        #endregion
    }
}
