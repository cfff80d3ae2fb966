/*
 * Transfers a list of frame names as message type 2. Serialize writes an Int32 count, then for
 * each name its UTF-16 byte length as an Int32, followed by those bytes. Deserialize walks the
 * same layout from a shared index and advances it, so the next reader starts right after this
 * message. BitConverter uses the machine's byte order, so both ends must share it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class AvailableFramesMessage : ISerializableMessage
    {
        public const ushort TypeId = 2;

        private List<string> availableFrames;

        public AvailableFramesMessage()
        {
            availableFrames = new List<string>();
        }

        public AvailableFramesMessage(IEnumerable<string> availableFrames)
        {
            this.availableFrames = new List<string>(availableFrames);
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public ReadOnlyCollection<string> AvailableFrames
        {
            get { return availableFrames.AsReadOnly(); }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();

            // set the total frames
            data.AddRange(BitConverter.GetBytes(availableFrames.Count));
            // Example: the single name "A" gives 4 count bytes, 4 length bytes holding 2, and 2
            // UTF-16 bytes, 10 bytes in all.
            foreach (string s in availableFrames)
            {
                // convert to byte and store length
                byte[] temp = Encoding.Unicode.GetBytes(s);
                data.AddRange(BitConverter.GetBytes(temp.Length));

                // convert to byte and store the frame name.
                data.AddRange(temp);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Adds to the existing list rather than replacing it, so a fresh instance is expected.
        /// </summary>
        public void Deserialize(byte[] data, ref int index)
        {
            int totalFrames = BitConverter.ToInt32(data, index);
            index += sizeof(int);
            for (int i = 0; i < totalFrames; ++i)
            {
                int strLength = BitConverter.ToInt32(data, index);
                index += sizeof(int);
                availableFrames.Add(Encoding.Unicode.GetString(data, index, strLength));
                index += strLength;
            }
        }

        #endregion
    }
}
