/*
 * Gives each client-to-server request a 16-bit code. The leading hex digit marks the group: 0x1000
 * frames, 0x2000 health, 0x3000 bundling, 0x4000 setup data and 0x5000 iProbe, with Empty at zero.
 * Within a group, each member without an initializer takes the previous value plus one.
 */
namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Request identifier for requests to be made from the client to the server.
    /// </summary>
    public enum Request : ushort
    {
        /// <summary>
        /// requests empty
        /// </summary>
        Empty,

        /// <summary>
        /// requests Frame data
        /// </summary>
        GetAvailableFrames = 0x1000,
        /// <summary>
        /// This member is 0x1001, one past GetAvailableFrames, so inserting or reordering lines
        /// here changes every later code that client and server must agree on.
        /// </summary>
        GetFramePosition,
        SetReferenceFrame,
        GetDelta,
        RegisterForFrameUpdates,
        UnRegisterForFrameUpdates,
        GetFrameByDescriptionID,
        RegisterForFrameContextUpdates,
        UnRegisterForFrameContextUpdates,

        /// <summary>
        /// requests Health data
        /// </summary>
        CheckIGpsHealth = 0x2000,
        CheckIGpsTransmittersHealth,
        CheckIGpsMonumentsHealth,
        CheckFrameHealth,
        GetTransmittersHealth,
        GetTransmitterHealth,
        GetMonumentsHealth,
        GetMonumentHealth,
        GetFramesHealth,
        GetFrameHealth,
        GetDetectorHealth,
        GetGpsNetworkHealth,
        GetDetectorTransmittersHealth,
        GetDetectorsTransmittersHealth,
        GetMonumentTransmittersHealth,
        GetMonumentsTransmittersHealth,
        CompleteStatusData,
        ThetaPairStatus,
        /// <summary>
        /// This member is 0x2012, which makes nineteen health codes running from 0x2000.
        /// </summary>
        ThetaPairStatusData,

        /// <summary>
        /// requests Bundling
        /// </summary>
        GetBundleStatus = 0x3000,
        GetBundlePointsStatus,
        StartBundle,
        ResetBundle,
        StartCollectingData,
        StopCollectingData,
        AddMeasurementPoint,
        RemoveMeasurementByMeasurementID,
        RemoveMeasurementByIndex,
        AddDefaultCoordRefForAllTransmitters,
        SetBundleFrameReference,
        AddMonument,
        RemoveMonument,
        EnableFrame,
        DisableFrame,
        RegisterForCalibrationUpdates,
        UnRegisterForCalibrationUpdates,
        RegisterForBundleFinishedUpdates,
        UnRegisterForBundleFinishedUpdates,
        LoadBundleData,
        /// <summary>
        /// This member is 0x3014, which makes twenty-one bundling codes starting at 0x3000.
        /// </summary>
        SaveBundleData,

        /// <summary>
        /// requests SetupData
        /// </summary>
        CompleteSetupData = 0x4000,
        UploadSetupData,
        StartMetrologyServer,
        StopMetrologyServer,
        QuarrySurveyorStatus,
        SetCurrentThreshold,
        /// <summary>
        /// This member is 0x4006, far below 0x5000, so the setup group leaves room for more codes
        /// before it would reach the iProbe group.
        /// </summary>
        SetServerSetting,

        /// <summary>
        /// requests iProbe
        /// </summary>
        RegisteriProbeButtonClick = 0x5000,
        SetiProbeLED,
        UnRegisteriProbeButtonClick,
        RegisteriProbeTipCalibration,
        UnRegisteriProbeTipCalibration,
        GetTipCalibrationParameters,
        SetTipCalibrationParameters,
        GetAvailableProbeTips,
        AttachCalibrator,
        DetachCalibrator,
        StartCollectTipCalibrationData,
        StopCollectTipCalibrationData,
        CalibrateTip,
        AddProbeTipPoint,
        DeleteTipPoint,
        /// <summary>
        /// This member is 0x500F, the sixteenth iProbe code, and a group would need more than 4096
        /// members to run into the next group's base.
        /// </summary>
        SetCurrentProbeTip,
    }
}
