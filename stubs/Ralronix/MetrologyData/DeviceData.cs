// Stand-in for the maker's library Ralronix.MetrologyData (namespace DeviceData; not served by
// any registry): only the members the client library calls. See README.md.
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.MetrologyData.DeviceData
{
    /// <summary>
    /// An event of a device: the device's name and its message.
    /// </summary>
    public class DeviceEventArg
    {
        private string deviceName = string.Empty;
        private string message = string.Empty;

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>(ObjectSerializer.Serialize(deviceName));
            data.AddRange(ObjectSerializer.Serialize(message));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            deviceName = ObjectSerializer.DeserializeString(data, ref index);
            message = ObjectSerializer.DeserializeString(data, ref index);
        }
    }
}
