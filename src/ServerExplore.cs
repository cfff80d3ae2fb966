using System.Collections.Generic;
using Ralronix.Core.Communication;
using System.Net;
using System.Threading;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class ServerExplore
    {
        private List<IPEndPoint> _ListAvailableServers;
        /// <summary>
        /// Constructor of the object
        /// </summary>
        public ServerExplore()
        {
            _ListAvailableServers = new List<IPEndPoint>();
        }
        
        /// <summary>
        /// Return the IPEndpoint of the first server found
        /// </summary>
        /// <returns>IPEndPoint of the server it return a default value if no server found</returns>
        public IPEndPoint GetServerList()
        {
            _ListAvailableServers.Clear();
            List<IPEndPoint> listEndPoint = new List<IPEndPoint>();

            // Probes the 50 ports 8000 through 8049 on the multicast group, or on the address that
            // SURVEYOR_DISCOVERY_ADDRESS names.
            for(int i =8000; i < 8050; i ++)
            {
                listEndPoint.Add(new IPEndPoint(IPAddress.Parse(System.Environment.GetEnvironmentVariable("SURVEYOR_DISCOVERY_ADDRESS") ?? "224.0.0.200"), i));
            }
            // Search results come back through FoundServerInformation, so the list fills while
            // this thread waits.
            TcpConnection.FindServers(listEndPoint.ToArray(), new ServerInformationDelegate(FoundServerInformation), 3000, 50);
            // Blocks the caller for 20 seconds so replies can arrive before the list is checked.
            Thread.Sleep(20000);

            if (_ListAvailableServers.Count > 0)
            {
                // Only the first server to reply is returned, even when several answered.
                return _ListAvailableServers[0];
            }
            else
            {
                return new IPEndPoint(200101, 1234);
            }
        }

        public string GetName()
        {
            return "Brookfield";
        }

        private void FoundServerInformation(string hostName, IPEndPoint serverEndPoint)
        {
            _ListAvailableServers.Add(serverEndPoint);
        }
    }
}
