/*
 * Announces a measurement point update under type id 213 as a measurement id followed by a frame
 * name. The id goes through ObjectSerializer, but the name is raw UTF-16 little-endian text with
 * no length prefix. The name must therefore stay the last field, and Deserialize takes every
 * remaining byte as the name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class NumMeasurementPointUpdateMessage : ISerializableMessage, IMeasurementPointUpdate
    {
        #region Declarations
        public const ushort TypeId = 213;
        int _MeasurementID;
        string _FrameName = string.Empty;
        #endregion //Declarations

        #region Constructors
         public NumMeasurementPointUpdateMessage() 
        {
            _MeasurementID = 0;
            _FrameName = string.Empty;
        }
        public NumMeasurementPointUpdateMessage(string FrameName, int MeasurementID)
        {
            _FrameName = FrameName;
            _MeasurementID = MeasurementID;
        }
        #endregion 

        #region ISerializableMessage interface
        public ushort Type { get { return TypeId; } }
        #endregion //ISerializableMessage interface

        #region IMeasurementPointUpdate interface

        public int MeasurementID
        {
            get { return _MeasurementID; }
        }

        public string FrameName
        {
            get { return _FrameName; }
        }

        #endregion //IMeasurementPointUpdate interface

        #region ISerializable interface
        public byte[] Serialize()
        {
            List<byte> returnList = new List<byte>();
            returnList.AddRange(ObjectSerializer.Serialize(_MeasurementID));
            // Two bytes per character: a frame name "F1" adds 4 bytes after the id's bytes, and an
            // empty name adds none.
            returnList.AddRange(Encoding.Unicode.GetBytes(_FrameName));
            return returnList.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            _MeasurementID = ObjectSerializer.DeserializeInt32(data, ref index);
            // Reads from the index left after the id to the end of the array. If the id was the
            // final field, the name comes back empty.
            _FrameName = Encoding.Unicode.GetString(data, index, data.Length - index);
        }
        #endregion ISerializable interface
    }
}
