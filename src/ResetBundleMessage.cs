/*
 * Signals a bundle reset as message type 207 with no payload. Serialize returns an empty array and
 * Deserialize reads nothing, leaving the shared index where it was, so the type code alone carries
 * the meaning.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class ResetBundleMessage : ISerializableMessage, IResetBundle
    {
        public const ushort TypeId = 207;

        public ResetBundleMessage()
        {
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public byte[] Serialize()
        {
            return new byte[0];
        }

        public void Deserialize(byte[] data, ref int index)
        {
        }
        #endregion
    }
}
