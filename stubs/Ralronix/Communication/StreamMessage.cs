// Stand-in for the maker's library Ralronix.Core.Communication (not served by any registry):
// only the members the client library calls. See README.md.
namespace Ralronix.Core.Communication
{
    /// <summary>
    /// One message on the wire: its type code and its bytes.
    /// </summary>
    public class StreamMessage
    {
        private ushort type;
        private byte[] data;

        public StreamMessage(ushort type, byte[] data)
        {
            this.type = type;
            this.data = data;
        }

        public ushort Type
        {
            get { return type; }
        }

        public byte[] DataAsArray()
        {
            return data;
        }
    }
}
