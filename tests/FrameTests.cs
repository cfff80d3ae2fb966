/*
 * Exercises SurveyorClient's connection handling, frame queries, reference frames, pushed frame
 * and context updates, and request timeouts. Most tests run against a StandIn; where the bytes on
 * the wire matter, they use a bare TcpListener. Pushed updates can arrive while a reply is
 * pending, so some tests hold the StandIn's Server lock or type updates from another thread. They
 * check that a request still gets its own reply and that callback lists stay usable. The last test
 * checks ReferenceFrameManager directly, and AssertPose compares all six pose values to nine
 * decimal places.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ralronix.Common.Mathematics;
using Ralronix.IST.iGPS.PublicInterface;
using Ralronix.MetrologyData.StatusData;
using Xunit;

namespace PublicInterface.Tests
{
    /// <summary>
    /// Connection, frame, reference frame, update and timeout jobs through SurveyorClient against
    /// the stand-in server.
    /// </summary>
    public class FrameTests
    {
        [Fact]
        public void ConnectsLosesTheConnectionWhenDroppedAndConnectsAgain()
        {
            using (StandIn standIn = new StandIn("frame F1 1 2 3 0 0 0"))
            {
                Assert.True(standIn.Client.Connected);
                // The event is set when the connection drops, and waiting on it with a 5 second
                // limit keeps the test from hanging if it never fires.
                ManualResetEvent lost = new ManualResetEvent(false);
                SurveyorClient lostClient = null;
                standIn.Client.ConnectionLostEvent += delegate(SurveyorClient client, Exception ex) { lostClient = client; lost.Set(); };

                standIn.RoundTrip();
                standIn.Type("drop");
                Assert.True(lost.WaitOne(5000));
                Assert.Same(standIn.Client, lostClient);
                Assert.False(standIn.Client.Connected);

                // Reset so that the later 500 ms wait sees only a new loss; a Disconnect called by
                // the client must not raise ConnectionLostEvent.
                lost.Reset();
                standIn.Client.Connect(standIn.EndPoint);
                Assert.Equal(new string[] { "F1" }, standIn.Client.GetAvailableFrames());
                standIn.Client.Disconnect();
                Assert.False(standIn.Client.Connected);
                Assert.False(lost.WaitOne(500));
            }
        }

        [Fact]
        public void GetAvailableFramesGivesTheFramesTheServerHolds()
        {
            using (StandIn standIn = new StandIn("frame F1 1 2 3 0 0 0", "frame F2 4 5 6 0 0 0"))
            {
                Assert.Equal(new string[] { "F1", "F2" }, standIn.Client.GetAvailableFrames());
            }
        }

        [Fact]
        public void GetFramePositionGivesTheFramesPose()
        {
            using (StandIn standIn = new StandIn("frame F1 1 2 3 10 20 30"))
            {
                Transform pose = standIn.Client.GetFramePosition("F1");
                Assert.Equal(new double[] { 1, 2, 3, 10, 20, 30 }, new double[] { pose.Tx, pose.Ty, pose.Tz, pose.Rx, pose.Ry, pose.Rz });

                // Another frame's update is pushed while the server holds back the reply (the
                // stand-in answers under its own lock).
                standIn.Type("frame F2 7 0 0 0 0 0");
                standIn.Client.RegisterForFrameUpdates("F2", delegate(string frameName, Transform position) { });
                standIn.RoundTrip();
                Thread request = new Thread(delegate() { pose = standIn.Client.GetFramePosition("F1"); });
                lock (standIn.Server)
                {
                    request.Start();
                    // The sleep gives the request thread time to send before the F2 move is typed;
                    // had that pushed pose been taken as the reply, pose.Tx would read 8 instead
                    // of 1.
                    Thread.Sleep(200);
                    standIn.Type("frame F2 8 0 0 0 0 0");
                }
                request.Join();
                Assert.Equal(1, pose.Tx);
            }
        }

        [Fact]
        public void ReferenceFrameGivesPosesInItsCoordinatesAndFollowsIt()
        {
            using (StandIn standIn = new StandIn("frame Base 100 0 0 0 0 90", "frame P1 100 10 0 0 0 90", "frame P2 90 0 0 0 0 90", "frame P3 100 0 7 0 0 90"))
            {
                standIn.Client.SetReferenceFrame("P3", "Base");
                standIn.Client.SetReferenceFrame(new List<string>(new string[] { "P1", "P2" }), "Base");
                Assert.Equal("Base", standIn.Client.GetReferenceFrame("P1"));
                Assert.Equal("Base", standIn.Client.GetReferenceFrame("P2"));
                // Base has no reference of its own, so its reference is null.
                Assert.Null(standIn.Client.GetReferenceFrame("Base"));
                // Base stands at (100, 0, 0) turned 90 degrees about Z. P1 lies (0, 10, 0) from it
                // in world axes, which is (10, 0, 0) in Base's turned axes; P2's (-10, 0, 0)
                // becomes (0, 10, 0), and P3's offset along Z is unchanged by a turn about Z.
                AssertPose(10, 0, 0, 0, 0, 0, standIn.Client.GetFramePosition("P1"));
                AssertPose(0, 10, 0, 0, 0, 0, standIn.Client.GetFramePosition("P2"));
                AssertPose(0, 0, 7, 0, 0, 0, standIn.Client.GetFramePosition("P3"));

                // The shared manager follows the reference frame's pushed updates.
                standIn.Type("frame Base 100 0 0 0 0 0");
                standIn.RoundTrip();
                // With Base turned back to 0, world and Base axes agree, so P1 and P2 keep their
                // raw offsets and their own 90 degree turn.
                AssertPose(0, 10, 0, 0, 0, 90, standIn.Client.GetFramePosition("P1"));
                AssertPose(-10, 0, 0, 0, 0, 90, standIn.Client.GetFramePosition("P2"));

                standIn.Type("frame Base NaN NaN NaN 0 0 0");
                standIn.RoundTrip();
                // A reference at a NaN position makes every referenced pose NaN, P2 and P3 alike.
                Assert.True(double.IsNaN(standIn.Client.GetFramePosition("P2").Tx));
                Assert.True(double.IsNaN(standIn.Client.GetFramePosition("P3").Tx));

                // Cleared, the reference no longer applies.
                standIn.Client.SetReferenceFrame("P3", null);
                Assert.Null(standIn.Client.GetReferenceFrame("P3"));
                // Without a reference, P3 reads back its world pose from Setup.
                AssertPose(100, 0, 7, 0, 0, 90, standIn.Client.GetFramePosition("P3"));
            }
        }

        [Fact]
        public void FrameUpdatesRunUntilUnregistered()
        {
            using (StandIn standIn = new StandIn("frame F1 0 0 0 0 0 0", "frame F2 0 0 0 0 0 0", "frame F3 0 0 0 0 0 0"))
            {
                List<string> updates = new List<string>();
                // The same delegate instance is registered for all three frames, so one list shows
                // every delivery in order.
                FrameUpdateDelegate callback = delegate(string frameName, Transform position) { lock (updates) { updates.Add(frameName + " " + position.Tx); } };
                standIn.Client.RegisterForFrameUpdates("F1", callback);
                standIn.Client.RegisterForFrameUpdates(new string[] { "F2", "F3" }, callback);
                standIn.RoundTrip();
                standIn.Type("frame F1 1 0 0 0 0 0", "frame F2 2 0 0 0 0 0", "frame F3 3 0 0 0 0 0");
                standIn.RoundTrip();
                Assert.Equal(new string[] { "F1 1", "F2 2", "F3 3" }, updates);

                updates.Clear();
                // Unregistering is done per callback (F1), for every callback of a frame (F2) and
                // by a list of names (F1 and F3); the list also undoes F1's fresh registration, so
                // no typed move is delivered.
                standIn.Client.UnRegisterForFrameUpdates("F1", callback);
                standIn.Client.UnRegisterForFrameUpdates("F2");
                standIn.Client.RegisterForFrameUpdates("F1", callback);
                standIn.Client.UnRegisterForFrameUpdates(new string[] { "F1", "F3" });
                standIn.RoundTrip();
                standIn.Type("frame F1 4 0 0 0 0 0", "frame F2 5 0 0 0 0 0", "frame F3 6 0 0 0 0 0");
                standIn.RoundTrip();
                Assert.Empty(updates);
            }
        }

        [Fact]
        public void FrameUpdatesKeepComingWhileCallbacksAreAddedAndRemoved()
        {
            using (StandIn standIn = new StandIn("frame F1 0 0 0 0 0 0"))
            {
                // This callback sleeps 1 ms per update, so the callback list stays in use longer
                // while the loop below adds and removes entries.
                standIn.Client.RegisterForFrameUpdates("F1", delegate(string frameName, Transform position) { Thread.Sleep(1); });
                standIn.RoundTrip();
                // 300 moves typed from a second thread overlap the 300 add-and-remove pairs on the
                // test thread.
                Thread mover = new Thread(delegate() { for (int i = 0; i < 300; i++) { standIn.Type("frame F1 " + i + " 0 0 0 0 0"); } });
                mover.Start();
                for (int i = 0; i < 300; i++)
                {
                    FrameUpdateDelegate callback = delegate(string frameName, Transform position) { };
                    standIn.Client.RegisterForFrameUpdates("F1", callback);
                    standIn.Client.UnRegisterForFrameUpdates("F1", callback);
                    Thread.Sleep(1);
                }
                mover.Join();
                // A callback list changed while it ran would have closed the connection.
                Assert.Equal(new string[] { "F1" }, standIn.Client.GetAvailableFrames());
            }
        }

        [Fact]
        public void FrameContextUpdatesRunAndTheServerStopsSendingThem()
        {
            using (StandIn standIn = new StandIn("frame F1 0 0 0 0 0 0"))
            {
                FrameStatusContextData received = null;
                standIn.Client.RegisterForFrameContextUpdates(new string[] { "F1" }, delegate(string frameName, FrameStatusContextData context) { received = context; });
                standIn.RoundTrip();
                standIn.Type("context F1 Stable");
                standIn.RoundTrip();
                Assert.Equal("F1", received.FrameName);
                Assert.Equal(FrameStableStatus.Stable, received.Status);
                // No request waits for an update, so none is queued.
                standIn.Client.RequestTimeout = 250;
                Assert.Null(standIn.Client.GetServerResponse(FrameContextMessage.TypeId));
            }

            // The server is asked to stop sending them.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            SurveyorClient client = new SurveyorClient();
            client.Connect((IPEndPoint)server.LocalEndpoint);
            // The request is written before the listener accepts, since the connection waits in
            // the listener's backlog until AcceptTcpClient takes it.
            client.UnRegisterForFrameContextUpdates(new string[] { "F1" });
            BinaryReader reader = new BinaryReader(server.AcceptTcpClient().GetStream());
            // Each message is framed as a UInt16 type id, an Int32 payload length and that many
            // payload bytes, which Deserialize reads from index 0 on.
            Assert.Equal(RequestMessage.TypeId, reader.ReadUInt16());
            RequestMessage request = new RequestMessage();
            int index = 0;
            request.Deserialize(reader.ReadBytes(reader.ReadInt32()), ref index);
            Assert.Equal(Request.UnRegisterForFrameContextUpdates, request.Request);
            Assert.Equal(new string[] { "F1" }, request.Objects);
            client.Disconnect();
            server.Stop();
        }

        [Fact]
        public void UnansweredRequestReturnsNullAfterTheTimeoutAndStaysListedUntilReset()
        {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            SurveyorClient client = new SurveyorClient();
            client.Connect((IPEndPoint)silent.LocalEndpoint);
            // A requested 100 ms reads back as 250, and the unanswered call below must take at
            // least about 240 ms, which leaves room for timer slack.
            client.RequestTimeout = 100;
            Assert.Equal(250, client.RequestTimeout);

            Stopwatch watch = Stopwatch.StartNew();
            Assert.Null(client.GetAvailableFrames());
            Assert.True(watch.ElapsedMilliseconds >= 240);
            // The listener never accepts or answers, so the request stays in LostRequestedMessage
            // until ResetLostRequestedMessage empties it.
            Assert.Equal(Request.GetAvailableFrames, client.LostRequestedMessage[0].Request);
            client.ResetLostRequestedMessage();
            Assert.Empty(client.LostRequestedMessage);
            client.Disconnect();
            silent.Stop();
        }

        [Fact]
        public void ReferenceFrameManagerGivesPosesRelativeToARotatedAndTranslatedReference()
        {
            ReferenceFrameManager manager = new ReferenceFrameManager();
            // Before any reference position arrives, every referenced pose is NaN.
            Assert.True(double.IsNaN(manager.GetReferencedFrame(new Transform(1, 0, 0, 0, 0, 0)).Tx));

            // R stands at (1, 2, 3) turned 90 degrees about X; the frame at (1, 2, 8) is 5 above
            // it along world Z, hence (0, 5, 0), and the frame's zero turn reads as -90 about X
            // relative to R.
            manager.ReferenceFramePositionChanged("R", new Transform(1, 2, 3, 90, 0, 0));
            // The reference's Y axis is the world's Z axis after the 90 degree turn about X.
            AssertPose(0, 5, 0, -90, 0, 0, manager.GetReferencedFrame(new Transform(1, 2, 8, 0, 0, 0)));
            // The point (0, 0, 4), in a frame at R's origin with no turn, lies 4 along world Z
            // from R, which is 4 along R's Y.
            Coordinate point = manager.TransformFramePointInReferenceFrame(new Transform(1, 2, 3, 0, 0, 0), new Coordinate(0, 0, 4));
            Assert.Equal(4, point.Y, 9);

            // A NaN position marks the reference as moving, and referenced poses then carry NaN
            // down to the rotation.
            manager.ReferenceFramePositionChanged("R", new Transform(double.NaN, double.NaN, double.NaN, 0, 0, 0));
            Assert.True(manager.ReferenceFrameMoving);
            Assert.True(double.IsNaN(manager.GetReferencedFrame(new Transform(1, 2, 8, 0, 0, 0)).Rz));
        }

        /// <summary>
        /// Compares each of the six components to nine decimal places, which absorbs rounding from
        /// the rotation arithmetic.
        /// </summary>
        private static void AssertPose(double tx, double ty, double tz, double rx, double ry, double rz, Transform pose)
        {
            Assert.Equal(tx, pose.Tx, 9);
            Assert.Equal(ty, pose.Ty, 9);
            Assert.Equal(tz, pose.Tz, 9);
            Assert.Equal(rx, pose.Rx, 9);
            Assert.Equal(ry, pose.Ry, 9);
            Assert.Equal(rz, pose.Rz, 9);
        }
    }
}
