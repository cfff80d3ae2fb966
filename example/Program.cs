using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading;

using Ralronix.Common.Mathematics;
using Ralronix.IST.iGPS.PublicInterface;

namespace Example
{
    /// <summary>
    /// dotnet run --project example -- HOST PORT: prints the server's frames and their positions,
    /// sets the first frame as reference for the others and prints their relative positions, then
    /// prints the frame updates that arrive for a few seconds.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            SurveyorClient client = new SurveyorClient();
            client.Connect(new IPEndPoint(IPAddress.Parse(args[0]), int.Parse(args[1])));

            ReadOnlyCollection<string> frames = client.GetAvailableFrames();
            foreach (string frame in frames)
            {
                Console.WriteLine("{0}: {1}", frame, client.GetFramePosition(frame));
            }

            if (frames.Count > 1)
            {
                List<string> others = new List<string>(frames);
                others.RemoveAt(0);
                client.SetReferenceFrame(others, frames[0]);
                foreach (string frame in others)
                {
                    Console.WriteLine("{0} in {1}: {2}", frame, client.GetReferenceFrame(frame), client.GetFramePosition(frame));
                }
            }

            client.RegisterForFrameUpdates(frames, delegate(string frameName, Transform position)
            {
                Console.WriteLine("update {0}: {1}", frameName, position);
            });
            Thread.Sleep(5000);
            client.Disconnect();
        }
    }
}
