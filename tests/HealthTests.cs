/*
 * Checks SurveyorClient's health, status and theta-pair queries against a StandIn filled from the
 * Setup lines, and each expected count or value follows from those lines. Single-item queries,
 * whole lists, the network summary, transmitter pairs and theta pairs are read back and compared.
 * Two tests hold back or change a reply, one under the StandIn's Server lock and one from a bare
 * TcpListener. They check that a timed-out or mismatched reply gives false or null instead of a
 * wrong answer.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ralronix.IST.iGPS.PublicInterface;
using Ralronix.MetrologyData.StatusData;
using Xunit;

namespace PublicInterface.Tests
{
    /// <summary>
    /// Health, status and theta-pair jobs through SurveyorClient against the stand-in server.
    /// </summary>
    public class HealthTests
    {
        /// <summary>
        /// F1 alone has a Stable context, D2 has no transmitter errors, the refs line ties F2 and
        /// Base to F1, and T1-T2 appears twice among the theta lines.
        /// </summary>
        private static readonly string[] Setup = new string[] {
            "frame F1 1 2 3 0 0 0", "frame F2 4 5 6 0 0 0", "context F1 Stable",
            "transmitter T1 10 0 0 0 0 0 0.5", "transmitter T2 0 10 0 0 0 0 0.7",
            "detector D1 F1 T1=0.1 T2=0.2", "detector D2 F1", "detector D3 F2 T2=0.3",
            "monument M1 5 5 0 0 0 0 0.05 T1 T2", "monument M2 6 6 0 0 0 0 0.08",
            "pair D1 T1-T2 100 0.01 0.001", "pair D1 T2-T3 50 0.02 0.002 ignored", "pair M1 T1-T2 80 0.03 0.003",
            "pce P1 7 0 1 D1 D3", "pce P2 8 1 2 D2", "health true false true", "refs F1 F2 Base",
            "theta T1-T2 0.5", "theta T1-T2 0.6", "theta T2-T3 0.7" };

        [Fact]
        public void HealthChecksGiveTheFlagsAndTheFramesMobility()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                // The health line's true, false, true give the overall, transmitter and monument
                // results; F2 has no context line, so its frame check is false.
                Assert.True(standIn.Client.CheckIGpsHealth());
                Assert.False(standIn.Client.CheckIGpsTransmittersHealth());
                Assert.True(standIn.Client.CheckIGpsMonumentsHealth());
                Assert.True(standIn.Client.CheckFrameHealth("F1"));
                Assert.False(standIn.Client.CheckFrameHealth("F2"));

                // A check times out while the server holds back its reply (the stand-in answers
                // under its own lock); the next check does not take that late reply.
                standIn.Client.RequestTimeout = 250;
                lock (standIn.Server)
                {
                    Assert.False(standIn.Client.CheckIGpsTransmittersHealth());
                }
                standIn.RoundTrip();
                standIn.Type("health false false false");
                // The overall flag went from true to false, so this result reflects the new health
                // line.
                Assert.False(standIn.Client.CheckIGpsHealth());
            }
        }

        [Fact]
        public void SingleHealthQueriesGiveTheNamedItem()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                IDetectorHealth detector = standIn.Client.GetDetectorHealth("D1");
                // D1 lists T2=0.2; T9 is not among its transmitters, which gives NaN.
                Assert.Equal(0.2, detector.GetTransmitterError("T2"));
                Assert.True(double.IsNaN(detector.GetTransmitterError("T9")));

                IFrameHealth frame = standIn.Client.GetFrameHealth("F1");
                // F1's detectors are the detector lines naming F1, D1 and D2, and its Stable
                // status comes from the context line.
                Assert.Equal(new string[] { "D1", "D2" }, frame.Detectors);
                Assert.Equal(FrameStableStatus.Stable, frame.Status);
                Assert.Equal(0.1, frame.GetDetectorHealth("D1").GetTransmitterError("T1"));

                ITransmitterHealth transmitter = standIn.Client.GetTransmitterHealth("T2");
                Assert.Equal(0.7, transmitter.Error);
                // Only M1 lists T2 as visible, and D1 and D3 both have a T2 error, hence one
                // monument and two detectors.
                Assert.Equal(new string[] { "M1" }, transmitter.VisibleMonuments);
                Assert.Equal(2, transmitter.Detectors.Count);

                IMonumentHealth monument = standIn.Client.GetMonumentHealth("M1");
                Assert.Equal(5, monument.Position.Ty);
                Assert.Equal(MonumentStatus.Stable, monument.Status);
                // M1's line lists T1 then T2, and that order is kept.
                Assert.Equal("T2", monument.VisibleTransmitters[1].Name);
            }
        }

        [Fact]
        public void ListHealthQueriesGiveEveryItemWithFramesInTheirReference()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                // With F2 referenced to F1, F2's (4, 5, 6) less F1's (1, 2, 3), neither turned, is
                // (3, 3, 3), while F1 keeps its world Tx of 1.
                standIn.Client.SetReferenceFrame("F2", "F1");
                ReadOnlyCollection<IFrameInformation> frames = standIn.Client.GetFramesHealth();
                Assert.Equal(2, frames.Count);
                // F1 has two detectors, D1 with transmitter errors and D2 without, counted as one
                // good and one poor.
                Assert.Equal(new int[] { 1, 1, 2 }, new int[] { frames[0].GoodDetectors, frames[0].PoorDetectors, frames[0].Detectors });
                Assert.Equal(1, frames[0].Position.Tx);
                Assert.Equal(3, frames[1].Position.Tx, 9);
                Assert.Equal(3, frames[1].Position.Tz, 9);

                ReadOnlyCollection<ITransmitterHealth> transmitters = standIn.Client.GetTransmittersHealth();
                Assert.Equal("T1", transmitters[0].Name);
                Assert.Equal("T2", transmitters[1].Name);

                ReadOnlyCollection<IMonumentHealth> monuments = standIn.Client.GetMonumentsHealth();
                Assert.Equal(MonumentStatus.Stable, monuments[0].Status);
                // M1 lists visible transmitters and is Stable; M2 lists none and is Unknown.
                Assert.Equal(MonumentStatus.Unknown, monuments[1].Status);
            }
        }

        [Fact]
        public void NetworkHealthGivesTheWholeNetwork()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                IGpsNetworkHealth network = standIn.Client.GetIGpsNetworkHealth();
                // One of two monuments is stable and no transmitter is calibrated; the agent ids 7
                // and 8 are the first numbers of the two pce lines.
                Assert.Equal(new int[] { 1, 2, 0 }, new int[] { network.StableMonuments, network.TotalMonuments, network.CalibratedTransmitters });
                Assert.Equal(new int[] { 7, 8 }, network.ActiveAgentIds);
                // The counts match the Setup lines: two frames, two transmitters, two pces, three
                // detectors and two monuments.
                Assert.Equal(new int[] { 2, 2, 2, 3, 2 }, new int[] { network.Frames.Count, network.Transmitters.Count, network.Pces.Count, network.Detectors.Count, network.Monuments.Count });
                Assert.Equal("D3", network.Pces[0].Detectors[1].Name);
                // P1 names D1 then D3, and 2, the third number on P2's line, is its active index.
                Assert.Equal(2, network.Pces[1].PceActiveIndex);
            }
        }

        [Fact]
        public void TransmitterPairQueriesGiveTheOwnersPairs()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                ITransmitterPairsHealth detectorPairs = standIn.Client.GetDetectorTransmittersHealth("D1");
                Assert.Equal("D1", detectorPairs.Name);
                Assert.Equal(2, detectorPairs.Transmitters.Count);
                // D1's second pair ends with the ignored word, so it reads as ignored and
                // NOT_TRACKED; M1's single pair has sample size 80.
                Assert.True(detectorPairs.Transmitters[1].Ignored);
                Assert.Equal(DetectorStableStatus.NOT_TRACKED, detectorPairs.Transmitters[1].Status);
                Assert.Equal(80, standIn.Client.GetMonumentTransmittersHealth("M1").Transmitters[0].SampleSize);

                ReadOnlyCollection<ITransmitterPairsHealth> allDetectors = standIn.Client.GetDetectorsTransmittersHealth();
                Assert.Equal(3, allDetectors.Count);
                // D2 has no pair lines, so the second entry's transmitter list is empty.
                Assert.Empty(allDetectors[1].Transmitters);
                ReadOnlyCollection<ITransmitterPairsHealth> allMonuments = standIn.Client.GetMonumentsTransmittersHealth();
                Assert.Equal("M2", allMonuments[1].Name);
                // M1's pair line has 0.03 as its second number, read back as Resolution.
                Assert.Equal(0.03, allMonuments[0].Transmitters[0].Resolution);
            }
        }

        [Fact]
        public void StatusQueriesGiveDetectorsRunningStateAndReferenceFrames()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                Assert.Equal(new string[] { "D1", "D2", "D3" }, standIn.Client.GetCompleteStatusData().Detectors);
                // Nothing in this test starts the server, so its status is false.
                Assert.False(standIn.Client.QuarrySurveyorStatus().SurveyorStatus);
                // The refs line gives the frames tied to F1; F2 has no such line and gets an empty
                // result.
                Assert.Equal(new string[] { "F2", "Base" }, standIn.Client.GetFrameByDescriptionID("F1"));
                Assert.Empty(standIn.Client.GetFrameByDescriptionID("F2"));
            }
        }

        [Fact]
        public void ThetaPairsShowTheThresholdTakenAndTheValuesAfterAnId()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                // The threshold starts at 0; 5 is taken and -1 refused, so the pairs then report
                // 5.
                Assert.Equal(0, standIn.Client.GetThetaPairStatus()[0].Threshold);
                Assert.True(standIn.Client.SetCurrentThreshold(5));
                Assert.False(standIn.Client.SetCurrentThreshold(-1));
                ReadOnlyCollection<ThetaPairStatus> pairs = standIn.Client.GetThetaPairStatus();
                // The two T1-T2 lines make one pair, so three theta lines give two pairs.
                Assert.Equal(2, pairs.Count);
                Assert.Equal("T2-T3", pairs[1].Name);
                Assert.Equal(5, pairs[1].Threshold);

                // Asking from id 1 gives the last two of the three theta lines: T1-T2's second
                // value 0.6, then T2-T3.
                ReadOnlyCollection<ThetaPairStatusData> values = standIn.Client.GetThetaPairStatusData(1);
                Assert.Equal(2, values.Count);
                Assert.Equal(0.6, values[0].Value);
                Assert.Equal("T2-T3", values[1].Name);
            }
        }

        [Fact]
        public void FrameHealthForAnotherFrameGivesNullAndStaysPending()
        {
            // A bare listener answers the first request with a frame health reply for F9, whatever
            // was asked.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            Thread answer = new Thread(delegate()
            {
                using (TcpClient accepted = server.AcceptTcpClient())
                {
                    BinaryReader reader = new BinaryReader(accepted.GetStream());
                    reader.ReadUInt16();
                    reader.ReadBytes(reader.ReadInt32());
                    byte[] data = new FrameHealthMessage("F9", new Dictionary<string, IDetectorHealth>(), FrameStableStatus.Stable).Serialize();
                    BinaryWriter writer = new BinaryWriter(accepted.GetStream());
                    writer.Write(FrameHealthMessage.TypeId);
                    writer.Write(data.Length);
                    writer.Write(data);
                    // The sleep keeps the connection open for a second, so the client's result
                    // does not come from a closed socket.
                    Thread.Sleep(1000);
                }
            });
            answer.Start();
            SurveyorClient client = new SurveyorClient();
            client.Connect((IPEndPoint)server.LocalEndpoint);

            // The reply names F9, not F1, so the call returns null and the request stays listed as
            // lost.
            Assert.Null(client.GetFrameHealth("F1"));
            Assert.Equal(Request.GetFrameHealth, client.LostRequestedMessage[0].Request);
            client.Disconnect();
            answer.Join();
            server.Stop();
        }
    }
}
