namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Interface for notifications of completed measurements
    /// </summary>
    public interface IMeasurementPointUpdate
    {
        /// <summary>
        /// A completed measurement is identified by this ID together with FrameName.
        /// </summary>
        int MeasurementID { get; }
        string FrameName { get; }
    }
}
