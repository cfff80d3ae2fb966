/*
 * Read-only health of one transmitter pair: name, DetectorStableStatus, sample size, resolution,
 * multipath value and a flag marking it ignored.
 */
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface ITransmitterPairHealth
    {
        string Name { get; }
        DetectorStableStatus Status { get; }
        double SampleSize { get; }
        double Resolution { get; }
        bool Ignored { get; }
        double MultiPath { get; }
    }
}
