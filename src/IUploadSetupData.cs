using Ralronix.MetrologyData.SetupData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Setup data to be uploaded to the server.
    /// </summary>
    public interface IUploadSetupData
    {
        /// <summary>
        /// The metrology setup data.
        /// </summary>
        IMetrologySetupData SetupData { get; }
    }
}
