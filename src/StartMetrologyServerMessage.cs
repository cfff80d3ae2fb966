/*
 * Carries a single Boolean result, Ret, under type id 1000 for the IStartMetrologyServer
 * interface. The body is that one value encoded by ObjectSerializer, so Serialize and Deserialize
 * each handle exactly one field.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class StartMetrologyServerMessage : ISerializableMessage, IStartMetrologyServer
    {
        #region Declarations
        public const ushort TypeId = 1000;
        bool _ret;
        #endregion //Declarations

        #region Constructors
        public StartMetrologyServerMessage() 
        {
            // Defaults to true, so a message built without an argument reports true until
            // Deserialize overwrites it.
            _ret = true;
        }
        public StartMetrologyServerMessage(bool ret)
        {
            _ret = ret;
        }
        #endregion 

        #region IStartMetrologyServer Interface
        public bool Ret
        {
            get { return _ret; }
        }
        #endregion //IStartMetrologyServer Interface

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
            // Reads the only field; nothing follows it in this message body.
            _ret = ObjectSerializer.DeserializeBoolean(data, ref index);
        }
        #endregion ISerializable interface
    }
}
