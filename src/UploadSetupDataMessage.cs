using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;
using Ralronix.MetrologyData.SetupData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message sent to retrieve the setup data.
    /// </summary>
    public class UploadSetupDataMessage : ISerializableMessage, IUploadSetupData
    {
        #region Fields
        
        /// <summary>
        /// Wire type id for the setup-data upload message.
        /// </summary>
        public const UInt16 TypeId = 301;

        private IMetrologySetupData _setupData;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadSetupDataMessage"/> class.
        /// </summary>
        public UploadSetupDataMessage()
        {
            // A concrete MetrologySetupData is created so that the casts in Serialize and
            // Deserialize succeed.
            _setupData = new MetrologySetupData();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadSetupDataMessage"/> class.
        /// </summary>
        /// <param name="mData">The SetupData data.</param>
        public UploadSetupDataMessage(IMetrologySetupData mData)
        {
            // Any IMetrologySetupData is accepted here, but serializing casts it to
            // MetrologySetupData, so another implementation throws InvalidCastException.
            _setupData = mData;
        }
        #endregion

        #region INetworkMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return UploadSetupDataMessage.TypeId; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the setup data.
        /// </summary>
        /// <value>The setup data.</value>
        public IMetrologySetupData SetupData
        {
            get { return _setupData; }
        }
        #endregion

        #region ISerializableMessage Members
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize()
        {
            // The payload is exactly the setup data's own bytes, with no count or header around
            // them.
            return ((MetrologySetupData)this._setupData).Serialize();
        }
        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        public void Deserialize(byte[] data, ref int index)
        {
            ((MetrologySetupData)this._setupData).Deserialize(data, ref index);
        }
        #endregion
    }
}
