/*
 * Bundles a snapshot of network health as message type 13: three counters, a list of active agent
 * ids, and lists of frame, transmitter, PCE, detector and monument health records. Serialize
 * writes the three counters, then each list as a count followed by its items in a fixed order.
 * Deserialize reads the same sequence with a shared running index and builds a concrete message
 * object for each nested record. Nested records are written through their own Serialize, so each
 * list element must be the matching concrete message class.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class GpsNetworkHealthMessage : ISerializableMessage, IGpsNetworkHealth
    {
        private int stableMonuments;
        private int totalMonuments;
        private int calibratedTransmitters;
        /// <summary>
        /// The lists hold interface types so callers can read them through IGpsNetworkHealth, but
        /// Serialize needs the concrete message class behind each element.
        /// </summary>
        private List<int> activeAgentIds;
        private List<IFrameHealth> frames;
        private List<ITransmitterHealth> transmitters;
        private List<IPceHealth> pces;
        private List<IDetectorHealth> detectors;
        private List<IMonumentHealth> monuments;

        public const ushort TypeId = 13;

        /// <summary>
        /// Empty lists let Deserialize append items directly without null checks.
        /// </summary>
        public GpsNetworkHealthMessage()
        {
            this.stableMonuments = 0;
            this.totalMonuments = 0;
            this.calibratedTransmitters = 0;
            this.activeAgentIds = new List<int>();
            this.frames = new List<IFrameHealth>();
            this.transmitters = new List<ITransmitterHealth>();
            this.pces = new List<IPceHealth>();
            this.detectors = new List<IDetectorHealth>();
            this.monuments = new List<IMonumentHealth>();
        }

        /// <summary>
        /// Each enumerable is copied into a new list, so later changes to the caller's collections
        /// do not alter this message. A null argument makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        public GpsNetworkHealthMessage(int stableMonuments, int totalMonuments, int calibratedTransmitters, IEnumerable<int> availableAgents, IEnumerable<IFrameHealth> frames, IEnumerable<ITransmitterHealth> transmitters, IEnumerable<IPceHealth> pces, IEnumerable<IDetectorHealth> detectors, IEnumerable<IMonumentHealth> monuments)
        {
            this.stableMonuments = stableMonuments;
            this.totalMonuments = totalMonuments;
            this.calibratedTransmitters = calibratedTransmitters;
            this.activeAgentIds = new List<int>(availableAgents);
            this.frames = new List<IFrameHealth>(frames);
            this.transmitters = new List<ITransmitterHealth>(transmitters);
            this.pces = new List<IPceHealth>(pces);
            this.detectors = new List<IDetectorHealth>(detectors);
            this.monuments = new List<IMonumentHealth>(monuments);
        }

        #region IGpsNetworkHealth Members

        public int StableMonuments
        {
            get { return this.stableMonuments; }
        }

        public int TotalMonuments
        {
            get { return this.totalMonuments; }
        }

        public int CalibratedTransmitters
        {
            get { return this.calibratedTransmitters; }
        }

        /// <summary>
        /// AsReadOnly wraps the live list rather than copying it, so the returned view also shows
        /// items that a later Deserialize adds.
        /// </summary>
        public ReadOnlyCollection<int> ActiveAgentIds
        {
            get { return this.activeAgentIds.AsReadOnly(); }
        }

        public ReadOnlyCollection<IFrameHealth> Frames
        {
            get { return this.frames.AsReadOnly(); }
        }

        public ReadOnlyCollection<ITransmitterHealth> Transmitters
        {
            get { return this.transmitters.AsReadOnly(); }
        }

        public ReadOnlyCollection<IPceHealth> Pces
        {
            get { return this.pces.AsReadOnly(); }
        }

        public ReadOnlyCollection<IDetectorHealth> Detectors
        {
            get { return this.detectors.AsReadOnly(); }
        }

        public ReadOnlyCollection<IMonumentHealth> Monuments
        {
            get { return this.monuments.AsReadOnly(); }
        }

        #endregion

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(this.stableMonuments));
            data.AddRange(ObjectSerializer.Serialize(this.totalMonuments));
            data.AddRange(ObjectSerializer.Serialize(this.calibratedTransmitters));
            // Each list is prefixed by its count so the reader knows how many items follow. For
            // example, agents 4 and 7 are written as 2, then 4, then 7.
            data.AddRange(ObjectSerializer.Serialize(this.activeAgentIds.Count));
            foreach (int i in activeAgentIds)
                data.AddRange(ObjectSerializer.Serialize(i));
            data.AddRange(ObjectSerializer.Serialize(this.frames.Count));
            // The foreach casts each IFrameHealth to FrameHealthMessage, so an element of any
            // other implementing type throws InvalidCastException here. The transmitter, PCE,
            // detector and monument loops below cast in the same way.
            foreach (FrameHealthMessage f in this.frames)
                data.AddRange(f.Serialize());
            data.AddRange(ObjectSerializer.Serialize(this.transmitters.Count));
            foreach (TransmitterHealthMessage t in this.transmitters)
                data.AddRange(t.Serialize());
            data.AddRange(ObjectSerializer.Serialize(this.pces.Count));
            foreach (PceHealthMessage pce in this.pces)
                data.AddRange(pce.Serialize());
            data.AddRange(ObjectSerializer.Serialize(this.detectors.Count));
            foreach (DetectorHealthMessage det in this.detectors)
                data.AddRange(det.Serialize());
            data.AddRange(ObjectSerializer.Serialize(this.monuments.Count));
            foreach (MonumentHealthMessage mon in this.monuments)
                data.AddRange(mon.Serialize());
            return data.ToArray();
        }

        /// <summary>
        /// Items are appended to the existing lists, which are not cleared first, so deserializing
        /// into a populated instance adds to what is already there.
        /// </summary>
        public void Deserialize(byte[] data, ref int index)
        {
            this.stableMonuments = ObjectSerializer.DeserializeInt32(data, ref index);
            this.totalMonuments = ObjectSerializer.DeserializeInt32(data, ref index);
            this.calibratedTransmitters = ObjectSerializer.DeserializeInt32(data, ref index);
            // count is reused for each section, and each value is read just before the loop it
            // bounds, matching the order in which Serialize wrote them.
            int count = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < count; i++)
                this.activeAgentIds.Add(ObjectSerializer.DeserializeInt32(data, ref index));
            count = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < count; i++)
            {
                // A fresh instance is needed for each element because each one is stored in the
                // list; reusing one object would make every entry the same object.
                FrameHealthMessage frame = new FrameHealthMessage();
                frame.Deserialize(data, ref index);
                this.frames.Add(frame);
            }
            count = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < count; i++)
            {
                TransmitterHealthMessage trans = new TransmitterHealthMessage();
                trans.Deserialize(data, ref index);
                this.transmitters.Add(trans);
            }
            count = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < count; i++)
            {
                PceHealthMessage pce = new PceHealthMessage();
                pce.Deserialize(data, ref index);
                this.pces.Add(pce);
            }
            count = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < count; i++)
            {
                DetectorHealthMessage det = new DetectorHealthMessage();
                det.Deserialize(data, ref index);
                this.detectors.Add(det);
            }
            // Monuments come last, so after this loop index sits just past the whole message.
            count = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < count; i++)
            {
                MonumentHealthMessage monument = new MonumentHealthMessage();
                monument.Deserialize(data, ref index);
                this.monuments.Add(monument);
            }
        }
        #endregion
    }
}
