/*
 * Reports the status of free network points in a bundle as message type 206. The outer message
 * writes an Int32 count, then each nested FreeNetworkPointStatus's own bytes. Deserialize reads
 * that count and rebuilds that many points in sequence from the shared index. Each point carries a
 * frame name, an index, a measurement ID, a Transform position, a calibration flag and a
 * calibration error. FreePointStatus exposes the points through the IFreeNetworkPointBundleStatus
 * interface without letting callers change the stored list.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;
using System.Collections.ObjectModel;
using Ralronix.Core;
using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class BundlePointsStatusMessage : ISerializableMessage, IBundlePointsStatus
    {
        public const ushort TypeId = 206;

        /// <summary>
        /// Initialized here so that the parameterless constructor used before Deserialize has a
        /// list to add to.
        /// </summary>
        private List<FreeNetworkPointStatus> _freeNetworkPoints = new List<FreeNetworkPointStatus>();

        public BundlePointsStatusMessage()
        {
        }

        public BundlePointsStatusMessage(List<FreeNetworkPointStatus> freeNetworkPoints)
        {
            // Copies the caller's list, so later changes to that list do not alter this message,
            // but the point objects themselves are shared.
            _freeNetworkPoints = new List<FreeNetworkPointStatus>(freeNetworkPoints);
        }

        public ushort Type
        {
            get { return TypeId; }
        }

        /// <summary>
        /// This is an identity conversion: each point already implements the interface, so this
        /// only upcasts it for ConvertAll.
        /// </summary>
        private IFreeNetworkPointBundleStatus ConvertFreeNetworkPointToInterface(FreeNetworkPointStatus fi)
        {
            return fi;
        }

        public ReadOnlyCollection<IFreeNetworkPointBundleStatus> FreePointStatus
        {
            // Builds a new converted list on every read, so callers get a snapshot rather than a
            // live view.
            get { return _freeNetworkPoints.ConvertAll<IFreeNetworkPointBundleStatus>(new Converter<FreeNetworkPointStatus, IFreeNetworkPointBundleStatus>(ConvertFreeNetworkPointToInterface)).AsReadOnly(); }
        }

        #region ISerializableMessage Members

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(_freeNetworkPoints.Count));
            foreach (FreeNetworkPointStatus fi in _freeNetworkPoints)
            {
                data.AddRange(fi.Serialize());
            }
            return data.ToArray();
        }

        /// <summary>
        /// Adds to the existing list, so calling it twice on one instance collects the points of
        /// both buffers.
        /// </summary>
        public void Deserialize(byte[] data, ref int index)
        {
            int freepointsCount = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < freepointsCount; i++)
            {
                FreeNetworkPointStatus fi = new FreeNetworkPointStatus();
                fi.Deserialize(data, ref index);
                _freeNetworkPoints.Add(fi);
            }
        }

        #endregion

        /// <summary>
        /// Nested point record with its own type 20, also serializable, so the bundle message can
        /// write it inline.
        /// </summary>
        public class FreeNetworkPointStatus : IFreeNetworkPointBundleStatus, ISerializableMessage
        {
            public const ushort TypeId = 20;

            private int _index;
            private int _measurementID;
            private bool _calibrated;
            private double _calibrationError;

            private string _FrameName = string.Empty;
            /// <summary>
            /// These defaults keep the name and position non-null before a constructor or
            /// Deserialize fills them.
            /// </summary>
            private Transform _position = new Transform();

            public FreeNetworkPointStatus()
            {
            }

            public FreeNetworkPointStatus(string FrameName, int index, int measurementID, Transform pos, bool calibrated, double calibrationError)
            {
                _FrameName = FrameName;
                _measurementID = measurementID;
                _position = pos;
                _calibrated = calibrated;
                _calibrationError = calibrationError;
                _index = index;
            }

            #region ISerializableMessage Members

            public ushort Type
            {
                get { return TypeId; }
            }

            public string FrameName
            {
                get { return _FrameName; }
            }

            public int Index
            {
                get { return _index; }
            }

            public int MeasurementID
            {
                get { return _measurementID; }
            }

            public Transform Position
            {
                get { return _position; }
            }

            public bool Calibrated
            {
                get { return _calibrated; }
            }

            public double CalibrationError
            {
                get { return _calibrationError; }
            }

            /// <summary>
            /// Field order on the wire is name, measurement ID, position, calibration flag,
            /// calibration error, then index. This differs from the constructor's argument order,
            /// and Deserialize must read in exactly this sequence.
            /// </summary>
            public byte[] Serialize()
            {
                List<byte> data = new List<byte>();
                data.AddRange(ObjectSerializer.Serialize(_FrameName));
                data.AddRange(ObjectSerializer.Serialize(_measurementID));
                data.AddRange(ObjectSerializer.Serialize(_position));
                data.AddRange(ObjectSerializer.Serialize(_calibrated));
                data.AddRange(ObjectSerializer.Serialize(_calibrationError));
                data.AddRange(ObjectSerializer.Serialize(_index));
                return data.ToArray();
            }

            public void Deserialize(byte[] data, ref int index)
            {
                _FrameName = ObjectSerializer.DeserializeString(data, ref index);
                _measurementID = ObjectSerializer.DeserializeInt32(data, ref index);
                _position = ObjectSerializer.DeserializePosition3D(data, ref index);
                _calibrated = ObjectSerializer.DeserializeBoolean(data, ref index);
                _calibrationError = ObjectSerializer.DeserializeDouble(data, ref index);
                _index = ObjectSerializer.DeserializeInt32(data, ref index);
            }

            #endregion
        }
    }
}
