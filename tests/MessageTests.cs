/*
 * xUnit tests that write protocol messages to bytes with Serialize and read them back into fresh
 * instances with Deserialize. Each read takes a byte array and a ref index that Deserialize moves
 * past the bytes it consumed. The tests check that fields survive the round trip, including nested
 * health messages, and that the index stops exactly at the end of the message. One test places the
 * message inside a larger buffer, and another corrupts a length field and expects an exception.
 */
using System;
using System.Collections.Generic;
using Ralronix.Common.Mathematics;
using Ralronix.IST.iGPS.PublicInterface;
using Ralronix.MetrologyData.SetupData;
using Ralronix.MetrologyData.StatusData;
using Xunit;

namespace PublicInterface.Tests
{
    /// <summary>
    /// The protocol's messages written and read back.
    /// </summary>
    public class MessageTests
    {
        [Fact]
        public void RequestMessageRoundTripsRequestNamesAndSetupData()
        {
            MetrologySetupData setup = new MetrologySetupData();
            setup.Transmitters.Add("T1");
            // The setup data travels as the raw bytes from MetrologySetupData.Serialize, so the
            // message carries it without interpreting it.
            RequestMessage sent = new RequestMessage(Request.UploadSetupData, new string[] { "Y", "Ab" }, setup.Serialize());

            // Read from inside a larger buffer: three bytes before it and four after.
            List<byte> data = new List<byte>(new byte[] { 0xFF, 0xFF, 0xFF });
            data.AddRange(sent.Serialize());
            data.AddRange(BitConverter.GetBytes(42));
            RequestMessage read = new RequestMessage();
            // Starting at 3 skips the three 0xFF prefix bytes, so the read must not assume the
            // message begins at offset 0.
            int index = 3;
            read.Deserialize(data.ToArray(), ref index);

            Assert.Equal(Request.UploadSetupData, read.Request);
            // The trailing 42 is read at the index Deserialize left behind, which proves the index
            // stopped exactly at the message end and did not touch the four bytes after it.
            Assert.Equal(42, BitConverter.ToInt32(data.ToArray(), index));
            Assert.Equal(new string[] { "Y", "Ab" }, read.Objects);
            MetrologySetupData readSetup = new MetrologySetupData();
            int setupIndex = 0;
            // SetupData is a standalone byte array, so its own read starts at offset 0 rather than
            // at the request's offset.
            readSetup.Deserialize(read.SetupData, ref setupIndex);
            Assert.Equal(new string[] { "T1" }, readSetup.Transmitters);
        }

        [Fact]
        public void RequestMessageRejectsSetupDataPastTheEnd()
        {
            // The index Length - 7 assumes the three setup bytes come last, preceded by a
            // four-byte size whose first byte holds the count, so it changes only that count.
            byte[] data = new RequestMessage(Request.UploadSetupData, new string[] { "N" }, new byte[] { 1, 2, 3 }).Serialize();
            // The setup size says 4 bytes where 3 follow.
            data[data.Length - 7] = 4;
            int index = 0;
            Assert.Throws<ArgumentOutOfRangeException>(delegate() { new RequestMessage().Deserialize(data, ref index); });
        }

        [Fact]
        public void GpsNetworkHealthMessageRoundTripsWhole()
        {
            Dictionary<string, double> errors = new Dictionary<string, double>();
            errors.Add("T1", 0.25);
            DetectorHealthMessage detector = new DetectorHealthMessage("D1", errors);
            Dictionary<string, IDetectorHealth> frameDetectors = new Dictionary<string, IDetectorHealth>();
            frameDetectors.Add("D1", detector);
            FrameHealthMessage frame = new FrameHealthMessage("F1", frameDetectors, FrameStableStatus.Stable);
            Dictionary<string, DetectorHealthMessage> seen = new Dictionary<string, DetectorHealthMessage>();
            seen.Add("D1", detector);
            // The sixth Transform argument, 90, is read back as Rz in the checks below.
            TransmitterHealthMessage transmitter = new TransmitterHealthMessage("T1", new Transform(1, 2, 3, 0, 0, 90), 0.5, new string[] { "M1" }, seen);
            // The arguments 7 and 3 are read back as AgentID and PceActiveIndex.
            PceHealthMessage pce = new PceHealthMessage("P1", PCEStatus.Connected, 7, PCEType.Iota, 2, 3, new IDetectorHealth[] { detector });
            MonumentHealthMessage monument = new MonumentHealthMessage("M1", new Transform(4, 5, 6, 0, 0, 0), 0.1, new TransmitterHealthMessage[] { transmitter }, MonumentStatus.Stable);
            GpsNetworkHealthMessage sent = new GpsNetworkHealthMessage(1, 2, 3, new int[] { 7, 8 }, new IFrameHealth[] { frame },
                new ITransmitterHealth[] { transmitter }, new IPceHealth[] { pce }, new IDetectorHealth[] { detector }, new IMonumentHealth[] { monument });

            byte[] data = sent.Serialize();
            GpsNetworkHealthMessage read = new GpsNetworkHealthMessage();
            int index = 0;
            read.Deserialize(data, ref index);

            // An index equal to data.Length means every written byte was consumed, with nothing
            // left over or read past the end.
            Assert.Equal(data.Length, index);
            Assert.Equal(new int[] { 1, 2, 3 }, new int[] { read.StableMonuments, read.TotalMonuments, read.CalibratedTransmitters });
            Assert.Equal(new int[] { 7, 8 }, read.ActiveAgentIds);
            Assert.Equal(FrameStableStatus.Stable, read.Frames[0].Status);
            // The error value is reached through the frame's detector looked up by name and then
            // its error for transmitter T1, so both nested dictionaries must survive the round
            // trip.
            Assert.Equal(0.25, read.Frames[0].GetDetectorHealth("D1").GetTransmitterError("T1"));
            Assert.Equal(90, read.Transmitters[0].Position.Rz);
            Assert.Equal("M1", read.Transmitters[0].VisibleMonuments[0]);
            Assert.Equal("D1", read.Transmitters[0].Detectors[0].Name);
            Assert.Equal(7, read.Pces[0].AgentID);
            Assert.Equal(3, read.Pces[0].PceActiveIndex);
            Assert.Equal("D1", read.Pces[0].Detectors[0].Name);
            Assert.Equal("D1", read.Detectors[0].Name);
            Assert.Equal(MonumentStatus.Stable, read.Monuments[0].Status);
            // The third argument of the monument's Transform, 6, reads back as Tz.
            Assert.Equal(6, read.Monuments[0].Position.Tz);
            Assert.Equal("T1", read.Monuments[0].VisibleTransmitters[0].Name);
        }

        [Fact]
        public void FrameHealthMessageKeepsItsStatusThroughTwoBytes()
        {
            // An empty detector dictionary is used so the test isolates the status value and the
            // end position of the index.
            FrameHealthMessage sent = new FrameHealthMessage("F1", new Dictionary<string, IDetectorHealth>(), FrameStableStatus.Unavailable);
            byte[] data = sent.Serialize();
            FrameHealthMessage read = new FrameHealthMessage();
            int index = 0;
            read.Deserialize(data, ref index);
            Assert.Equal(FrameStableStatus.Unavailable, read.Status);
            Assert.Equal(data.Length, index);
        }
    }
}
