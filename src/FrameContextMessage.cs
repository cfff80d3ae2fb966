/*
 * Wraps a FrameStatusContextData under type id 333 and leaves all byte encoding to it. Serialize
 * never writes the name. After Deserialize the name is taken from the context's FrameName, so a
 * name given to the constructor survives a round trip only if it matches that value.
 */
using System;
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class FrameContextMessage : ISerializableMessage
    {
        #region Declarations
        public const ushort TypeId = 333;
        FrameStatusContextData context;
        string name;
        #endregion //Declarations

        #region ISerializableMessage interface
        public ushort Type { get { return TypeId; } }
        #endregion //ISerializableMessage interface

        public FrameContextMessage()
        {
            // Receiving instances need a non-null context because Deserialize fills it in place.
            context = new FrameStatusContextData();
            name = string.Empty;
        }
        public FrameContextMessage(string name, FrameStatusContextData context)
        {
            this.context = context;
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public FrameStatusContextData FrameContext
        {
            get { return context; }
        }
        #region ISerializable interface
        public byte[] Serialize()
        {
            return context.Serialize();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            context.Deserialize(data, ref index);
            // This runs after the context is filled, so Name reflects the received data.
            name = context.FrameName;
        }
        #endregion ISerializable interface
    }
}
