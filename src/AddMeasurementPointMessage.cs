/*
 * Carries one boolean result under message type 204. ObjectSerializer encodes and decodes it. A
 * sender builds it with the result and calls Serialize; the receiver makes an empty instance and
 * Deserialize fills in the flag.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class AddMeasurementPointMessage : ISerializableMessage, IAddMeasurementPoint
    {
        public const ushort TypeId = 204;

        private bool _ret;

        public AddMeasurementPointMessage()
        {
            // Defaults to true until a constructor argument or Deserialize sets another value.
            _ret = true;
        }

        public AddMeasurementPointMessage(bool ret)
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
