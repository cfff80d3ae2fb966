/*
 * Describes a frame with a settable Transform position, a detector total split into good and poor
 * counts, and a stable status.
 */
using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IFrameInformation
    {
        string Name { get; }
        Transform Position { get; set; }
        int Detectors { get; }
        int GoodDetectors { get; }
        int PoorDetectors { get; }
        MetrologyData.StatusData.FrameStableStatus Status { get; }
    }
}
