/*
 * Bundles health reports for detectors as message type 17, each report a named group of
 * transmitter pairs. Serialize writes an Int32 count and then each group's own bytes. Deserialize
 * reads the count and rebuilds that many TransmitterPairsHealthMessage objects, in order, from the
 * shared index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class DetectorsTransmittersHealthMessage : ISerializableMessage
    {
        public const ushort TypeId = 17;

        private List<ITransmitterPairsHealth> detectors;

        public DetectorsTransmittersHealthMessage()
        {
            detectors = new List<ITransmitterPairsHealth>();
        }

        public DetectorsTransmittersHealthMessage(IEnumerable<ITransmitterPairsHealth> detectors)
        {
            // Copies the sequence into a new list, so the caller can reuse or change its
            // collection afterwards.
            this.detectors = new List<ITransmitterPairsHealth>(detectors);
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public ReadOnlyCollection<ITransmitterPairsHealth> Detectors
        {
            get { return detectors.AsReadOnly(); }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();

            data.AddRange(ObjectSerializer.Serialize(detectors.Count));
            // The foreach casts each element to TransmitterPairsHealthMessage, so every entry must
            // be that concrete type or an InvalidCastException is thrown.
            foreach (TransmitterPairsHealthMessage transPair in detectors)
            {
                data.AddRange(transPair.Serialize());
            }

            return data.ToArray();
        }

        /// <summary>
        /// Adds to the existing list rather than replacing it.
        /// </summary>
        public void Deserialize(byte[] data, ref int index)
        {
            int amount = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < amount; ++i)
            {
                TransmitterPairsHealthMessage message = new TransmitterPairsHealthMessage();
                message.Deserialize(data, ref index);
                detectors.Add(message);
            }
        }

        #endregion
    }
}
