/*
 * Describes a PCE's name, status, agent id, type, mux index, active index and the health of its
 * detectors. PceHealthMessage implements it.
 */
using System.Collections.ObjectModel;
using Ralronix.MetrologyData;
using Ralronix.MetrologyData.StatusData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IPceHealth
    {
        string Name { get; }
        PCEStatus Status { get; }
        int AgentID { get; }
        PCEType PCEType { get; }
        int DetectorMuxIndex { get; }
        int PceActiveIndex { get; }
        ReadOnlyCollection<IDetectorHealth> Detectors { get; }
    }
}
