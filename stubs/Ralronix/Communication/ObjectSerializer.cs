// Stand-in for the maker's library Ralronix.Core.Communication (not served by any registry):
// only the members the client library calls. See README.md.
using System;
using System.Collections.Generic;
using System.Text;
using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Communication
{
    /// <summary>
    /// Writes values little-endian through BitConverter and reads them back, each Deserialize
    /// moving index past what it read. A string is its Int32 byte count then its UTF-16 bytes; a
    /// Transform is its six doubles Tx, Ty, Tz, Rx, Ry, Rz.
    /// </summary>
    public static class ObjectSerializer
    {
        #region Serialize
        public static byte[] Serialize(string value)
        {
            byte[] text = Encoding.Unicode.GetBytes(value);
            List<byte> data = new List<byte>(BitConverter.GetBytes(text.Length));
            data.AddRange(text);
            return data.ToArray();
        }

        public static byte[] Serialize(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] Serialize(ushort value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] Serialize(double value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] Serialize(bool value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] Serialize(Transform value)
        {
            List<byte> data = new List<byte>();
            data.AddRange(Serialize(value.Tx));
            data.AddRange(Serialize(value.Ty));
            data.AddRange(Serialize(value.Tz));
            data.AddRange(Serialize(value.Rx));
            data.AddRange(Serialize(value.Ry));
            data.AddRange(Serialize(value.Rz));
            return data.ToArray();
        }
        #endregion

        #region Deserialize
        public static string DeserializeString(byte[] data, ref int index)
        {
            int length = DeserializeInt32(data, ref index);
            string value = Encoding.Unicode.GetString(data, index, length);
            index += length;
            return value;
        }

        public static int DeserializeInt32(byte[] data, ref int index)
        {
            int value = BitConverter.ToInt32(data, index);
            index += sizeof(int);
            return value;
        }

        public static short DeserializeInt16(byte[] data, ref int index)
        {
            short value = BitConverter.ToInt16(data, index);
            index += sizeof(short);
            return value;
        }

        public static double DeserializeDouble(byte[] data, ref int index)
        {
            double value = BitConverter.ToDouble(data, index);
            index += sizeof(double);
            return value;
        }

        public static bool DeserializeBoolean(byte[] data, ref int index)
        {
            bool value = BitConverter.ToBoolean(data, index);
            index += sizeof(bool);
            return value;
        }

        public static Transform DeserializePosition3D(byte[] data, ref int index)
        {
            Transform value = new Transform();
            value.Tx = DeserializeDouble(data, ref index);
            value.Ty = DeserializeDouble(data, ref index);
            value.Tz = DeserializeDouble(data, ref index);
            value.Rx = DeserializeDouble(data, ref index);
            value.Ry = DeserializeDouble(data, ref index);
            value.Rz = DeserializeDouble(data, ref index);
            return value;
        }
        #endregion
    }
}
