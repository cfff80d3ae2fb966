/*
 * Reports an iProbe button event under type id 4000. It wraps a DeviceEventArg and passes all
 * serialization to it, adding no bytes of its own.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.DeviceData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class iProbeButtonClickMessage : ISerializableMessage
    {
        public const ushort TypeId = 4000;
        DeviceEventArg deviceMessage;

        #region Constructors
        public iProbeButtonClickMessage() 
        {
            // Receiving instances need an existing DeviceEventArg because Deserialize fills it in
            // place instead of replacing it.
            deviceMessage = new DeviceEventArg();
        }
        public iProbeButtonClickMessage(DeviceEventArg deviceMessage)
        {
            this.deviceMessage = deviceMessage;
        }
        #endregion 

        #region ISerializableMessage interface
        public ushort Type { get { return TypeId; } }
        #endregion //ISerializableMessage interface

        public string FrameName
        {
            get
            {
                // The frame name is the device's name; no separate field is stored.
                return deviceMessage.DeviceName;
            }
        }
        public DeviceEventArg DeviceMessage
        {
            get
            {
                return deviceMessage;
            }
        }

        #region ISerializable interface
        public byte[] Serialize()
        {
            return deviceMessage.Serialize();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            // An instance built around a caller's event argument changes that same object here.
            deviceMessage.Deserialize(data, ref index);
        }
        #endregion ISerializable interface
    }
}
