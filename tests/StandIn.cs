using System;
using System.Net;
using Ralronix.IST.iGPS.PublicInterface;
using SurveyorStandIn;

namespace PublicInterface.Tests
{
    /// <summary>
    /// The stand-in server started in-process on a free port of 127.0.0.1, set by command lines,
    /// with a SurveyorClient connected to it.
    /// </summary>
    internal class StandIn : IDisposable
    {
        public SurveyorServer Server = new SurveyorServer();
        public SurveyorClient Client = new SurveyorClient();
        public IPEndPoint EndPoint;

        public StandIn(params string[] lines)
        {
            EndPoint = new IPEndPoint(IPAddress.Loopback, Server.Start(0));
            Type(lines);
            Client.Connect(EndPoint);
        }

        public void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                Server.Command(line);
            }
        }

        /// <summary>
        /// A request and its reply: the server has taken every request sent before it.
        /// </summary>
        public void RoundTrip()
        {
            Client.GetAvailableFrames();
        }

        public void Dispose()
        {
            Client.Disconnect();
            Server.Stop();
        }
    }
}
