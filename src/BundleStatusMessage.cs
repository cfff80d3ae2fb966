/*
 * Carries the status of a bundle as a list of per-transmitter records and converts it to and from
 * bytes. The outer message owns a private list of the nested FreeNetworkTxStatus records.
 * Serialize writes the list count followed by each record's own Serialize output. Deserialize
 * reads the count and then builds that many records, each advancing the shared index. Readers see
 * the records only through FreeTxStatus, typed as the bundle-status interface. Field order in the
 * nested record's Serialize and Deserialize must stay in step, because each read consumes the next
 * value in sequence.
 */
using System;
using System.Collections.Generic;
using Ralronix.Common.Mathematics;
using Ralronix.Core.Communication;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Message containing the status of the bundle.
    /// </summary>
    public class BundleStatusMessage : ISerializableMessage, IBundleStatus
    {
        #region Fields

        public const UInt16 TypeId = 200;
        
        #endregion

        /// <summary>
        /// Starts empty, so a message built with the parameterless constructor serializes a count
        /// of zero and can be filled by Deserialize.
        /// </summary>
        private List<FreeNetworkTxStatus> _freeNetworkBundle=new List<FreeNetworkTxStatus>();
        #region Constructors
        public BundleStatusMessage()
        {
        }

        public BundleStatusMessage(List<FreeNetworkTxStatus> freeNetworkBundle)
        {
            // Copies the caller's list, so later adds or removes on it do not change this message;
            // the records themselves are shared, not copied.
            _freeNetworkBundle = new List<FreeNetworkTxStatus>(freeNetworkBundle);
        }
        #endregion
        #region INetworkMessage Members
        public UInt16 Type
        {
            get { return BundleStatusMessage.TypeId; }
        }
        #endregion

        #region Properties
        private IFreeNetworkTransmitterBundleStatus ConvertFreeNetworkTxToInterface(FreeNetworkTxStatus fi)
        {
            return fi;
        }
        public ReadOnlyCollection<IFreeNetworkTransmitterBundleStatus> FreeTxStatus
        {
           get  
            {
                // Builds a new list on each call by upcasting each record to the interface, then
                // wraps it read-only, so callers cannot add or remove records through it.
                return _freeNetworkBundle.ConvertAll<IFreeNetworkTransmitterBundleStatus>(ConvertFreeNetworkTxToInterface).AsReadOnly();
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
            // The count goes first so Deserialize knows how many records follow; for two records
            // the stream is an Int32 2 followed by the two records' bytes back to back.
            bytes.AddRange(ObjectSerializer.Serialize(_freeNetworkBundle.Count));
            foreach (FreeNetworkTxStatus fi in _freeNetworkBundle)
            {
                bytes.AddRange(fi.Serialize());
            }
            return bytes.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            int sizeFree = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < sizeFree; i++)
            {
                FreeNetworkTxStatus fi = new FreeNetworkTxStatus();
                // Each record reads from the current index and leaves it just past its own fields,
                // so the next record starts where this one ended.
                fi.Deserialize(data, ref index);
                _freeNetworkBundle.Add(fi);
            }
        }
        #endregion
        #region  Items
        public class FreeNetworkTxStatus : IFreeNetworkTransmitterBundleStatus, ISerializableMessage
        {
            #region Fields
            /// <summary>
            /// Type of the nested record, kept distinct from the outer message's 200.
            /// </summary>
            public const UInt16 TypeId = 20;
            private int _outToleranceNumber;
            private int _inToleranceNumber;
            private double _errorRMS;
            private bool _calibrated;
            private double _calibrationError;
            private string _name=string.Empty;
            /// <summary>
            /// Default values let a record built with the parameterless constructor serialize
            /// before Deserialize or the full constructor sets its fields.
            /// </summary>
            private Transform _position=new Transform();
            #endregion

            #region Constructors
            public FreeNetworkTxStatus()
            {

            }

            public FreeNetworkTxStatus(string name, Transform pos, int outTolerance, int inTolerance, double errorRMS, bool calibrated, double calibrationError)
            {
                _name = name;
                _position = pos;
                _outToleranceNumber = outTolerance;
                _inToleranceNumber = inTolerance;
                _errorRMS = errorRMS;
                _calibrated = calibrated;
                _calibrationError = calibrationError;
            }
            #endregion
            #region INetworkMessage Members
            public UInt16 Type
            {
                get { return BundleStatusMessage.FreeNetworkTxStatus.TypeId; }
            }
            #endregion

            #region Properties
            public string Name
            {
                get { return _name; }
            }
            public Transform Position
            {
                get { return _position; }
            }
            public int OutToleranceNumber
            {
                get { return _outToleranceNumber; }
            }
            public int InToleranceNumber
            {
                get { return _inToleranceNumber; }
            }
            public double ErrorRMS
            {
                get { return _errorRMS; }
            }
            public bool Calibrated
            {
                get { return _calibrated; }
            }
            public double CalibrationError
            {
                get { return _calibrationError; }
            }
            #endregion

            #region ISerializableMessage Members
            public byte[] Serialize()
            {
                List<Byte> bytes = new List<Byte>();
                // The write order here is the wire layout: name, position, out- and in-tolerance
                // counts, RMS error, calibrated flag, then calibration error. Deserialize below
                // reads in this same order.
                bytes.AddRange(ObjectSerializer.Serialize(_name));
                bytes.AddRange(ObjectSerializer.Serialize(_position));
                bytes.AddRange(ObjectSerializer.Serialize(_outToleranceNumber));
                bytes.AddRange(ObjectSerializer.Serialize(_inToleranceNumber));
                bytes.AddRange(ObjectSerializer.Serialize(_errorRMS));
                bytes.AddRange(ObjectSerializer.Serialize(_calibrated));
                bytes.AddRange(ObjectSerializer.Serialize(_calibrationError));

                return bytes.ToArray();
            }

            public void Deserialize(byte[] data, ref int index)
            {
                // Any change in order or type here must be mirrored in Serialize, or every later
                // field and record is read from the wrong offset.
                _name = ObjectSerializer.DeserializeString(data, ref index);
                _position = ObjectSerializer.DeserializePosition3D(data, ref index);
                _outToleranceNumber = ObjectSerializer.DeserializeInt32(data, ref index);
                _inToleranceNumber = ObjectSerializer.DeserializeInt32(data, ref index);
                _errorRMS = ObjectSerializer.DeserializeDouble(data, ref index);
                _calibrated = ObjectSerializer.DeserializeBoolean(data, ref index);
                _calibrationError = ObjectSerializer.DeserializeDouble(data, ref index);
            }
            #endregion
        }

        #endregion
    }
}
