/*
 * Carries a device status object under type id 100 and hands serialization straight to it.
 * Deserialize fills the held status object in place. An instance built around a caller's
 * IMetrologyDeviceStatus therefore changes that caller's object when it receives data.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class MetrologyStatusDataAllMessage : ISerializableMessage, IMetrologyStatusDataAll
    {
        #region Declarations
        public const ushort TypeId = 100;
        IMetrologyDeviceStatus _statusData;
        #endregion //Declarations

        #region ISerializableMessage interface
        public ushort Type { get { return TypeId; } }
        #endregion //ISerializableMessage interface

        public MetrologyStatusDataAllMessage()
        {
            // Receiving instances start with a concrete MetrologyStatusData so Deserialize has an
            // object to fill.
            _statusData = new MetrologyStatusData();
        }
        public MetrologyStatusDataAllMessage(IMetrologyDeviceStatus mData)
        {
            _statusData = mData;
        }

        #region IStatusDataAll Interface
        public IMetrologyDeviceStatus StatusData
        {
            get { return _statusData; }
        }
        #endregion //IStatusDataAll Interface

        #region ISerializable interface
        public byte[] Serialize()
        {
            // The message adds no header of its own; its bytes are exactly the status object's
            // bytes.
            return _statusData.Serialize();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            _statusData.Deserialize(data, ref index);
        }
        #endregion ISerializable interface

    }
}
