/*
 * Requests the start of data collection under type id 202, with a single alltransmitter flag as
 * its payload, written and read through ObjectSerializer. Unlike the bundle request, this class
 * exposes no property for the flag, so the flag is visible only in the serialized bytes.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class StartCollectingDataMessage : ISerializableMessage, IStartCollectingData
    {
        #region Declarations
        public const ushort TypeId = 202;
        bool alltransmitter;
        #endregion //Declarations

        #region Constructors
        public StartCollectingDataMessage() 
        {
            // Receiving instances start at false until Deserialize overwrites the flag.
            alltransmitter = false;
        }
        public StartCollectingDataMessage(bool alltransmitter)
        {
            this.alltransmitter = alltransmitter;
        }
        #endregion 

        #region ISerializableMessage interface
        public ushort Type { get { return TypeId; } }
        #endregion //ISerializableMessage interface

        #region ISerializable interface
        public byte[] Serialize()
        {
            List<byte> returnList = new List<byte>();
            returnList.AddRange(ObjectSerializer.Serialize(alltransmitter));
            return returnList.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            alltransmitter = ObjectSerializer.DeserializeBoolean(data, ref index);
        }
        #endregion ISerializable interface
    }
}
