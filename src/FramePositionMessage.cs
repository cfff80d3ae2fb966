/*
 * Pairs a frame name with its Transform as message type 3, serialized as the name followed by the
 * position. Deserialize must read the fields in that same order, because both steps share one
 * running index into the buffer.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class FramePositionMessage : ISerializableMessage
    {
        private Transform position;
        private string name;

        public const ushort TypeId = 3;

        /// <summary>
        /// Starts with an empty name and a default Transform so that a blank instance can be filled
        /// by Deserialize.
        /// </summary>
        public FramePositionMessage()
        {
            this.position = new Transform();
            this.name = string.Empty;
        }

        public FramePositionMessage(string name, Transform position)
        {
            this.position = position;
            this.name = name;
        }

        #region FramePositionMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public Transform Position
        {
            get { return this.position; }
        }

        #endregion

        #region ISerializableMessage Members

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(this.name));
            data.AddRange(ObjectSerializer.Serialize(this.position));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            this.name = ObjectSerializer.DeserializeString(data, ref index);
            // Reads the position with DeserializePosition3D, which has to consume exactly the
            // bytes that the Transform overload of Serialize wrote, or the index drifts.
            this.position = ObjectSerializer.DeserializePosition3D(data, ref index);
        }
        #endregion
    }
}
