using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Health messages serialize these only as DetectorHealthMessage; other implementations fail
    /// the casts.
    /// </summary>
    public interface IDetectorHealth
    {
        string Name { get; }
        int TransmittersCount { get; }
        string[] VisibleTransmitters { get; }

        /// <summary>
        /// Return the measured error of this detector, with respect to the spatial analyzer
        /// </summary>
        double GetTransmitterError(string transmitterName);
    }

}
