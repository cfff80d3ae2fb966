using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.Common.Mathematics;
using Ralronix.MetrologyData.SetupData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message sent to set the bundles frame of reference.
    /// </summary>
    public class SetBundleFrameReferenceMessage : ISerializableMessage, ISetBundleFrameReference
    {
        #region Fields

        /// <summary>
        /// Wire type id for the request to set the bundle frame of reference.
        /// </summary>
        public const UInt16 TypeId = 208;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SetBundleFrameReferenceMessage"/> class.
        /// </summary>
        public SetBundleFrameReferenceMessage()
        {
        }
        #endregion

        #region INetworkMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return SetBundleFrameReferenceMessage.TypeId; }
        }
        #endregion

        #region ISerializableMessage Members
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize()
        {
            // The message carries no payload; its type id alone is the command.
            return new byte[0];
        }
        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        public void Deserialize(byte[] data, ref int index)
        {
        }
        #endregion
    }
}
