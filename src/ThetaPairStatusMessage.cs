using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using System.Collections.ObjectModel;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Contains the status data for several theta pairs.
    /// </summary>
    public class ThetaPairStatusMessage : ISerializableMessage
    {
        #region Fields

        /// <summary>
        /// Identifies this message on the wire; it must stay unique among message type ids and
        /// match the value the peer expects.
        /// </summary>
        public const UInt16 TypeId = 2010;

        private List<ThetaPairStatus> _status;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThetaPairStatusMessage"/> class.
        /// </summary>
        public ThetaPairStatusMessage()
        {
            _status = new List<ThetaPairStatus>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThetaPairStatusMessage"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        public ThetaPairStatusMessage(List<ThetaPairStatus> status)
        {
            // The given list is kept as is, not copied, so later changes by the caller show up in
            // Status and in Serialize.
            _status = status;
        }

        #endregion

        #region IPublicInterfaceMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return ThetaPairStatusMessage.TypeId; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public ReadOnlyCollection<ThetaPairStatus> Status
        {
            get { return _status.AsReadOnly(); } 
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
            // The element count is written first so Deserialize knows how many ThetaPairStatus
            // records follow.
            bytes.AddRange(ObjectSerializer.Serialize(this._status.Count)); //We need to serialize the amount of element in the list so we knoe how many to read
            foreach (ThetaPairStatus st in _status)
            {
                bytes.AddRange(st.Serialize());
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        public void Deserialize(byte[] data, ref int index)
        {
            // Clearing first lets one instance be reused for several messages without collecting
            // stale entries.
            this._status.Clear();
            Int32 count = ObjectSerializer.DeserializeInt32(data, ref index); //Retrives the number of element in the list
           // A count of zero or less reads no records and leaves the list empty.
           for(int i = 0; i < count; i++)
           {
                ThetaPairStatus st = new ThetaPairStatus();
                st.Deserialize(data, ref index);
                _status.Add(st);
           }
        }

        #endregion

    }
}
