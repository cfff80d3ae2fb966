using System;
using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Interface for point status in a bundle
    /// </summary>
    public interface IFreeNetworkPointBundleStatus
    {
        /// <summary>
        /// All members are read-only; this view cannot change a point's bundle status.
        /// </summary>
        string FrameName { get; }
        int MeasurementID { get; }
        int Index { get; }
        Transform Position { get; }
        bool Calibrated { get; }
        double CalibrationError { get; }
    }
}
