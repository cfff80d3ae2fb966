using Ralronix.Core.Communication;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Interface for bundle of points status
    /// </summary>
    public interface IBundlePointsStatus
    {
        /// <summary>
        /// Read-only list; callers cannot add or remove point status entries.
        /// </summary>
        ReadOnlyCollection<IFreeNetworkPointBundleStatus> FreePointStatus { get; }
    }
}
