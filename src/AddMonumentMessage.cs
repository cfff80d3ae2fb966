/*
 * Carries one boolean result as message type 209. It is written through ObjectSerializer on send
 * and read back on receive. The parameterless constructor sets the result to true, and Deserialize
 * then overwrites it.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;
using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class AddMonumentMessage : ISerializableMessage, IAddMonument
    {
        private bool _ret;
        public const ushort TypeId = 209;
        public AddMonumentMessage()
        {
            _ret = true;
        }
        public AddMonumentMessage(bool ret)
        {
            this._ret = ret;
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public bool Ret
        {
            get { return this._ret; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(this._ret));
            return data.ToArray();
        }

        /// <summary>
        /// Advances index past the boolean so the caller can go on reading later fields from the
        /// same buffer.
        /// </summary>
        public void Deserialize(byte[] data, ref int index)
        {
            this._ret = ObjectSerializer.DeserializeBoolean(data, ref index);
        }

        #endregion

    }
}
