/*
 * Exposes a single read-only boolean surveyor status, which QuarrySurveyorStatusMessage
 * implements.
 */
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;
using Ralronix.Common.Mathematics;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IQuarrySurveyorStatusMessage
    {
        bool SurveyorStatus { get; }
    }
}
