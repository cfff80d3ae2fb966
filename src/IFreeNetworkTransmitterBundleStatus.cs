using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Interface for transmitter status in a bundle
    /// </summary>
    public interface IFreeNetworkTransmitterBundleStatus
    {
        /// <summary>
        /// All members are read-only; this view cannot change a transmitter's bundle status.
        /// </summary>
        string Name { get; }
        Transform Position { get; }
        int OutToleranceNumber { get; }
        int InToleranceNumber { get; }
        double ErrorRMS { get; }
        bool Calibrated { get; }
        double CalibrationError { get; }
    }
}
