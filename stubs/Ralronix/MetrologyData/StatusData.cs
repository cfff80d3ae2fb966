// Stand-in for the maker's library Ralronix.MetrologyData (namespace StatusData; not served by
// any registry): only the members the client library calls. See README.md.
using System.Collections.Generic;
using Ralronix.Core.Communication;

namespace Ralronix.MetrologyData.StatusData
{
    public enum FrameStableStatus
    {
        Unknown,
        Unavailable,
        Stable
    }

    public enum DetectorStableStatus
    {
        NOT_TRACKED,
        STABLE
    }

    public enum MonumentStatus
    {
        Unknown,
        Stable
    }

    public enum PCEStatus
    {
        Connected
    }

    public enum PCEType
    {
        Iota
    }

    /// <summary>
    /// A frame's context: its name and its mobility.
    /// </summary>
    public class FrameStatusContextData
    {
        private string frameName = string.Empty;
        private FrameStableStatus status = FrameStableStatus.Unknown;

        public string FrameName
        {
            get { return frameName; }
            set { frameName = value; }
        }

        public FrameStableStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>(ObjectSerializer.Serialize(frameName));
            data.AddRange(ObjectSerializer.Serialize((int)status));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            frameName = ObjectSerializer.DeserializeString(data, ref index);
            status = (FrameStableStatus)ObjectSerializer.DeserializeInt32(data, ref index);
        }
    }

    /// <summary>
    /// A theta pair's name and its threshold.
    /// </summary>
    public class ThetaPairStatus
    {
        private string name = string.Empty;
        private int threshold;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>(ObjectSerializer.Serialize(name));
            data.AddRange(ObjectSerializer.Serialize(threshold));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            name = ObjectSerializer.DeserializeString(data, ref index);
            threshold = ObjectSerializer.DeserializeInt32(data, ref index);
        }
    }

    /// <summary>
    /// A theta pair's name and a value collected for it.
    /// </summary>
    public class ThetaPairStatusData
    {
        private string name = string.Empty;
        private double value;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>(ObjectSerializer.Serialize(name));
            data.AddRange(ObjectSerializer.Serialize(value));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            name = ObjectSerializer.DeserializeString(data, ref index);
            value = ObjectSerializer.DeserializeDouble(data, ref index);
        }
    }

    public interface IMetrologyDeviceStatus
    {
        List<string> Detectors { get; }
        byte[] Serialize();
        void Deserialize(byte[] data, ref int index);
    }

    /// <summary>
    /// The status of the metrology devices: the names of the detectors.
    /// </summary>
    public class MetrologyStatusData : IMetrologyDeviceStatus
    {
        private List<string> detectors = new List<string>();

        public List<string> Detectors
        {
            get { return detectors; }
        }

        public byte[] Serialize()
        {
            return NameList.Serialize(detectors);
        }

        public void Deserialize(byte[] data, ref int index)
        {
            detectors = NameList.Deserialize(data, ref index);
        }
    }

    /// <summary>
    /// A list of names: its Int32 count, then each name.
    /// </summary>
    internal static class NameList
    {
        public static byte[] Serialize(List<string> names)
        {
            List<byte> data = new List<byte>(ObjectSerializer.Serialize(names.Count));
            foreach (string name in names)
            {
                data.AddRange(ObjectSerializer.Serialize(name));
            }
            return data.ToArray();
        }

        public static List<string> Deserialize(byte[] data, ref int index)
        {
            List<string> names = new List<string>();
            int count = ObjectSerializer.DeserializeInt32(data, ref index);
            for (int i = 0; i < count; i++)
            {
                names.Add(ObjectSerializer.DeserializeString(data, ref index));
            }
            return names;
        }
    }
}
