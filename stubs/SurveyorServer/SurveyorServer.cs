// Stand-in for the Surveyor server, which commands the tracking hardware and is not rebuilt here.
// It lets the client library's code run: it serves one client at a time on 127.0.0.1, answers
// each RequestMessage with the project's own message classes under the code SurveyorClient waits
// for, and pushes the updates a client registered for. Its state is set by command lines, one
// command a line (numbers in invariant culture, # starts a comment):
//
//   frame NAME TX TY TZ RX RY RZ     adds or moves a frame; pushes its position (3) to a client
//                                    registered for it
//   context NAME STATUS              sets the frame's mobility (Unknown, Unavailable, Stable) and
//                                    pushes its context (333) to a client registered for it
//   drop                             closes the client's connection
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Ralronix.Common.Mathematics;
using Ralronix.Core.Communication;
using Ralronix.IST.iGPS.PublicInterface;
using Ralronix.MetrologyData.StatusData;

namespace SurveyorStandIn
{
    /// <summary>
    /// Holds the stand-in's state, answers requests and takes command lines.
    /// </summary>
    public class SurveyorServer
    {
        private TcpListener listener;
        private TcpClient client;
        private object writeLock = new object();

        #region State
        private Dictionary<string, Transform> frames = new Dictionary<string, Transform>();
        private Dictionary<string, FrameStableStatus> frameStatus = new Dictionary<string, FrameStableStatus>();
        private List<string> positionUpdates = new List<string>();
        private List<string> contextUpdates = new List<string>();
        #endregion

        #region Start and stop
        /// <summary>
        /// Listens on 127.0.0.1:port (0 takes a free port) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(AcceptClients);
            accept.IsBackground = true;
            accept.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
            Command("drop");
        }

        /// <summary>
        /// Serves clients one after another; a client that leaves takes its registrations along.
        /// </summary>
        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    TcpClient accepted = listener.AcceptTcpClient();
                    lock (this)
                    {
                        client = accepted;
                        positionUpdates.Clear();
                        contextUpdates.Clear();
                    }
                    Serve(accepted);
                }
            }
            catch (Exception)
            {
                // Stop closed the listener.
            }
        }

        private void Serve(TcpClient served)
        {
            try
            {
                BinaryReader reader = new BinaryReader(served.GetStream());
                while (true)
                {
                    ushort type = reader.ReadUInt16();
                    byte[] data = reader.ReadBytes(reader.ReadInt32());
                    if (type != RequestMessage.TypeId)
                    {
                        continue;
                    }
                    RequestMessage request = new RequestMessage();
                    int index = 0;
                    request.Deserialize(data, ref index);
                    Console.WriteLine("< {0} {1}", request.Request, string.Join(" ", request.Objects));
                    lock (this)
                    {
                        Answer(request);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is ObjectDisposedException))
                {
                    Console.WriteLine("? {0}", ex.Message);
                }
            }
            lock (this)
            {
                if (client == served)
                {
                    client = null;
                }
            }
            served.Close();
        }
        #endregion

        #region Requests
        private void Answer(RequestMessage request)
        {
            IList<string> args = request.Objects;
            switch (request.Request)
            {
                case Request.GetAvailableFrames:
                    Send(MessageTypes.AvailableFrames, new AvailableFramesMessage(frames.Keys));
                    break;
                case Request.GetFramePosition:
                    Send(MessageTypes.FramePosition, new FramePositionMessage(args[0], Position(args[0])));
                    break;
                case Request.RegisterForFrameUpdates:
                    Register(positionUpdates, args, true);
                    break;
                case Request.UnRegisterForFrameUpdates:
                    Register(positionUpdates, args, false);
                    break;
                case Request.RegisterForFrameContextUpdates:
                    Register(contextUpdates, args, true);
                    break;
                case Request.UnRegisterForFrameContextUpdates:
                    Register(contextUpdates, args, false);
                    break;
                default:
                    Console.WriteLine("? {0} is not answered by the stand-in", request.Request);
                    break;
            }
        }

        private static void Register(List<string> registered, IList<string> names, bool add)
        {
            foreach (string name in names)
            {
                registered.Remove(name);
                if (add)
                {
                    registered.Add(name);
                }
            }
        }

        /// <summary>
        /// A frame's pose; NaN for a frame the stand-in does not hold.
        /// </summary>
        private Transform Position(string frame)
        {
            if (frames.ContainsKey(frame))
            {
                return frames[frame];
            }
            return new Transform(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Carries out one command line (see the top of this file).
        /// </summary>
        public void Command(string line)
        {
            string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            lock (this)
            {
                switch (words[0])
                {
                    case "frame":
                        frames[words[1]] = Pose(words, 2);
                        if (positionUpdates.Contains(words[1]))
                        {
                            Send(FramePositionMessage.TypeId, new FramePositionMessage(words[1], frames[words[1]]));
                        }
                        break;
                    case "context":
                        FrameStatusContextData context = new FrameStatusContextData();
                        context.FrameName = words[1];
                        context.Status = (FrameStableStatus)Enum.Parse(typeof(FrameStableStatus), words[2], true);
                        frameStatus[words[1]] = context.Status;
                        if (contextUpdates.Contains(words[1]))
                        {
                            Send(FrameContextMessage.TypeId, new FrameContextMessage(words[1], context));
                        }
                        break;
                    case "drop":
                        if (client != null)
                        {
                            client.Close();
                            client = null;
                        }
                        break;
                    default:
                        throw new ArgumentException("unknown command " + words[0]);
                }
            }
        }

        private static Transform Pose(string[] words, int first)
        {
            return new Transform(Number(words[first]), Number(words[first + 1]), Number(words[first + 2]),
                                 Number(words[first + 3]), Number(words[first + 4]), Number(words[first + 5]));
        }

        private static double Number(string word)
        {
            return double.Parse(word, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Sending
        private void Send(MessageTypes code, ISerializableMessage message)
        {
            Send((ushort)code, message);
        }

        /// <summary>
        /// Writes a message to the client under the given code; nothing when no client is there.
        /// </summary>
        private void Send(ushort code, ISerializableMessage message)
        {
            TcpClient current = client;
            if (current == null)
            {
                return;
            }
            byte[] data = message.Serialize();
            lock (writeLock)
            {
                try
                {
                    BinaryWriter writer = new BinaryWriter(current.GetStream());
                    writer.Write(code);
                    writer.Write(data.Length);
                    writer.Write(data);
                    writer.Flush();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("? the client is gone: {0}", ex.Message);
                }
            }
        }
        #endregion
    }
}
