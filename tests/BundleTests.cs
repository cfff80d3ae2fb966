/*
 * Drives SurveyorClient's bundle, calibration, monument, server-control, setup-data, setting and
 * probe calls against a StandIn built from the Setup lines, and checks each answer. Each test
 * builds its own StandIn inside a using block, so no two tests share points, calibrations or
 * registered callbacks. Tests that expect pushed messages follow one order: register a callback,
 * call RoundTrip, feed server lines with Type, call RoundTrip again, then check what the callbacks
 * collected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ralronix.Common.Mathematics;
using Ralronix.IST.iGPS.PublicInterface;
using Ralronix.MetrologyData.SetupData;
using Xunit;

namespace PublicInterface.Tests
{
    /// <summary>
    /// Bundle, calibration, monument, server control, setup data, setting and probe jobs through
    /// SurveyorClient against the stand-in server.
    /// </summary>
    public class BundleTests
    {
        /// <summary>
        /// The numbers the tests check come from these lines: F2's Ty of 5, T2's error 0.7, and
        /// D1's errors of 0.1 to T1 and 2.5 to T2.
        /// </summary>
        private static readonly string[] Setup = new string[] {
            "frame F1 1 2 3 0 0 0", "frame F2 4 5 6 0 0 0",
            "transmitter T1 10 0 0 0 0 0 0.5", "transmitter T2 0 10 0 0 0 0 0.7",
            "detector D1 F1 T1=0.1 T2=2.5" };

        [Fact]
        public void StartBundleSendsItsArgumentAndCollectingFollowsIt()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                // The Alltransmitter flag echoes the argument given to StartBundle, true here and
                // false at the end, and collecting data starts and stops between the two calls.
                Assert.True(standIn.Client.StartBundle(true).Alltransmitter);
                Assert.NotNull(standIn.Client.StartCollectingData(1));
                Assert.NotNull(standIn.Client.StopCollectingData());
                Assert.False(standIn.Client.StartBundle(false).Alltransmitter);
            }
        }

        [Fact]
        public void MeasurementPointsAddedShowAndRemovedGo()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                // F1 gets IDs 11 and 12 at indices 0 and 1, and F2 gets 21 at index 0, so indices
                // count per frame; F9 is no frame in Setup, so its point is refused.
                Assert.True(standIn.Client.AddMeasurementPoint("F1", 11).Ret);
                Assert.True(standIn.Client.AddMeasurementPoint("F1", 12).Ret);
                Assert.True(standIn.Client.AddMeasurementPoint("F2", 21).Ret);
                Assert.False(standIn.Client.AddMeasurementPoint("F9", 91).Ret);
                ReadOnlyCollection<IFreeNetworkPointBundleStatus> points = standIn.Client.GetBundlePointsStatus().FreePointStatus;
                Assert.Equal(3, points.Count);
                Assert.Equal(new int[] { 11, 12, 21 }, new int[] { points[0].MeasurementID, points[1].MeasurementID, points[2].MeasurementID });
                Assert.Equal(new int[] { 0, 1, 0 }, new int[] { points[0].Index, points[1].Index, points[2].Index });
                // A point's Position is its frame's pose, so the point on F2 has the Ty of 5 from
                // F2's Setup line.
                Assert.Equal(5, points[2].Position.Ty);

                Assert.True(standIn.Client.RemoveMeasurementByMeasurementID("F1", 11).Ret);
                Assert.True(standIn.Client.RemoveMeasurementByIndex("F2", 0).Ret);
                Assert.False(standIn.Client.RemoveMeasurementByMeasurementID("F1", 11).Ret);
                // Index 0 of F1 went with ID 11, and this false result shows that ID 12 keeps
                // index 1 and does not move down to 0.
                Assert.False(standIn.Client.RemoveMeasurementByIndex("F1", 0).Ret);
                points = standIn.Client.GetBundlePointsStatus().FreePointStatus;
                Assert.Equal(12, points[0].MeasurementID);
                Assert.Single(points);
            }
        }

        [Fact]
        public void FrameReferencesCalibrateAndResetClears()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                standIn.Client.AddMeasurementPoint("F1", 11);
                // Referencing point 11 of F1 marks that free point Calibrated, and referencing T2
                // marks only T2, whose ErrorRMS is the 0.7 from Setup.
                Assert.NotNull(standIn.Client.SetBundleFrameReference("F1", 11));
                Assert.NotNull(standIn.Client.SetBundleFrameReference("T2"));
                Assert.True(standIn.Client.GetBundlePointsStatus().FreePointStatus[0].Calibrated);
                ReadOnlyCollection<IFreeNetworkTransmitterBundleStatus> transmitters = standIn.Client.GetBundleStatus().FreeTxStatus;
                Assert.False(transmitters[0].Calibrated);
                Assert.True(transmitters[1].Calibrated);
                Assert.Equal(0.7, transmitters[1].ErrorRMS);

                // With threshold 1, D1's error of 0.1 to T1 is in tolerance and 2.5 to T2 is out,
                // giving T1 one in and zero out and T2 zero in and one out.
                standIn.Client.SetCurrentThreshold(1);
                transmitters = standIn.Client.GetBundleStatus().FreeTxStatus;
                Assert.Equal(new int[] { 1, 0 }, new int[] { transmitters[0].InToleranceNumber, transmitters[0].OutToleranceNumber });
                Assert.Equal(new int[] { 0, 1 }, new int[] { transmitters[1].InToleranceNumber, transmitters[1].OutToleranceNumber });

                // The default reference calibrates T1 as well; ResetBundle then removes the point
                // and clears T2's calibration.
                Assert.True(standIn.Client.AddDefaultCoordRefForAllTransmitters().Ret);
                Assert.True(standIn.Client.GetBundleStatus().FreeTxStatus[0].Calibrated);
                Assert.NotNull(standIn.Client.ResetBundle());
                Assert.Empty(standIn.Client.GetBundlePointsStatus().FreePointStatus);
                Assert.False(standIn.Client.GetBundleStatus().FreeTxStatus[1].Calibrated);
            }
        }

        [Fact]
        public void SavedBundleDataLoadsBack()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                standIn.Client.AddMeasurementPoint("F1", 11);
                standIn.Client.AddMeasurementPoint("F2", 21);
                // The messages carry the point count, so saving two points, resetting and loading
                // must bring the same two back.
                Assert.Equal("Saved 2 points", standIn.Client.SaveBundledData());
                standIn.Client.ResetBundle();
                Assert.Equal("Loaded 2 points", standIn.Client.LoadBundledData());
                Assert.Equal(2, standIn.Client.GetBundlePointsStatus().FreePointStatus.Count);
            }
        }

        [Fact]
        public void CalibrationAndBundleFinishedCallbacksRunUntilUnregistered()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                List<string> received = new List<string>();
                standIn.Client.RegisterForCalibrationUpdates(delegate(string frameName, int measurementID) { received.Add(frameName + " " + measurementID); });
                standIn.Client.RegisterBundleFinishedUpdates(delegate(string status) { received.Add(status); });
                // The first RoundTrip follows both registrations and the second follows Type, so
                // the list is checked only after the typed lines have been handled.
                standIn.RoundTrip();
                standIn.Type("point F1 5", "finished bundle done");
                standIn.RoundTrip();
                // A typed point line reaches the calibration callback as frame and ID and also
                // adds a free point with ID 5; a finished line passes on the text after its
                // keyword.
                Assert.Equal(new string[] { "F1 5", "bundle done" }, received);
                Assert.Equal(5, standIn.Client.GetBundlePointsStatus().FreePointStatus[0].MeasurementID);

                standIn.Client.UnRegisterForCalibrationUpdates();
                standIn.Client.UnRegisterForBundleFinishedUpdates();
                // A bundle-finished callback registered and then unregistered straight away must
                // leave none, so the second round adds nothing and the count stays at 2.
                standIn.Client.RegisterBundleFinishedUpdates(delegate(string status) { received.Add("again " + status); });
                standIn.Client.UnRegisterForBundleFinishedUpdates();
                standIn.RoundTrip();
                standIn.Type("point F1 6", "finished again");
                standIn.RoundTrip();
                Assert.Equal(2, received.Count);
            }
        }

        [Fact]
        public void MonumentAddedShowsInHealthAndRemovedLeaves()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                Assert.True(standIn.Client.AddMonument("M1", new Transform(1.5, 2, 3, 0, 0, 45)).Ret);
                // A second monument named M1 is refused whatever its pose.
                Assert.False(standIn.Client.AddMonument("M1", new Transform()).Ret);
                IMonumentHealth monument = standIn.Client.GetMonumentsHealth()[0];
                Assert.Equal("M1", monument.Name);
                Assert.Equal(1.5, monument.Position.Tx);
                Assert.Equal(45, monument.Position.Rz);

                Assert.True(standIn.Client.RemoveMonument("M1").Ret);
                Assert.False(standIn.Client.RemoveMonument("M1").Ret);
                Assert.Empty(standIn.Client.GetMonumentsHealth());
            }
        }

        [Fact]
        public void StartAndStopChangeTheRunningStateAndRaiseSurveyorChanged()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                List<bool> changes = new List<bool>();
                standIn.Client.SurveyorChanged += delegate(bool started) { changes.Add(started); };
                Assert.True(standIn.Client.StartMetrologyServer().Ret);
                // Starting a server that is already running returns false, and SurveyorChanged
                // fires only on a real change: true for the start, false for the stop.
                Assert.False(standIn.Client.StartMetrologyServer().Ret);
                Assert.True(standIn.Client.QuarrySurveyorStatus().SurveyorStatus);
                Assert.True(standIn.Client.StopMetrologyServer().Ret);
                Assert.False(standIn.Client.QuarrySurveyorStatus().SurveyorStatus);
                Assert.Equal(new bool[] { true, false }, changes);
            }
        }

        [Fact]
        public void UploadedSetupDataIsWhatCompleteSetupDataGivesAndRestartStopsAndStarts()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                List<bool> changes = new List<bool>();
                standIn.Client.SurveyorChanged += delegate(bool started) { changes.Add(started); };
                standIn.Client.StartMetrologyServer();
                MetrologySetupData setup = new MetrologySetupData();
                setup.Transmitters.Add("T1");
                setup.Transmitters.Add("T7");
                // Uploading with the restart flag returns null and stops and starts the running
                // server, adding false and true after the first start's true.
                Assert.Null(standIn.Client.UploadSetupData(setup, true));
                Assert.Equal(new string[] { "T1", "T7" }, standIn.Client.CompleteSetupData().Transmitters);
                Assert.Equal(new bool[] { true, false, true }, changes);

                // Uploading with the flag false takes the three transmitters without raising
                // SurveyorChanged, so the change count stays at 3.
                setup.Transmitters.Add("T8");
                standIn.Client.UploadSetupData(setup, false);
                Assert.Equal(3, standIn.Client.CompleteSetupData().Transmitters.Count);
                Assert.Equal(3, changes.Count);
            }
        }

        [Fact]
        public void ServerSettingIsTakenWithAnOwnerAndAName()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                Assert.True(standIn.Client.SetServerSetting("Bundle", "Iterations", "20"));
                // An empty owner is refused, while owner Bundle, name Iterations and value 20 are
                // taken.
                Assert.False(standIn.Client.SetServerSetting("", "Iterations", "20"));
            }
        }

        [Fact]
        public void ProbeButtonCallbackRunsUntilUnregisteredAndLedNeedsAFrame()
        {
            using (StandIn standIn = new StandIn(Setup))
            {
                List<string> clicks = new List<string>();
                iProbeButtonClickDelegate callback = delegate(string frameName, string deviceMessage) { clicks.Add(frameName + ": " + deviceMessage); };
                // Only F1 is registered, so of the two typed button lines only F1's reaches the
                // callback, as frame name and message joined by a colon.
                standIn.Client.RegisterForiProbeButtonClick("F1", callback);
                standIn.RoundTrip();
                standIn.Type("button F1 front button", "button F2 other");
                standIn.RoundTrip();
                Assert.Equal(new string[] { "F1: front button" }, clicks);
                Assert.True(standIn.Client.SetiProbeLED("F1", 500));
                // The LED call needs a frame the server knows: F1 works and F9 does not.
                Assert.False(standIn.Client.SetiProbeLED("F9", 500));

                // Unregistering with the same delegate instance stops delivery, so the later F1
                // click leaves one entry.
                standIn.Client.UnRegisterForiProbeButtonClick("F1", callback);
                standIn.RoundTrip();
                standIn.Type("button F1 again");
                standIn.RoundTrip();
                Assert.Single(clicks);
            }
        }
    }
}
