// Stand-in for the maker's library Ralronix.Core.Communication (not served by any registry):
// only the members the client library calls. See README.md.
namespace Ralronix.Core.Communication
{
    /// <summary>
    /// A message that writes itself to bytes and reads itself back.
    /// </summary>
    public interface ISerializableMessage
    {
        ushort Type { get; }
        byte[] Serialize();
        void Deserialize(byte[] data, ref int index);
    }
}
