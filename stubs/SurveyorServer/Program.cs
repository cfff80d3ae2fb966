// Stand-in for the Surveyor server: see SurveyorServer.cs.
using System;
using System.Threading;

namespace SurveyorStandIn
{
    /// <summary>
    /// dotnet run --project stubs/SurveyorServer -- PORT: serves on 127.0.0.1:PORT and takes one
    /// command a line from standard input; after the input ends it goes on serving.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            SurveyorServer server = new SurveyorServer();
            int port = server.Start(int.Parse(args[0]));
            Console.WriteLine("Surveyor stand-in listening on 127.0.0.1:{0}", port);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    server.Command(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("? {0}: {1}", line, ex.Message);
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
