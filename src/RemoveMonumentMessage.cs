using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message that commands the server to remove the latest monument.
    /// </summary>
    public class RemoveMonumentMessage : ISerializableMessage, IRemoveMonument
    {
        #region Fields

        public const UInt16 TypeId = 210;
        /// <summary>
        /// Defaults to true in the parameterless constructor.
        /// </summary>
        private bool _ret;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveMonumentMessage"/> class.
        /// </summary>
        public RemoveMonumentMessage()
        {
            _ret = true;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveMonumentMessage"/> class.
        /// </summary>
        /// <param name="ret">if set to <c>true</c> [ret].</param>
        public RemoveMonumentMessage(bool ret)
        {
            _ret = ret;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the ret.
        /// </summary>
        /// <value>The ret.</value>
        public bool Ret
        {
            get { return _ret; }
        }
        #endregion

        #region INetworkMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return RemoveMonumentMessage.TypeId; }
        }
        #endregion

        #region ISerializableMessage Members
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize()
        {
            List<Byte> bytes = new List<Byte>();
            // The payload is this one boolean, read back by DeserializeBoolean.
            bytes.AddRange(ObjectSerializer.Serialize(_ret));
            return bytes.ToArray();
        }
        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        public void Deserialize(byte[] data, ref int index)
        {
            _ret = ObjectSerializer.DeserializeBoolean(data, ref index);
        }
        #endregion
    }
}
