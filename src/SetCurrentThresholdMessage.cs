/*
 * Carries one boolean result as message type 2012, using ObjectSerializer in both directions. A
 * sender sets the flag through the constructor and serializes it. A receiver creates an empty
 * instance, and Deserialize overwrites the flag while moving the shared index past it.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class SetCurrentThresholdMessage : ISerializableMessage
    {
        public const ushort TypeId = 2012;

        private bool _ret;

        public SetCurrentThresholdMessage()
        {
            // Defaults to true when no value is given.
            _ret = true;
        }

        public SetCurrentThresholdMessage(bool ret)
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
