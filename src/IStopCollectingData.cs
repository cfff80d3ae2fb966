/*
 * An empty public interface: implementing it requires no members.
 */
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IStopCollectingData
    {
    }
}
