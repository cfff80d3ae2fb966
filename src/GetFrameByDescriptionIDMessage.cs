/*
 * Carries a list of frame names as message type 1002 with its own byte layout rather than
 * ObjectSerializer. The layout is a 4-byte count, then for each name a 4-byte byte length followed
 * by the name's Encoding.Unicode bytes. Deserialize appends to the existing list, so calling it
 * twice on one instance accumulates names.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ralronix.Core.Communication;
using Ralronix.MetrologyData.SetupData;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class GetFrameByDescriptionIDMessage : ISerializableMessage
    {
        private List<string> _Frames;
        public const ushort TypeId = 1002;

        public GetFrameByDescriptionIDMessage()
        {
            this._Frames = new List<string>();
        }
        public GetFrameByDescriptionIDMessage(IEnumerable<string> frames)
        {
            this._Frames = new List<string>(frames);
        }

        public ushort Type
        {
            get { return TypeId; }
        }

        public ReadOnlyCollection<string> Frames
        {
            get { return this._Frames.AsReadOnly(); }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(this._Frames.Count));
            foreach (string frameName in this._Frames)
            {
                byte[] nameBytes = System.Text.Encoding.Unicode.GetBytes(frameName);
                // The prefix is the byte length, not the character count. For example, "AB"
                // encodes to 4 bytes, so 4 is written before the name.
                data.AddRange(BitConverter.GetBytes(nameBytes.Length));
                data.AddRange(nameBytes);
            }
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            int framesCount = BitConverter.ToInt32(data, index);
            index += 4;
            for (int i = 0; i < framesCount; i++)
            {
                int strLength = BitConverter.ToInt32(data, index);
                index += 4;
                // strLength is a byte count matching the prefix written by Serialize, and index
                // moves forward by that same number of bytes.
                this._Frames.Add(System.Text.Encoding.Unicode.GetString(data, index, strLength));
                index += strLength;
            }
        }
    }
}
