using System;
using Ralronix.Common.Mathematics;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Raised with a frame's name and new pose, the same pair FramePositionMessage carries.
    /// </summary>
    public delegate void FrameUpdateDelegate(string frameName, Transform framePosition);
    public delegate void FrameContextUpdateDelegate(string framename, FrameStatusContextData context);

    /// <summary>
    /// Delegate to execute when a freenetwork calculation has finished
    /// </summary>
    public delegate void FreenetworkCalibrationDelegate(string FrameName, int MeasurementID);
}
