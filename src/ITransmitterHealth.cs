/*
 * Read-only health data for one transmitter: its name, Transform position, error value, visible
 * monument names and per-detector health entries.
 */
using System.Collections.ObjectModel;
using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface ITransmitterHealth
    {
        string Name { get; }
        Transform Position { get; }
        double Error { get; }
        ReadOnlyCollection<string> VisibleMonuments { get; }
        ReadOnlyCollection<IDetectorHealth> Detectors { get; }
    }
}
