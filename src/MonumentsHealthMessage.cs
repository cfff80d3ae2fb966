using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.Common.Mathematics;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message containing the health of one or more monuments.
    /// </summary>
    public class MonumentsHealthMessage : ISerializableMessage
    {
        #region Fields

        /// <summary>
        /// Wire type id for the list of monument healths.
        /// </summary>
        public const UInt16 TypeId = 12;

        private List<IMonumentHealth> monuments;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonumentsHealthMessage"/> class.
        /// </summary>
        public MonumentsHealthMessage()
        {
            monuments = new List<IMonumentHealth>();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MonumentsHealthMessage"/> class.
        /// </summary>
        /// <param name="monuments">The monuments.</param>
        public MonumentsHealthMessage(IList<IMonumentHealth> monuments)
        {
            // The input list is copied, so later changes by the caller do not affect this message.
            this.monuments = new List<IMonumentHealth>(monuments);
        }
        #endregion

        #region ISerializableMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return MonumentsHealthMessage.TypeId; }
        }
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize()
        {
            List<Byte> bytes = new List<Byte>();
            // The monument count comes before the records so the reader knows how many follow.
            bytes.AddRange(ObjectSerializer.Serialize(monuments.Count));
            // Every entry is cast to MonumentHealthMessage; any other IMonumentHealth
            // implementation throws InvalidCastException here.
            foreach (MonumentHealthMessage monument in monuments)
            {
                bytes.AddRange(monument.Serialize());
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
            Int32 monumentsCount = ObjectSerializer.DeserializeInt32(data, ref index);

            // Entries are appended to whatever the list already holds; it is not cleared
            // beforehand.
            for (int i = 0; i < monumentsCount; ++i)
            {
                MonumentHealthMessage monument = new MonumentHealthMessage();
                monument.Deserialize(data, ref index);
                monuments.Add(monument);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the monuments.
        /// </summary>
        /// <value>The monuments.</value>
        public ReadOnlyCollection<IMonumentHealth> Monuments
        {
            get { return monuments.AsReadOnly(); }
        }
        #endregion
    }
}
