/*
 * Carries one boolean result for message type 211, encoded and decoded with ObjectSerializer. The
 * sender constructs it with the flag and calls Serialize. The receiver creates an empty instance
 * and calls Deserialize, which moves the shared index past the flag.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class EnableFrameMessage : ISerializableMessage, IEnableFrame
    {
        public const ushort TypeId = 211;

        private bool _ret;

        public EnableFrameMessage()
        {
            // Reads as true until a constructor argument or Deserialize supplies a value.
            _ret = true;
        }

        public EnableFrameMessage(bool ret)
        {
            _ret = ret;
        }

        #region ISerializableMessage Members

        public bool Ret
        {
            get { return _ret; }
        }

        public ushort Type
        {
            get { return TypeId; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(_ret));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            _ret = ObjectSerializer.DeserializeBoolean(data, ref index);
        }

        #endregion
    }
}
