/*
 * Holds one PCE's health as message type 14: name, status, agent id, type, two indices and a list
 * of detector health records. Serialize writes the scalar fields, with the enums as int32, then a
 * detector count and each detector's own bytes. Deserialize clears the detector list, reads the
 * same order back and casts the ints to the enums. GpsNetworkHealthMessage embeds these records in
 * its own stream.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using System.Collections.ObjectModel;
using Ralronix.MetrologyData;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class PceHealthMessage : ISerializableMessage, IPceHealth
    {
        private string name;
        private PCEStatus status;
        private int agentId;
        private PCEType type;
        private int detectorMuxIndex;
        private int pceActiveIndex;
        private List<IDetectorHealth> detectors;

        public const ushort TypeId = 14;

        /// <summary>
        /// Defaults are -1 for the agent id and both indices, Connected for status and Iota for
        /// type; Deserialize overwrites all of them.
        /// </summary>
        public PceHealthMessage()
        {
            this.name = string.Empty;
            this.status = PCEStatus.Connected;
            this.agentId = -1;
            this.type = PCEType.Iota;
            this.detectorMuxIndex = -1;
            this.pceActiveIndex = -1;
            this.detectors = new List<IDetectorHealth>();
        }

        /// <summary>
        /// The detector sequence is copied into a new list, and every element must be a
        /// DetectorHealthMessage for Serialize to succeed.
        /// </summary>
        public PceHealthMessage(string name, PCEStatus status, int agentId, PCEType type, int detectorMuxIndex, int pceActiveIndex, IEnumerable<IDetectorHealth> detectors)
        {
            this.name = name;
            this.status = status;
            this.agentId = agentId;
            this.type = type;
            this.detectorMuxIndex = detectorMuxIndex;
            this.pceActiveIndex = pceActiveIndex;
            this.detectors = new List<IDetectorHealth>(detectors);
        }

        #region IPceHealth Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public PCEStatus Status
        {
            get { return this.status; }
        }

        public int AgentID
        {
            get { return this.agentId; }
        }

        public PCEType PCEType
        {
            get { return this.type; }
        }

        public int DetectorMuxIndex
        {
            get { return this.detectorMuxIndex; }
        }

        public int PceActiveIndex
        {
            get { return this.pceActiveIndex; }
        }

        public ReadOnlyCollection<IDetectorHealth> Detectors
        {
            get { return this.detectors.AsReadOnly(); }
        }


        #endregion

        #region ISerializableMessage Members

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(this.name));
            // Enums travel as their int32 values, so reordering or renumbering PCEStatus or
            // PCEType members changes how existing data decodes.
            data.AddRange(ObjectSerializer.Serialize((int)this.status));
            data.AddRange(ObjectSerializer.Serialize(this.agentId));
            data.AddRange(ObjectSerializer.Serialize((int)this.type));
            data.AddRange(ObjectSerializer.Serialize(this.detectorMuxIndex));
            data.AddRange(ObjectSerializer.Serialize(this.pceActiveIndex));
            data.AddRange(ObjectSerializer.Serialize(this.detectors.Count));
            // The cast to DetectorHealthMessage throws InvalidCastException for any other
            // IDetectorHealth implementation.
            foreach (DetectorHealthMessage det in this.detectors)
                data.AddRange(det.Serialize());
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            // Clearing first means that deserializing into a used instance replaces its detectors
            // instead of appending to them.
            this.detectors.Clear();
            this.name = ObjectSerializer.DeserializeString(data, ref index);
            // An int that matches no declared PCEStatus member is still cast without error and
            // produces an undefined enum value.
            this.status = (PCEStatus)ObjectSerializer.DeserializeInt32(data, ref index);
            this.agentId = ObjectSerializer.DeserializeInt32(data, ref index);
            this.type = (PCEType)ObjectSerializer.DeserializeInt32(data, ref index);
            this.detectorMuxIndex = ObjectSerializer.DeserializeInt32(data, ref index);
            this.pceActiveIndex = ObjectSerializer.DeserializeInt32(data, ref index);
            int dets = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < dets; i++) 
            {
                DetectorHealthMessage det = new DetectorHealthMessage();
                det.Deserialize(data, ref index);
                this.detectors.Add(det);
            }
        }
        #endregion
    }

}
