namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Reply codes the client waits on; each equals the TypeId of the message class read from
    /// the reply.
    /// </summary>
    public enum MessageTypes : ushort
    {
        AvailableFrames = 2,
        FramePosition = 3,
        HealthStatus = 4,
        FrameHealthStatus = 5,
        DetectorHealth = 6,
        FrameHealth = 7,
        TransmitterHealth = 8,
        MonumentHealth = 9,
        FramesHealth = 10,
        TransmittersHealth = 11,
        MonumentsHealth = 12,
        GpsNetworkHealth = 13,
        /// <summary>
        /// Shared by the single and the all detectors and monuments transmitter pair queries.
        /// </summary>
        TransmitterPairsHealth = 16,
        BundleStatusMessage = 200,
        StartBundleMessage = 201,
        StartCollectingDataMessage = 202,
        StopCollectingDataMessage = 203,
        AddMeasurementPointMessage = 204,
        ResetBundleMessage = 207,
        SetBundleFrameReferenceMessage = 208,
        AddMonumentMessageRet = 209,
        RemoveMonumentMessageRet = 210,
        CompleteSetupDataMessage = 300,
        QuarrySurveyoStatusMsg = 302,
        LoadBundledDataMessage = 305,
        SaveBundledDataMessage = 306,
        StartMetrologyServerRet = 1000,
        StopMetrologyServerRet = 1001,
        GetFrameByDescriptionID = 1002,
        ThetaPairStatusMessage = 2010,
        ThetaPairStatusDataMessage = 2011,
        SuccessOrFailureMessage = 2012,
    }
}
