using Ralronix.Core.Communication;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Interface for bundle status
    /// </summary>
    public interface IBundleStatus
    {
        /// <summary>
        /// Read-only list; callers cannot add or remove transmitter status entries.
        /// </summary>
        ReadOnlyCollection<IFreeNetworkTransmitterBundleStatus> FreeTxStatus { get; }
    }
}
