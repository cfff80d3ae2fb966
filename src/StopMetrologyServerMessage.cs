/*
 * Carries one boolean result for message type 1001, encoded and read back through
 * ObjectSerializer. The constructor or Deserialize sets the flag and Ret exposes it. Deserialize
 * moves the shared index past the encoded value so following fields can be read.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class StopMetrologyServerMessage : ISerializableMessage, IStopMetrologyServer
    {
        public const ushort TypeId = 1001;

        private bool _ret;

        public StopMetrologyServerMessage()
        {
            // Holds true until a constructor argument or Deserialize replaces it.
            _ret = true;
        }

        public StopMetrologyServerMessage(bool ret)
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
