/*
 * Holds the health figures for one transmitter pair as message type 15: a name, a
 * DetectorStableStatus, sample size, resolution, an ignored flag and a multipath value. Serialize
 * writes these with ObjectSerializer in a fixed order, and Deserialize reads them back in that
 * same order from the shared index. TransmitterPairsHealthMessage writes a list of these inline,
 * so this layout is also part of that message's layout.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class TransmitterPairHealthMessage : ISerializableMessage, ITransmitterPairHealth
    {
        public const ushort TypeId = 15;

        private string name;
        private DetectorStableStatus status;
        private double sampleSize;
        private double resolution;
        private bool ignored;
        private double multiPath;

        public TransmitterPairHealthMessage()
        {
            // Until filled in, an instance reads as an unnamed, NOT_TRACKED, ignored pair with NaN
            // in every numeric figure.
            name = string.Empty;
            status = DetectorStableStatus.NOT_TRACKED;
            sampleSize = double.NaN;
            resolution = double.NaN;
            ignored = true;
            multiPath = double.NaN;
        }

        public TransmitterPairHealthMessage(string name, DetectorStableStatus status, double sampleSize, double resolution, bool ignored, double multiPath)
        {
            this.name = name;
            this.status = status;
            this.sampleSize = sampleSize;
            this.resolution = resolution;
            this.ignored = ignored;
            this.multiPath = multiPath;
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public string Name
        {
            get { return name; }
        }

        public double MultiPath
        {
            get { return multiPath; }
        }

        public bool Ignored
        {
            get { return ignored; }
        }

        public double Resolution
        {
            get { return resolution; }
        }

        public double SampleSize
        {
            get { return sampleSize; }
        }

        public DetectorStableStatus Status
        {
            get { return status; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();

            data.AddRange(ObjectSerializer.Serialize(name));
            // The status travels as its Int32 value and Deserialize casts it back, so a number the
            // receiver's enum does not define still comes through unchanged.
            data.AddRange(ObjectSerializer.Serialize((int)status));
            data.AddRange(ObjectSerializer.Serialize(sampleSize));
            data.AddRange(ObjectSerializer.Serialize(resolution));
            data.AddRange(ObjectSerializer.Serialize(ignored));
            // The order is name, status, sample size, resolution, ignored, multipath. Any change
            // here must be matched in Deserialize.
            data.AddRange(ObjectSerializer.Serialize(multiPath));

            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            name = ObjectSerializer.DeserializeString(data, ref index);
            status = (DetectorStableStatus)ObjectSerializer.DeserializeInt32(data, ref index);
            sampleSize = ObjectSerializer.DeserializeDouble(data, ref index);
            resolution = ObjectSerializer.DeserializeDouble(data, ref index);
            ignored = ObjectSerializer.DeserializeBoolean(data, ref index);
            multiPath = ObjectSerializer.DeserializeDouble(data, ref index);
        }

        #endregion
    }
}
