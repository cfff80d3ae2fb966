using System;
using System.Collections.Generic;
using Ralronix.Common.Mathematics;
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message that contains the health of a monument.
    /// </summary>
    public class MonumentHealthMessage : ISerializableMessage, IMonumentHealth
    {
        #region Fields
        public const UInt16 TypeId = 9;

        private string name;
        private Transform position;
        private double error;
        private MonumentStatus _status;
        private List<TransmitterHealthMessage> visibleTransmitters;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MonumentHealthMessage"/> class.
        /// </summary>
        public MonumentHealthMessage()
        {
            name = string.Empty;
            position = new Transform();
            error = 0d;
            _status = MonumentStatus.Unknown;
            visibleTransmitters = new List<TransmitterHealthMessage>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonumentHealthMessage"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="position">The position.</param>
        /// <param name="error">The RMS error.</param>
        /// <param name="visibleTransmitters">The visible transmitters.</param>
        /// <param name="status">The status.</param>
        public MonumentHealthMessage(string name, Transform position, double error, IEnumerable<TransmitterHealthMessage> visibleTransmitters, MonumentStatus status)
        {
            this.name = name;
            this.position = position;
            this.error = error;
            _status = status;
            this.visibleTransmitters = new List<TransmitterHealthMessage>(visibleTransmitters);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the monu status.
        /// </summary>
        /// <value>The monu status.</value>
         public MonumentStatus Status
        {
            get { return _status; }
        }

        #region INetworkMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return MonumentHealthMessage.TypeId; }
        }
        #endregion
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return name; }
        }
        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        public Transform Position
        {
            get { return position; }
        }
        /// <summary>
        /// Gets the rMS error.
        /// </summary>
        /// <value>The RMS error.</value>
        public double Error
        {
            get { return error; }
        }
        /// <summary>
        /// Gets the transmitters.
        /// </summary>
        /// <value>The transmitters.</value>
        public ReadOnlyCollection<ITransmitterHealth> VisibleTransmitters
        {
            // A fresh converted read-only copy is built on each access.
            get { return visibleTransmitters.ConvertAll<ITransmitterHealth>(TransmitterMessageToInterfaceConverter).AsReadOnly(); }
        }
        private ITransmitterHealth TransmitterMessageToInterfaceConverter(TransmitterHealthMessage msg)
        {
            return msg;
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
            // Field order here must match the read order in Deserialize: name, position, error,
            // status, then transmitters.
            bytes.AddRange(ObjectSerializer.Serialize(this.name));
            bytes.AddRange(ObjectSerializer.Serialize(this.position));
            bytes.AddRange(ObjectSerializer.Serialize(this.error));
            // The status enum goes out as an int, and Deserialize reads it back with
            // DeserializeInt32.
            bytes.AddRange(ObjectSerializer.Serialize((int)_status));

            bytes.AddRange(ObjectSerializer.Serialize(this.visibleTransmitters.Count));
            foreach (TransmitterHealthMessage item in visibleTransmitters)
            {
                bytes.AddRange(item.Serialize());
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
            name = ObjectSerializer.DeserializeString(data, ref index);
            position = ObjectSerializer.DeserializePosition3D(data, ref index);
            error = ObjectSerializer.DeserializeDouble(data, ref index);

            _status= (MonumentStatus) ObjectSerializer.DeserializeInt32(data, ref index);

            // Transmitters are appended to the existing list, which is not cleared first.
            int transmittersCount = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < transmittersCount; ++i)
            {
                TransmitterHealthMessage msg = new TransmitterHealthMessage();
                msg.Deserialize(data, ref index);
                this.visibleTransmitters.Add(msg);
            }
        }
        #endregion
    }
}
