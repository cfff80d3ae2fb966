using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message sent to request saving bundle data.
    /// </summary>
    public class SaveBundleDataMessage : ISerializableMessage
    {
        #region Fields
        /// <summary>
        /// Wire type id for the save request, one above the load request id.
        /// </summary>
        public const UInt16 TypeId = 306;

        private string errorMessage;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveBundleDataMessage"/> class.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public SaveBundleDataMessage(string errorMessage)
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
            get { return SaveBundleDataMessage.TypeId; }
        }
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize()
        {
            List<Byte> bytes = new List<Byte>();
            // The payload is only this string, mirrored by the single DeserializeString call
            // below.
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
            // Reads the single string written by Serialize and moves index past it.
            errorMessage = ObjectSerializer.DeserializeString(data, ref index);
        }
        #endregion
    }
}
