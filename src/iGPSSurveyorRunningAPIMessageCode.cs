namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Reply codes of the running server's API that the client waits on.
    /// </summary>
    public enum iGPSSurveyorRunningAPIMessageCode : ushort
    {
        MetrologyAllStatusData = 100,
        MetrologyBundlePointsStatus = 206,
    }
}
