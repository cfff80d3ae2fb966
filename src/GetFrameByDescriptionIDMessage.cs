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
        public GetFrameByDescriptionIDMessage(IEnumerable<string> _Frames)
        {
            this._Frames = new List<string>(_Frames);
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
            foreach (string FrameName in this._Frames)
            {
                byte[] data1 = System.Text.Encoding.Unicode.GetBytes(FrameName);
                data.AddRange(BitConverter.GetBytes(data1.Length));
                data.AddRange(data1);
            }
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            int tstringLength = BitConverter.ToInt32(data, index);
            index += 4;
            for (int i = 0; i < tstringLength; i++)
            {
                int snub = BitConverter.ToInt32(data, index);
                index += 4;
                this._Frames.Add(System.Text.Encoding.Unicode.GetString(data, index, snub));
                index += snub;
            }
        }
    }
}
