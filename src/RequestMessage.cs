/*
 * Encodes a request as message type 1: a Request code, a list of object names and an optional
 * block of setup bytes. Serialize writes the code as a UInt16, an Int32 name count, and each name
 * as an Int32 UTF-16 byte length plus its bytes. Only when setup data exists does it then write an
 * Int32 length and the raw bytes. Deserialize reads the same fields from the shared index and
 * treats any bytes left after the names as the setup block.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class RequestMessage : ISerializableMessage
    {
        public const ushort TypeId = 1;

        /// <summary>
        /// Null unless a constructor or Deserialize sets it. Serialize skips the setup block
        /// entirely while it is null.
        /// </summary>
        private Request request;
        private byte[] mData;
        private List<string> objects = new List<string>();

        // constructor
        public RequestMessage()
            : base()
        {
        }

        public RequestMessage(Request request)
        {
            this.request = request;
            // An empty array, unlike null, still writes a four-byte zero length after the names.
            mData = new byte[0];
        }

        public RequestMessage(Request request, IEnumerable<string> objects)
        {
            this.request = request;
            this.objects = new List<string>(objects);
        }

        /// <summary>
        /// Holds one object name, the way the IEnumerable constructor holds several; the setup
        /// data stays null.
        /// </summary>
        public RequestMessage(Request request, string objectName)
        {
            this.request = request;
            this.objects.Add(objectName);
        }

        public RequestMessage(Request request, IEnumerable<string> objects, byte[] data)
        {
            this.request = request;
            this.objects = new List<string>(objects);
            // Cloned, so changing the caller's array afterwards cannot alter what is sent.
            mData= (byte[])data.Clone();
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public Request Request
        {
            get { return request; }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> Objects
        {
            get { return objects.AsReadOnly(); }
        }

        public byte[] SetupData
        {
            get { return mData; }
        }

        // serialize the message class
        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();

            // store the command
            data.AddRange(BitConverter.GetBytes((ushort)request));

            // store the amount of objects
            data.AddRange(BitConverter.GetBytes(objects.Count));

            // go through and add he data
            byte[] temp;
            foreach (string s in objects)
            {
                // convert to byte and store length
                temp = Encoding.Unicode.GetBytes(s);
                // Example: objects {"ab"} with 3 setup bytes give 2 code bytes, 4 count bytes, 4
                // length bytes holding 4, 4 name bytes, 4 setup-length bytes and 3 data bytes, 21
                // in all.
                data.AddRange(BitConverter.GetBytes(temp.Length));

                // convert to byte and store the class name.
                data.AddRange(temp);
            }

            if (mData != null)
            {
                data.AddRange(BitConverter.GetBytes(mData.Length));
                data.AddRange(mData);
            }
            return data.ToArray();
        }

        // decode the data and assign it to the variables
        public void Deserialize(byte[] data, ref int index)
        {
            // get the command
            request = (Request)BitConverter.ToUInt16(data, index);
            index += 2;

            // get the amount of classnames
            int amount = BitConverter.ToInt32(data, index);
            index += 4;

            // get the actual objects
            for (int i = 0; i < amount; ++i)
            {
                int strLength = BitConverter.ToInt32(data, index);
                index += 4;

                string str = Encoding.Unicode.GetString(data, index, strLength);
                index += strLength;
                objects.Add(str);
            }
            // Setup data is optional on the wire, so it is read only when bytes remain past the
            // names. The request must therefore end the buffer, because any trailing bytes would
            // be taken as setup data.
            if (data.Length > index)
            {
                int setupDataSize = BitConverter.ToInt32(data, index);
                index += 4;
                // Checks for a negative or overlong size before allocating, so a bad length cannot
                // make the copy loop read past the array.
                if (setupDataSize < 0 || setupDataSize > data.Length - index)
                {
                    throw new ArgumentOutOfRangeException("data", "Setup data size exceeds the message length.");
                }
                mData = new byte[setupDataSize];
                for (int i = 0; i < setupDataSize; ++i)
                {
                    mData[i] = data[i + index];
                }
                index += setupDataSize;
            }
        }
        #endregion
    }
}
