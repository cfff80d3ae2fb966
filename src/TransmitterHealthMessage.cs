/*
 * Holds one transmitter's health as message type 8: name, Transform position, error, visible
 * monument names, and detector health records keyed by name. Serialize writes name, position and
 * error, then a count with each monument name, then a count with each detector's own bytes.
 * Deserialize reads them back in the same order. Detectors are exposed as a new read-only list
 * built on each access.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.Common.Mathematics;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class TransmitterHealthMessage : ISerializableMessage, ITransmitterHealth
    {
        private string name;
        private Transform position;
        private double error;
        private List<string> visibleMonuments;
        /// <summary>
        /// Keyed by detector name. Deserialize uses each detector's Name as the key, so two
        /// detectors with the same name in the stream make Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, DetectorHealthMessage> detectors;

        public const ushort TypeId = 8;

        public TransmitterHealthMessage()
        {
            this.name = string.Empty;
            this.position = new Transform();
            this.error = 0.0;
            this.visibleMonuments = new List<string>();
            this.detectors = new Dictionary<string, DetectorHealthMessage>();
        }

        /// <summary>
        /// Copies both collections so later changes by the caller do not affect this message; the
        /// dictionary copy keeps the caller's keys as given.
        /// </summary>
        public TransmitterHealthMessage(string name, Transform position, double error, IEnumerable<string> visibleMonuments, IDictionary<string, DetectorHealthMessage> detectors)
        {
            this.name = name;
            this.position = position;
            this.error = error;
            this.visibleMonuments = new List<string>(visibleMonuments);
            this.detectors = new Dictionary<string, DetectorHealthMessage>(detectors);
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        #endregion

        #region ITransmitterHealth Members

        public string Name
        {
            get { return this.name; }
        }

        public Transform Position
        {
            get { return this.position; }
        }

        public double Error
        {
            get { return this.error; }
        }

        public ReadOnlyCollection<string> VisibleMonuments
        {
            get { return this.visibleMonuments.AsReadOnly(); }
        }

        public ReadOnlyCollection<IDetectorHealth> Detectors
        {
            get
            {
                // Each call builds a new list from the dictionary values, so the result is a
                // snapshot; an empty dictionary yields an empty collection rather than null.
                if (this.detectors.Count == 0)
                    return new List<IDetectorHealth>().AsReadOnly();
                List<IDetectorHealth> dets = new List<IDetectorHealth>(this.detectors.Count);
                foreach (IDetectorHealth det in this.detectors.Values)
                    dets.Add(det);
                return dets.AsReadOnly();
            }
        }

        #endregion
        #region ISerializableMessage Members

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(this.name));
            data.AddRange(ObjectSerializer.Serialize(this.position));
            data.AddRange(ObjectSerializer.Serialize(this.error));
            data.AddRange(ObjectSerializer.Serialize(this.visibleMonuments.Count));
            foreach (string s in this.visibleMonuments)
                data.AddRange(ObjectSerializer.Serialize(s));
            data.AddRange(ObjectSerializer.Serialize(this.detectors.Count));
            // Only the values are written, not the keys. On reading, each key comes from the
            // detector's Name, so the key must equal that name for the map to round-trip.
            foreach (string s in this.detectors.Keys)
                data.AddRange(this.detectors[s].Serialize());
            return data.ToArray();
        }

        /// <summary>
        /// Neither list is cleared first, so deserializing into a populated instance appends
        /// monuments and can hit duplicate detector keys.
        /// </summary>
        public void Deserialize(byte[] data, ref int index)
        {
            this.name = ObjectSerializer.DeserializeString(data, ref index);
            this.position = ObjectSerializer.DeserializePosition3D(data, ref index);
            this.error = ObjectSerializer.DeserializeDouble(data, ref index);
            int monumentsCount = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < monumentsCount; i++)
                this.visibleMonuments.Add(ObjectSerializer.DeserializeString(data, ref index));
            int dets = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int j = 0; j < dets; j++)
            {
                DetectorHealthMessage detector = new DetectorHealthMessage();
                detector.Deserialize(data, ref index);
                this.detectors.Add(detector.Name, detector);
            }
        }

        #endregion

    }

}
