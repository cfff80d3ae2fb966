/*
 * Reports three flags, IGpsHealth, TransmittersHealth and MonumentsHealth, as message type 4.
 * Serialize writes each flag as one BitConverter byte in that order, three bytes in all.
 * Deserialize reads them back in the same order and moves the shared index one byte per flag.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class HealthStatusMessage : ISerializableMessage
    {
        public const ushort TypeId = 4;

        private bool iGpsHealth;
        private bool transmittersHealth;
        private bool monumentsHealth;

        /// <summary>
        /// All flags start false, so an instance that is never deserialized reports false for each.
        /// </summary>
        public HealthStatusMessage()
        {
            iGpsHealth = false;
            transmittersHealth = false;
            monumentsHealth = false;
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public HealthStatusMessage(bool iGpsHealth, bool transmittersHealth, bool monumentsHealth)
        {
            this.iGpsHealth = iGpsHealth;
            this.transmittersHealth = transmittersHealth;
            this.monumentsHealth = monumentsHealth;
        }

        public bool IGpsHealth
        {
            get { return iGpsHealth; }
        }

        public bool TransmittersHealth
        {
            get { return transmittersHealth; }
        }

        public bool MonumentsHealth
        {
            get { return monumentsHealth; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            // On the wire the order is IGpsHealth, transmitters, monuments. Changing it would swap
            // flags on a receiver that reads in the old order.
            data.AddRange(BitConverter.GetBytes(iGpsHealth));
            data.AddRange(BitConverter.GetBytes(transmittersHealth));
            data.AddRange(BitConverter.GetBytes(monumentsHealth));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            // BitConverter.ToBoolean treats any nonzero byte as true.
            iGpsHealth = BitConverter.ToBoolean(data, index);
            index += sizeof(bool);
            transmittersHealth = BitConverter.ToBoolean(data, index);
            index += sizeof(bool);
            monumentsHealth = BitConverter.ToBoolean(data, index);
            index += sizeof(bool);
        }

        #endregion
    }
}
