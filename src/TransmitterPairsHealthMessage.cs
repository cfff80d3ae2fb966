/*
 * Groups the health reports of several transmitter pairs under one name, as message type 16.
 * Serialize writes the name, an Int32 count and then each TransmitterPairHealthMessage's bytes.
 * Deserialize reads the name and count, then rebuilds each pair in turn from the shared index. The
 * detector and monument health messages embed this layout for every group they carry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class TransmitterPairsHealthMessage : ISerializableMessage, ITransmitterPairsHealth
    {
        public const ushort TypeId = 16;

        private string name;
        private List<ITransmitterPairHealth> transmitters;

        public TransmitterPairsHealthMessage()
        {
            name = string.Empty;
            transmitters = new List<ITransmitterPairHealth>();
        }

        public TransmitterPairsHealthMessage(string name, IEnumerable<ITransmitterPairHealth> transmitters)
        {
            this.name = name;
            // Copies the sequence into a new list, though the pair objects themselves are shared
            // with the caller.
            this.transmitters = new List<ITransmitterPairHealth>(transmitters);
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

        public ReadOnlyCollection<ITransmitterPairHealth> Transmitters
        {
            get { return transmitters.AsReadOnly(); }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();

            data.AddRange(ObjectSerializer.Serialize(name));
            data.AddRange(ObjectSerializer.Serialize(transmitters.Count));
            // The foreach casts each entry to TransmitterPairHealthMessage, so every entry must be
            // that concrete type.
            foreach (TransmitterPairHealthMessage transPair in transmitters)
            {
                data.AddRange(transPair.Serialize());
            }

            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            name = ObjectSerializer.DeserializeString(data, ref index);
            // Pairs are added to the current list, so this expects a freshly built instance.
            int amount = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < amount; ++i)
            {
                TransmitterPairHealthMessage message = new TransmitterPairHealthMessage();
                message.Deserialize(data, ref index);
                transmitters.Add(message);
            }
        }

        #endregion
    }
}
