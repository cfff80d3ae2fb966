/*
 * Bundles transmitter-pair health groups as message type 18. It uses the same layout as the
 * detector health message: an Int32 count, then each TransmitterPairsHealthMessage's own bytes,
 * read back one after another from the shared index. The Detectors property returns these stored
 * groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class MonumentsTransmittersHealthMessage : ISerializableMessage
    {
        public const ushort TypeId = 18;

        private List<ITransmitterPairsHealth> transmitters;

        public MonumentsTransmittersHealthMessage()
        {
            transmitters = new List<ITransmitterPairsHealth>();
        }

        public MonumentsTransmittersHealthMessage(IEnumerable<ITransmitterPairsHealth> detectors)
        {
            // Copies the given sequence, so later changes to the caller's collection do not reach
            // this message.
            transmitters = new List<ITransmitterPairsHealth>(detectors);
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public ReadOnlyCollection<ITransmitterPairsHealth> Detectors
        {
            get { return transmitters.AsReadOnly(); }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();

            data.AddRange(ObjectSerializer.Serialize(transmitters.Count));
            // The foreach casts each element to TransmitterPairsHealthMessage, so other
            // ITransmitterPairsHealth implementations throw InvalidCastException here.
            foreach (TransmitterPairsHealthMessage transPair in transmitters)
            {
                data.AddRange(transPair.Serialize());
            }

            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            int amount = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < amount; ++i)
            {
                TransmitterPairsHealthMessage message = new TransmitterPairsHealthMessage();
                message.Deserialize(data, ref index);
                transmitters.Add(message);
            }
        }

        #endregion
    }
}
