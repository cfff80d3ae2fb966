/*
 * Describes one frame's health: its name, its detector names and their count, a lookup of health
 * by detector name, and a stable status.
 */
namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IFrameHealth
    {
        string Name { get; }
        int DetectorsCount { get; }
        string[] Detectors { get; }
        IDetectorHealth GetDetectorHealth(string detectorName);
        MetrologyData.StatusData.FrameStableStatus Status { get; }
    }

}
