namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Interface for detector health and error information
    /// </summary>
    public interface IDetectorInformation
    {
        /// <summary>
        /// Joins a detector's health view with a single Error value.
        /// </summary>
        IDetectorHealth Health { get; }
        double Error { get; }
    }
}
