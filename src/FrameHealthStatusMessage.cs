/*
 * Reports whether one named frame is healthy, as message type 5. The payload is one BitConverter
 * boolean byte followed by the frame name in UTF-16. The name has no length prefix, so it runs to
 * the end of the buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class FrameHealthStatusMessage : ISerializableMessage
    {
        public const ushort TypeId = 5;

        private string frameName;
        private bool healthStatus;

        public FrameHealthStatusMessage()
        {
        }

        public FrameHealthStatusMessage(string frameName, bool healthStatus)
        {
            this.frameName = frameName;
            this.healthStatus = healthStatus;
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public string FrameName
        {
            get { return frameName; }
        }

        public bool HealthStatus
        {
            get { return healthStatus; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            // The flag goes first because the name has no length field and can only be found by
            // taking all remaining bytes.
            data.AddRange(BitConverter.GetBytes(healthStatus));
            data.AddRange(Encoding.Unicode.GetBytes(frameName));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            healthStatus = BitConverter.ToBoolean(data, index);
            index += sizeof(bool);
            // Takes everything from index to the end of the buffer, so this message must be the
            // last item in the buffer.
            frameName = Encoding.Unicode.GetString(data, index, data.Length - index);
            index += data.Length - index;
        }

        #endregion
    }
}
