/*
 * Exposes a metrology setup object, which CompleteSetupDataMessage implements.
 */
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.SetupData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface ICompleteSetupData
    {
        IMetrologySetupData SetupData { get; }
    }
}
