/*
 * Carries a single Boolean result under type id 212 and exposes it through Ret for the
 * IDisableFrame interface. Serialize and Deserialize both pass that one value through
 * ObjectSerializer, so sender and receiver must agree on this single-field layout.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class DisableFrameMessage : ISerializableMessage, IDisableFrame
    {
        #region Declarations
        public const ushort TypeId = 212;
        bool _ret;
        #endregion //Declarations

        #region Constructors
        public DisableFrameMessage() 
        {
            // A message built for receiving starts as true, and Deserialize overwrites it.
            _ret = true;
        }
        public DisableFrameMessage(bool ret)
        {
            _ret = ret;
        }
        #endregion 

        #region IDisableFrame Interface
        public bool Ret
        {
            get { return _ret; }
        }
        #endregion //IDisableFrame Interface

        #region ISerializableMessage interface
        public ushort Type { get { return TypeId; } }
        #endregion //ISerializableMessage interface

        #region ISerializable interface
        public byte[] Serialize()
        {
            List<byte> returnList = new List<byte>();
            returnList.AddRange(ObjectSerializer.Serialize(_ret));
            return returnList.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            // Reads back the single value Serialize wrote; no other fields follow it.
            _ret = ObjectSerializer.DeserializeBoolean(data, ref index);
        }
        #endregion ISerializable interface
    }
}
