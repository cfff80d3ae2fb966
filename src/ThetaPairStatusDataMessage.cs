/*
 * Sends a list of ThetaPairStatusData records as message type 2011. Serialize writes an Int32
 * count with ObjectSerializer and then each record's own bytes. Deserialize clears the list, reads
 * the count and rebuilds that many records one after another from the shared index.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;
using Ralronix.Core;
using Ralronix.MetrologyData;
using Ralronix.MetrologyData.StatusData;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class ThetaPairStatusDataMessage : ISerializableMessage
    {
        public const ushort TypeId = 2011;

        public ushort Type
        {
            get { return TypeId; }
        }

        private List<ThetaPairStatusData> _statusData;

        public ThetaPairStatusDataMessage()
        {
            _statusData = new List<ThetaPairStatusData>();
        }

        public ThetaPairStatusDataMessage(List<ThetaPairStatusData> status)
        {
            // Keeps the caller's list itself rather than a copy, so later changes to that list
            // show up in StatusData and in what Serialize writes.
            _statusData = status;
        }

        public ReadOnlyCollection<ThetaPairStatusData> StatusData
        {
            get
            {
                return _statusData.AsReadOnly();
            }
        }

        #region ISerializableMessage Members

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            //! Send total number of ThetaStatus data
            data.AddRange(ObjectSerializer.Serialize(_statusData.Count));
            //! Send data for each ThetaPairStatusData
            foreach (ThetaPairStatusData tps in _statusData)
            {
                data.AddRange(tps.Serialize());
            }
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            // Clearing first means deserializing into a used instance replaces its records instead
            // of adding to them.
            _statusData.Clear();
            //! read the total number of ThetaPairStatusData and create that many from the data
            int count = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < count; i++)
            {
                // Each record reads its own fields and advances the index, so records must be read
                // in the order they were written.
                ThetaPairStatusData tps = new ThetaPairStatusData();
                tps.Deserialize(data, ref index);
                _statusData.Add(tps);
            }
        }

        #endregion
    }
}
