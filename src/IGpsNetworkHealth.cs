/*
 * Read-only view of network health: monument and transmitter counters, active agent ids, and
 * read-only collections of frame, transmitter, PCE, detector and monument health records.
 * GpsNetworkHealthMessage implements it.
 */
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IGpsNetworkHealth
    {
        int StableMonuments { get; }
        int TotalMonuments { get; }
        int CalibratedTransmitters { get; }
        ReadOnlyCollection<int> ActiveAgentIds { get; }
        ReadOnlyCollection<IFrameHealth> Frames { get; }
        ReadOnlyCollection<ITransmitterHealth> Transmitters { get; }
        ReadOnlyCollection<IPceHealth> Pces { get; }
        ReadOnlyCollection<IDetectorHealth> Detectors { get; }
        ReadOnlyCollection<IMonumentHealth> Monuments { get; }
    }
}
