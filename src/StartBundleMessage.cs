/*
 * Requests the start of a bundle under type id 201, with one flag, Alltransmitter, as its only
 * payload. Both directions encode that single Boolean through ObjectSerializer, so the message
 * body holds nothing else.
 */
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class StartBundleMessage : ISerializableMessage, IStartBundle
    {
        #region Declarations
        public const ushort TypeId = 201;
        bool alltransmitter;
        #endregion //Declarations

        #region Constructors
        public StartBundleMessage()
        {
            // A default-built message, used for receiving, asks for false until Deserialize
            // overwrites the flag.
            alltransmitter = false;
        }
        public StartBundleMessage(bool alltransmitter)
        {
            this.alltransmitter = alltransmitter;
        }
        #endregion

        #region ISerializableMessage interface
        public ushort Type { get { return TypeId; } }
        #endregion //ISerializableMessage interface

        /// <summary>
        /// Read-only after construction; only Deserialize changes it.
        /// </summary>
        public bool Alltransmitter
        {
            get 
            {
                return alltransmitter;
            }
        }

        #region ISerializable interface
        public byte[] Serialize()
        {
            List<byte> returnList = new List<byte>();
            returnList.AddRange(ObjectSerializer.Serialize(alltransmitter));
            return returnList.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            // Reads back the single value written by Serialize.
            alltransmitter = ObjectSerializer.DeserializeBoolean(data, ref index);
        }
        #endregion ISerializable interface
    }
}
