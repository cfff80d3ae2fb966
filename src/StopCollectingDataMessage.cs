/*
 * Requests that data collection stop, as message type 203. A single boolean tells whether the
 * request covers all transmitters. The flag is written and read with ObjectSerializer, and
 * Deserialize moves the shared index past it.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class StopCollectingDataMessage : ISerializableMessage, IStopCollectingData
    {
        public const ushort TypeId = 203;

        private bool alltransmitter;

        public StopCollectingDataMessage()
        {
            // Defaults to false, so a request built without arguments does not cover all
            // transmitters.
            alltransmitter = false;
        }

        public StopCollectingDataMessage(bool alltransmitter)
        {
            this.alltransmitter = alltransmitter;
        }

         #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(alltransmitter));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            alltransmitter = ObjectSerializer.DeserializeBoolean(data, ref index);
        }
         #endregion
    }
}
