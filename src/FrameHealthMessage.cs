using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message sent containing part of the health of a monument frame.
    /// </summary>
    public class FrameHealthMessage : ISerializableMessage, IFrameHealth
    {
        #region Fields
        /// <summary>
        /// FrameHealthMessageId
        /// </summary>
        public const UInt16 TypeId = 7;

        private string name;
        /// <summary>
        /// Keyed by detector name, and on deserialization the key is taken from each detector's
        /// Name.
        /// </summary>
        private Dictionary<string, IDetectorHealth> detectors;
        private FrameStableStatus statusFrame;
        #endregion
        #region INetworkMessage Members
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public UInt16 Type
        {
            get { return FrameHealthMessage.TypeId; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameHealthMessage"/> class.
        /// </summary>
        public FrameHealthMessage()
        {
            name = string.Empty;
            detectors = new Dictionary<string, IDetectorHealth>();
            statusFrame = FrameStableStatus.Unknown;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameHealthMessage"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="detectors">The detectors.</param>
        /// <param name="status">The status.</param>
        public FrameHealthMessage(string name, IDictionary<string, IDetectorHealth> detectors, FrameStableStatus status)
        {
            this.name = name;
            this.detectors = new Dictionary<string, IDetectorHealth>(detectors);
            statusFrame = status;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Gets the status of the frame.
        /// </summary>
        /// <value>The status.</value>
        public FrameStableStatus Status
        {
            get { return statusFrame; }
        }
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return name; }
        }
        /// <summary>
        /// Gets the detectors count.
        /// </summary>
        /// <value>The detectors count.</value>
        public int DetectorsCount
        {
            get { return detectors.Count; }
        }
        /// <summary>
        /// Gets the detectors.
        /// </summary>
        /// <value>The detectors.</value>
        public string[] Detectors
        {
            get
            {
                if (detectors.Count == 0)
                {
                    return new string[0];
                }

                string[] detectorsArray = new string[detectors.Count];
                detectors.Keys.CopyTo(detectorsArray, 0);
                return detectorsArray;
            }
        }
        /// <summary>
        /// Gets the detetector health.
        /// </summary>
        /// <param name="detectorName">Name of the detector.</param>
        /// <returns></returns>
        public IDetectorHealth GetDetectorHealth(string detectorName)
        {
            // Returns null rather than throwing when no detector has that name.
            if (detectors.ContainsKey(detectorName))
            {
                return detectors[detectorName];
            }
            else
            {
                return null;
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
            bytes.AddRange(ObjectSerializer.Serialize(this.detectors.Count));
            // Every value is cast to DetectorHealthMessage; another IDetectorHealth implementation
            // throws InvalidCastException.
            foreach (DetectorHealthMessage detector in this.detectors.Values)
            {
                bytes.AddRange(detector.Serialize());
            }

            // The status is written as UInt16 but read back with DeserializeInt16, so both sides
            // use two bytes.
            bytes.AddRange(ObjectSerializer.Serialize((UInt16)statusFrame));

            return bytes.ToArray();
        }
        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        public void Deserialize(byte[] data, ref int index)
        {
            this.name = ObjectSerializer.DeserializeString(data, ref index);
            Int32 detectorsCount = ObjectSerializer.DeserializeInt32(data, ref index);
            // Existing detectors are cleared, so a count of zero leaves none.
            this.detectors.Clear();
            for (int i = 0; i < detectorsCount; ++i)
            {
                DetectorHealthMessage detector = new DetectorHealthMessage();
                detector.Deserialize(data, ref index);

                // Two detectors with the same name make Add throw ArgumentException.
                this.detectors.Add(detector.Name, detector);
            }

            statusFrame = (FrameStableStatus)ObjectSerializer.DeserializeInt16(data, ref index);
        }
        #endregion
    }
}
