/*
 * Carries the health of a set of transmitters as message type 11. Serialize writes an Int32 count
 * and then each TransmitterHealthMessage's own bytes. Deserialize reads the count and rebuilds
 * that many TransmitterHealthMessage objects in order from the shared index, adding them to the
 * list.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class TransmittersHealthMessage : ISerializableMessage
    {
        public const ushort TypeId = 11;

        private List<ITransmitterHealth> transmitters;

        public TransmittersHealthMessage()
        {
            transmitters = new List<ITransmitterHealth>();
        }

        public TransmittersHealthMessage(IEnumerable<ITransmitterHealth> transmitters)
        {
            // Copies the given sequence, so later changes to the caller's collection do not reach
            // this message.
            this.transmitters = new List<ITransmitterHealth>(transmitters);
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public ReadOnlyCollection<ITransmitterHealth> Transmitters
        {
            get { return transmitters.AsReadOnly(); }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();

            data.AddRange(ObjectSerializer.Serialize(transmitters.Count));
            // The foreach casts each element to TransmitterHealthMessage, so entries of any other
            // ITransmitterHealth type throw InvalidCastException.
            foreach (TransmitterHealthMessage t in transmitters)
            {
                data.AddRange(t.Serialize());
            }

            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            int amount = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < amount; ++i)
            {
                TransmitterHealthMessage message = new TransmitterHealthMessage();
                message.Deserialize(data, ref index);
                transmitters.Add(message);
            }
        }

        #endregion
    }
}
