using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message sent to request the loading of bundle data.
    /// </summary>
    public class LoadBundleDataMessage : ISerializableMessage
    {
        #region Fields
        /// <summary>
        /// Wire type id for this request; it must not collide with other message ids.
        /// </summary>
        public const UInt16 TypeId = 305;

        private string errorMessage;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadBundleDataMessage"/> class.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public LoadBundleDataMessage(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        #region ISerializableMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return LoadBundleDataMessage.TypeId; }
        }
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize()
        {
            List<Byte> bytes = new List<Byte>();
            // The whole payload is this one string, so Deserialize must read exactly one string
            // back.
            bytes.AddRange(ObjectSerializer.Serialize(errorMessage));
            return bytes.ToArray();
        }
        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        public void Deserialize(byte[] data, ref int index)
        {
            // Consumes one string and advances index past it for any data that follows.
            errorMessage = ObjectSerializer.DeserializeString(data, ref index);
        }
        #endregion
    }
}
