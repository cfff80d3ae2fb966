/*
 * Reports success or failure as one boolean under message type 2012, serialized and deserialized
 * with ObjectSerializer. A sender passes the outcome to the constructor and calls Serialize. A
 * receiver creates an empty instance, and Deserialize overwrites the flag and moves the shared
 * index past it so later data can follow.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
        public class SuccessOrFailureMessage : ISerializableMessage, ISuccessOrFailure
        {
            public const ushort TypeId = 2012;

            private bool _ret;

            public SuccessOrFailureMessage()
            {
                // Assumes success until a value is supplied.
                _ret = true;
            }

            public SuccessOrFailureMessage(bool ret)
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
