/*
 * Carries a bundle-finished status string under type id 214. The string is sent as raw UTF-16
 * little-endian text with no length prefix or terminator. Deserialize takes every byte from index
 * to the end of the array as the status, so it must be the last thing in the buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class BundleFinishedMessage : ISerializableMessage
    {
        #region Declarations
        public const ushort TypeId = 214;
        string _status;
        #endregion //Declarations

        #region Constructors
        public BundleFinishedMessage()
        {
            _status = string.Empty;
        }
        public BundleFinishedMessage(string status)
        {
            _status = status;
        }
        #endregion

        public ushort Type { get { return TypeId; } }

        public string Status
        {
            get { return _status; }
        }

        #region ISerializable interface
        public byte[] Serialize()
        {
            List<byte> returnList = new List<byte>();
            // Each character becomes two bytes, so "Done" yields 8 bytes. A null status passed to
            // the constructor makes GetBytes throw here.
            returnList.AddRange(Encoding.Unicode.GetBytes(_status));
            return returnList.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            _status = Encoding.Unicode.GetString(data, index, data.Length - index);
        }
        #endregion ISerializable interface
    }
}
