/*
 * Reports one detector's health as a name plus a map from transmitter name to error value, and
 * turns it to and from bytes. VisibleTransmitters, TransmittersCount and GetTransmitterError all
 * read the same private dictionary. The wire layout is the name, the entry count, then a name and
 * an error for each entry. Deserialize clears the map and rebuilds it from that layout, moving the
 * shared index forward.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message containing health of a detector.
    /// </summary>
    public class DetectorHealthMessage : ISerializableMessage, IDetectorHealth
    {
        #region Fields
        public const UInt16 TypeId = 6;

        private string name;
        /// <summary>
        /// Keyed by transmitter name, so each transmitter appears at most once.
        /// </summary>
        private Dictionary<string, double> transmittersError;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DetectorHealthMessage"/> class.
        /// </summary>
        public DetectorHealthMessage()
        {
            name = string.Empty;
            transmittersError = new Dictionary<string, double>();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DetectorHealthMessage"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="transmittersError">The transmitters error.</param>
        public DetectorHealthMessage(string name, IDictionary<string, double> transmittersError)
        {
            this.name = name;
            // Copies the caller's map, so later changes to it leave this message unchanged.
            this.transmittersError = new Dictionary<string, double>(transmittersError);
        }
        #endregion

        #region INetworkMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return DetectorHealthMessage.TypeId; }
        }
        #endregion

        #region Properties
        public string Name
        {
            get { return name; }
        }

        public int TransmittersCount
        {
            get { return transmittersError.Count; }
        }
        public string[] VisibleTransmitters
        {
            get
            {
                if (transmittersError.Count == 0)
                {
                    // With no entries this returns a fresh zero-length array rather than null.
                    return new string[0];
                }

                string[] transmittersArray = new string[transmittersError.Count];
                // Returns a copy of the keys, so changing the array does not change the map.
                transmittersError.Keys.CopyTo(transmittersArray, 0);
                return transmittersArray;
            }
        }

        public double GetTransmitterError(string transmitterName)
        {
            // A transmitter name absent from the map yields NaN instead of throwing, so checking
            // for a missing transmitter needs double.IsNaN, since NaN never equals itself.
            if (transmittersError.ContainsKey(transmitterName))
            {
                return transmittersError[transmitterName];
            }
            else
            {
                return double.NaN;
            }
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
            bytes.AddRange(ObjectSerializer.Serialize(this.name));
            bytes.AddRange(ObjectSerializer.Serialize(this.transmittersError.Count));
            // Pairs are written in the dictionary's enumeration order; the reader rebuilds a map
            // keyed by name, so that order carries no meaning.
            foreach (string transmitter in this.transmittersError.Keys)
            {
                bytes.AddRange(ObjectSerializer.Serialize(transmitter));
                bytes.AddRange(ObjectSerializer.Serialize(this.transmittersError[transmitter]));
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
            // Clearing first makes a reused instance hold only the entries in this data.
            transmittersError.Clear();
            this.name = ObjectSerializer.DeserializeString(data, ref index);
            int transmitterCount = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < transmitterCount; ++i)
            {
                string transmitterName = ObjectSerializer.DeserializeString(data, ref index);
                double error = ObjectSerializer.DeserializeDouble(data, ref index);

                // Add throws if the data repeats a transmitter name, leaving the map with only the
                // entries read so far.
                transmittersError.Add(transmitterName, error);
            }
        }
	    #endregion
    }
}
