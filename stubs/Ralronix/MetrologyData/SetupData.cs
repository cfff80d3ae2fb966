// Stand-in for the maker's library Ralronix.MetrologyData (namespace SetupData; not served by
// any registry): only the members the client library calls. See README.md.
using System.Collections.Generic;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.MetrologyData.SetupData
{
    public interface IMetrologySetupData
    {
        List<string> Transmitters { get; }
    }

    /// <summary>
    /// The setup of the metrology system: the names of the transmitters.
    /// </summary>
    public class MetrologySetupData : IMetrologySetupData
    {
        private List<string> transmitters = new List<string>();

        public List<string> Transmitters
        {
            get { return transmitters; }
        }

        public byte[] Serialize()
        {
            return NameList.Serialize(transmitters);
        }

        public void Deserialize(byte[] data, ref int index)
        {
            transmitters = NameList.Deserialize(data, ref index);
        }
    }
}
