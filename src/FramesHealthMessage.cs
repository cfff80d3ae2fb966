/*
 * Reports the health of a list of frames under type id 10: each frame's name, position transform,
 * good and poor detector counts and stable status. Serialize writes the frame count, then each
 * nested FrameInformation's bytes in list order. Deserialize reads the count and builds that many
 * FrameInformation objects, each consuming its own fields from the shared index in turn. Callers
 * read the frames through a read-only list of IFrameInformation.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using System.Collections.ObjectModel;
using Ralronix.Common.Mathematics;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class FramesHealthMessage : ISerializableMessage
    {
        #region Declarations
        public const ushort TypeId = 10;

        /// <summary>
        /// Kept as the concrete nested type so Serialize and Deserialize can call its methods; the
        /// Frames property exposes only the interface view.
        /// </summary>
        List<FrameInformation> frames;
        #endregion //Declarations

        #region Constructors
        public FramesHealthMessage()
        {
            frames = new List<FrameInformation>();
        }
        public FramesHealthMessage(IList<FrameInformation> frames)
        {
            // Copies the caller's list, so later additions or removals on that list do not change
            // this message. The FrameInformation objects themselves are still shared.
            this.frames = new List<FrameInformation>(frames);
        }
        #endregion 

        #region ISerializableMessage interface
        public ushort Type { get { return TypeId; } }
        #endregion //ISerializableMessage interface

        #region Properties

        /// <summary>
        /// Identity conversion used by ConvertAll, since FrameInformation already implements
        /// IFrameInformation.
        /// </summary>
        private IFrameInformation ConvertFrameInformationToInterface(FrameInformation fi)
        {
            return fi;
        }
        public ReadOnlyCollection<IFrameInformation> Frames
        {
            // Builds a new list on every call, so the returned collection is a snapshot and does
            // not follow later changes to frames.
            get { return frames.ConvertAll<IFrameInformation>(new Converter<FrameInformation,IFrameInformation>(this.ConvertFrameInformationToInterface)).AsReadOnly(); }
        }

        #endregion //Properties

        #region ISerializable interface
        public byte[] Serialize()
        {
            List<byte> returnList = new List<byte>();
            // The count comes first so the receiver knows how many frame records follow; with no
            // frames, only the count is written.
            returnList.AddRange(ObjectSerializer.Serialize(frames.Count));

            foreach(FrameInformation frame in frames)
            {
                returnList.AddRange(frame.Serialize());
            }

            return returnList.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            // Clearing first means a reused instance ends up holding only the received frames
            // instead of adding them to old ones.
            frames.Clear();

            int numOfFrames = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < numOfFrames; i++)
            {
                FrameInformation frame = new FrameInformation();
                frame.Deserialize(data, ref index);
                frames.Add(frame);
            }
        }
        #endregion ISerializable interface

        #region Nested Class
        /// <summary>
        /// Holds one frame's record and is also a serializable message with its own type id 99. The
        /// record carries no field tags, so the field order in Serialize must match Deserialize
        /// exactly.
        /// </summary>
        public class FrameInformation : IFrameInformation, ISerializableMessage
        {
            #region Declarations
            public const ushort TypeId = 99;

            string name;
            Transform position;
            int goodDetectors, poorDetectors;
            FrameStableStatus statusFrame;
            #endregion //Declarations

            #region Constructors
            public FrameInformation()
            {
                name = string.Empty;
                position = new Transform();
                goodDetectors = 0;
                poorDetectors = 0;
                // A frame with no data yet reports Unavailable and zero detectors.
                statusFrame = FrameStableStatus.Unavailable;
            }
            public FrameInformation(string name, Transform position, int goodDetectors, int poorDetectors, FrameStableStatus status)
            {
                this.name = name;
                this.position = position;
                this.goodDetectors = goodDetectors;
                this.poorDetectors = poorDetectors;
                this.statusFrame = status;
            }
            #endregion 

            #region ISerializableMessage interface
            public ushort Type { get { return TypeId; } }
            #endregion //ISerializableMessage interface

            #region IFrameInformation interface
            public Ralronix.MetrologyData.StatusData.FrameStableStatus Status
            {
                get
                {
                   return statusFrame;
                }
            }
            public string Name
            {
                get
                {
                    return name;
                }
            }
            /// <summary>
            /// Position is the only value that can change after construction.
            /// </summary>
            public Transform Position
            {
                get
                {
                    return position;
                }
                set
                {
                    position = value;
                }
            }
            public int Detectors
            {
                // The total is derived, not stored: 5 good and 2 poor detectors give 7.
                get { return goodDetectors + poorDetectors; }
            }
            public int GoodDetectors
            {
                get { return goodDetectors; }
            }
            public int PoorDetectors
            {
                get { return poorDetectors; }
            }
            #endregion //IFrameInformation interface

            #region ISerializable interface
            public byte[] Serialize()
            {
                List<byte> returnList = new List<byte>();
                returnList.AddRange(ObjectSerializer.Serialize(name));
                returnList.AddRange(ObjectSerializer.Serialize(position));
                returnList.AddRange(ObjectSerializer.Serialize(goodDetectors));
                returnList.AddRange(ObjectSerializer.Serialize(poorDetectors));
                // The enum is sent as its int value.
                returnList.AddRange(ObjectSerializer.Serialize((int)statusFrame));
                return returnList.ToArray();
            }

            public void Deserialize(byte[] data, ref int index)
            {
                name = ObjectSerializer.DeserializeString(data, ref index);
                position = ObjectSerializer.DeserializePosition3D(data, ref index);
                goodDetectors = ObjectSerializer.DeserializeInt32(data, ref index);
                poorDetectors = ObjectSerializer.DeserializeInt32(data, ref index);
                // The int is cast back without a range check, so an unknown number becomes an enum
                // value with no named member.
                statusFrame = (FrameStableStatus) ObjectSerializer.DeserializeInt32(data, ref index);
            }
            #endregion ISerializable interface
        }
        #endregion
    }
}
