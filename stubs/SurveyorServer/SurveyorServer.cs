// Stand-in for the Surveyor server, which commands the tracking hardware and is not rebuilt here.
// It lets the client library's code run: it serves one client at a time on 127.0.0.1, answers
// each RequestMessage with the project's own message classes under the code SurveyorClient waits
// for, and pushes the updates a client registered for. It answers discovery probes on the first
// free UDP port of 8000 to 8049 of 127.0.0.1. Its state is set by command lines, one
// command a line (numbers in invariant culture, # starts a comment):
//
//   frame NAME TX TY TZ RX RY RZ     adds or moves a frame; pushes its position (3) to a client
//                                    registered for it
//   context NAME STATUS              sets the frame's mobility (Unknown, Unavailable, Stable) and
//                                    pushes its context (333) to a client registered for it
//   drop                             closes the client's connection
//   health IGPS TRANSMITTERS MONUMENTS
//                                    the three health flags (true or false)
//   transmitter NAME TX TY TZ RX RY RZ ERROR
//                                    adds or moves a transmitter
//   detector NAME FRAME [TRANSMITTER=ERROR ...]
//                                    a detector on a frame, with its error for each transmitter
//                                    it sees
//   monument NAME TX TY TZ RX RY RZ ERROR [TRANSMITTER ...]
//                                    a monument with the transmitters that see it (Stable when
//                                    one does)
//   pair OWNER NAME SAMPLESIZE RESOLUTION MULTIPATH [ignored]
//                                    a transmitter pair of a detector or monument
//   pce NAME AGENTID MUXINDEX ACTIVEINDEX [DETECTOR ...]
//                                    a PCE with its detectors
//   refs FRAME [NAME ...]            the reference frames GetFrameByDescriptionID gives for FRAME
//   theta NAME VALUE                 a value collected for a theta pair; values are numbered from
//                                    1 on, and GetThetaPairStatusData(ID) gives those after ID
//   point FRAME ID                   a measurement point was taken: adds it and pushes it (213) to
//                                    a client registered for calibration updates
//   finished STATUS ...              the bundle finished: pushes the status text (214) to a client
//                                    registered for it
//   button FRAME MESSAGE ...         the probe's button was pressed: pushes the device's message
//                                    (4000) to a client registered for the frame
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Ralronix.Common.Mathematics;
using Ralronix.Core.Communication;
using Ralronix.IST.iGPS.PublicInterface;
using Ralronix.MetrologyData.StatusData;
using Ralronix.MetrologyData.DeviceData;
using Ralronix.MetrologyData.SetupData;

namespace SurveyorStandIn
{
    /// <summary>
    /// Holds the stand-in's state, answers requests and takes command lines.
    /// </summary>
    public class SurveyorServer
    {
        private TcpListener listener;
        private TcpClient client;
        private object writeLock = new object();
        private UdpClient discovery;

        #region State
        private Dictionary<string, Transform> frames = new Dictionary<string, Transform>();
        private Dictionary<string, FrameStableStatus> frameStatus = new Dictionary<string, FrameStableStatus>();
        private List<string> positionUpdates = new List<string>();
        private List<string> contextUpdates = new List<string>();
        private bool[] health = new bool[3];
        private Dictionary<string, Transmitter> transmitters = new Dictionary<string, Transmitter>();
        private Dictionary<string, Detector> detectors = new Dictionary<string, Detector>();
        private Dictionary<string, Monument> monuments = new Dictionary<string, Monument>();
        private Dictionary<string, List<ITransmitterPairHealth>> pairs = new Dictionary<string, List<ITransmitterPairHealth>>();
        private Dictionary<string, Pce> pces = new Dictionary<string, Pce>();
        private Dictionary<string, string[]> references = new Dictionary<string, string[]>();
        private List<ThetaPairStatusData> thetaValues = new List<ThetaPairStatusData>();
        private int threshold;
        private bool running;
        private List<Point> points = new List<Point>();
        private List<Point> savedPoints = new List<Point>();
        private bool allTransmitters;
        private bool calibrationUpdates;
        private bool bundleFinishedUpdates;
        private List<string> probeUpdates = new List<string>();
        private MetrologySetupData setup = new MetrologySetupData();

        private class Point
        {
            public string Frame;
            public int Id, Index;
            public Transform Position;
            public bool Calibrated;
        }

        private class Transmitter
        {
            public Transform Position = NaNPose();
            public double Error = double.NaN;
            public bool Calibrated;
        }

        private class Detector
        {
            public string Frame = string.Empty;
            public Dictionary<string, double> Errors = new Dictionary<string, double>();
        }

        private class Monument
        {
            public Transform Position = NaNPose();
            public double Error = double.NaN;
            public List<string> Transmitters = new List<string>();
        }

        private class Pce
        {
            public int AgentId, MuxIndex, ActiveIndex;
            public List<string> Detectors = new List<string>();
        }
        #endregion

        #region Start and stop
        /// <summary>
        /// Listens on 127.0.0.1:port (0 takes a free port) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(AcceptClients);
            accept.IsBackground = true;
            accept.Start();
            for (int udpPort = 8000; udpPort < 8050 && discovery == null; udpPort++)
            {
                try
                {
                    discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort));
                }
                catch (SocketException)
                {
                    // Taken: the next port is tried.
                }
            }
            if (discovery != null)
            {
                Thread answer = new Thread(AnswerProbes);
                answer.IsBackground = true;
                answer.Start();
            }
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
            if (discovery != null)
            {
                discovery.Close();
            }
            Command("drop");
        }

        /// <summary>
        /// Answers each discovery probe with the host name and the TCP port.
        /// </summary>
        private void AnswerProbes()
        {
            List<byte> answer = new List<byte>(ObjectSerializer.Serialize(Dns.GetHostName()));
            answer.AddRange(ObjectSerializer.Serialize(((IPEndPoint)listener.LocalEndpoint).Port));
            try
            {
                while (true)
                {
                    IPEndPoint from = null;
                    discovery.Receive(ref from);
                    discovery.Send(answer.ToArray(), answer.Count, from);
                }
            }
            catch (Exception)
            {
                // Stop closed the socket.
            }
        }

        /// <summary>
        /// Serves clients one after another; a client that leaves takes its registrations along.
        /// </summary>
        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    TcpClient accepted = listener.AcceptTcpClient();
                    lock (this)
                    {
                        client = accepted;
                        positionUpdates.Clear();
                        contextUpdates.Clear();
                        probeUpdates.Clear();
                        calibrationUpdates = false;
                        bundleFinishedUpdates = false;
                    }
                    Serve(accepted);
                }
            }
            catch (Exception)
            {
                // Stop closed the listener.
            }
        }

        private void Serve(TcpClient served)
        {
            try
            {
                BinaryReader reader = new BinaryReader(served.GetStream());
                while (true)
                {
                    ushort type = reader.ReadUInt16();
                    byte[] data = reader.ReadBytes(reader.ReadInt32());
                    if (type != RequestMessage.TypeId)
                    {
                        continue;
                    }
                    RequestMessage request = new RequestMessage();
                    int index = 0;
                    request.Deserialize(data, ref index);
                    Console.WriteLine("< {0} {1}", request.Request, string.Join(" ", request.Objects));
                    lock (this)
                    {
                        Answer(request);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is ObjectDisposedException))
                {
                    Console.WriteLine("? {0}", ex.Message);
                }
            }
            lock (this)
            {
                if (client == served)
                {
                    client = null;
                }
            }
            served.Close();
        }
        #endregion

        #region Requests
        private void Answer(RequestMessage request)
        {
            IList<string> args = request.Objects;
            switch (request.Request)
            {
                case Request.GetAvailableFrames:
                    Send(MessageTypes.AvailableFrames, new AvailableFramesMessage(frames.Keys));
                    break;
                case Request.GetFramePosition:
                    Send(MessageTypes.FramePosition, new FramePositionMessage(args[0], Position(args[0])));
                    break;
                case Request.RegisterForFrameUpdates:
                    Register(positionUpdates, args, true);
                    break;
                case Request.UnRegisterForFrameUpdates:
                    Register(positionUpdates, args, false);
                    break;
                case Request.RegisterForFrameContextUpdates:
                    Register(contextUpdates, args, true);
                    break;
                case Request.UnRegisterForFrameContextUpdates:
                    Register(contextUpdates, args, false);
                    break;
                case Request.CheckIGpsHealth:
                case Request.CheckIGpsTransmittersHealth:
                case Request.CheckIGpsMonumentsHealth:
                    Send(MessageTypes.HealthStatus, new HealthStatusMessage(health[0], health[1], health[2]));
                    break;
                case Request.CheckFrameHealth:
                    Send(MessageTypes.FrameHealthStatus, new FrameHealthStatusMessage(args[0], Status(args[0]) == FrameStableStatus.Stable));
                    break;
                case Request.GetDetectorHealth:
                    Send(MessageTypes.DetectorHealth, DetectorHealth(args[0]));
                    break;
                case Request.GetFrameHealth:
                    Send(MessageTypes.FrameHealth, FrameHealth(args[0]));
                    break;
                case Request.GetTransmitterHealth:
                    Send(MessageTypes.TransmitterHealth, TransmitterHealth(args[0]));
                    break;
                case Request.GetMonumentHealth:
                    Send(MessageTypes.MonumentHealth, MonumentHealth(args[0]));
                    break;
                case Request.GetFramesHealth:
                    List<FramesHealthMessage.FrameInformation> frameList = new List<FramesHealthMessage.FrameInformation>();
                    foreach (string frame in frames.Keys)
                    {
                        FrameHealthMessage frameHealth = FrameHealth(frame);
                        int good = 0;
                        foreach (string detector in frameHealth.Detectors)
                        {
                            if (detectors[detector].Errors.Count > 0)
                            {
                                good++;
                            }
                        }
                        frameList.Add(new FramesHealthMessage.FrameInformation(frame, frames[frame], good, frameHealth.DetectorsCount - good, frameHealth.Status));
                    }
                    Send(MessageTypes.FramesHealth, new FramesHealthMessage(frameList));
                    break;
                case Request.GetTransmittersHealth:
                    Send(MessageTypes.TransmittersHealth, new TransmittersHealthMessage(TransmittersHealth(transmitters.Keys)));
                    break;
                case Request.GetMonumentsHealth:
                    Send(MessageTypes.MonumentsHealth, new MonumentsHealthMessage(MonumentsHealth()));
                    break;
                case Request.GetGpsNetworkHealth:
                    Send(MessageTypes.GpsNetworkHealth, NetworkHealth());
                    break;
                case Request.GetDetectorTransmittersHealth:
                case Request.GetMonumentTransmittersHealth:
                    Send(MessageTypes.TransmitterPairsHealth, PairsHealth(args[0]));
                    break;
                case Request.GetDetectorsTransmittersHealth:
                    Send(MessageTypes.TransmitterPairsHealth, new DetectorsTransmittersHealthMessage(PairsHealth(detectors.Keys)));
                    break;
                case Request.GetMonumentsTransmittersHealth:
                    Send(MessageTypes.TransmitterPairsHealth, new DetectorsTransmittersHealthMessage(PairsHealth(monuments.Keys)));
                    break;
                case Request.CompleteStatusData:
                    MetrologyStatusData status = new MetrologyStatusData();
                    status.Detectors.AddRange(detectors.Keys);
                    Send((ushort)iGPSSurveyorRunningAPIMessageCode.MetrologyAllStatusData, new MetrologyStatusDataAllMessage(status));
                    break;
                case Request.QuarrySurveyorStatus:
                    Send(MessageTypes.QuarrySurveyoStatusMsg, new QuarrySurveyorStatusMessage(running));
                    break;
                case Request.GetFrameByDescriptionID:
                    Send(MessageTypes.GetFrameByDescriptionID, new GetFrameByDescriptionIDMessage(references.ContainsKey(args[0]) ? references[args[0]] : new string[0]));
                    break;
                case Request.ThetaPairStatus:
                    List<ThetaPairStatus> thetaPairs = new List<ThetaPairStatus>();
                    List<string> thetaNames = new List<string>();
                    foreach (ThetaPairStatusData value in thetaValues)
                    {
                        if (!thetaNames.Contains(value.Name))
                        {
                            thetaNames.Add(value.Name);
                            ThetaPairStatus pair = new ThetaPairStatus();
                            pair.Name = value.Name;
                            pair.Threshold = threshold;
                            thetaPairs.Add(pair);
                        }
                    }
                    Send(MessageTypes.ThetaPairStatusMessage, new ThetaPairStatusMessage(thetaPairs));
                    break;
                case Request.ThetaPairStatusData:
                    int after = Math.Max(0, Math.Min(int.Parse(args[0]), thetaValues.Count));
                    Send(MessageTypes.ThetaPairStatusDataMessage, new ThetaPairStatusDataMessage(thetaValues.GetRange(after, thetaValues.Count - after)));
                    break;
                case Request.SetCurrentThreshold:
                    int newThreshold = int.Parse(args[0]);
                    if (newThreshold >= 0)
                    {
                        threshold = newThreshold;
                    }
                    Send(MessageTypes.SuccessOrFailureMessage, new SetCurrentThresholdMessage(newThreshold >= 0));
                    break;
                case Request.GetBundleStatus:
                    List<BundleStatusMessage.FreeNetworkTxStatus> bundle = new List<BundleStatusMessage.FreeNetworkTxStatus>();
                    foreach (KeyValuePair<string, Transmitter> transmitter in transmitters)
                    {
                        int inTolerance = 0, outTolerance = 0;
                        foreach (Detector detector in detectors.Values)
                        {
                            if (detector.Errors.ContainsKey(transmitter.Key))
                            {
                                if (detector.Errors[transmitter.Key] <= threshold) { inTolerance++; }
                                else { outTolerance++; }
                            }
                        }
                        Transmitter tx = transmitter.Value;
                        bundle.Add(new BundleStatusMessage.FreeNetworkTxStatus(transmitter.Key, tx.Position, outTolerance, inTolerance, tx.Error, tx.Calibrated, tx.Calibrated ? tx.Error : double.NaN));
                    }
                    Send(MessageTypes.BundleStatusMessage, new BundleStatusMessage(bundle));
                    break;
                case Request.GetBundlePointsStatus:
                    List<BundlePointsStatusMessage.FreeNetworkPointStatus> pointList = new List<BundlePointsStatusMessage.FreeNetworkPointStatus>();
                    foreach (Point point in points)
                    {
                        pointList.Add(new BundlePointsStatusMessage.FreeNetworkPointStatus(point.Frame, point.Index, point.Id, point.Position, point.Calibrated, point.Calibrated ? 0.0 : double.NaN));
                    }
                    Send((ushort)iGPSSurveyorRunningAPIMessageCode.MetrologyBundlePointsStatus, new BundlePointsStatusMessage(pointList));
                    break;
                case Request.StartBundle:
                    allTransmitters = bool.Parse(args[0]);
                    Send(MessageTypes.StartBundleMessage, new StartBundleMessage(allTransmitters));
                    break;
                case Request.ResetBundle:
                    points.Clear();
                    foreach (Transmitter transmitter in transmitters.Values)
                    {
                        transmitter.Calibrated = false;
                    }
                    Send(MessageTypes.ResetBundleMessage, new ResetBundleMessage());
                    break;
                case Request.StartCollectingData:
                    Send(MessageTypes.StartCollectingDataMessage, new StartCollectingDataMessage(allTransmitters));
                    break;
                case Request.StopCollectingData:
                    Send(MessageTypes.StopCollectingDataMessage, new StopCollectingDataMessage(allTransmitters));
                    break;
                case Request.AddMeasurementPoint:
                    Send(MessageTypes.AddMeasurementPointMessage, new AddMeasurementPointMessage(AddPoint(args[1], int.Parse(args[0]))));
                    break;
                case Request.RemoveMeasurementByMeasurementID:
                case Request.RemoveMeasurementByIndex:
                    Point removed = FindPoint(args[1], int.Parse(args[0]), request.Request == Request.RemoveMeasurementByIndex);
                    Send(MessageTypes.SuccessOrFailureMessage, new SuccessOrFailureMessage(points.Remove(removed)));
                    break;
                case Request.AddDefaultCoordRefForAllTransmitters:
                    foreach (Transmitter transmitter in transmitters.Values)
                    {
                        transmitter.Calibrated = true;
                    }
                    Send(MessageTypes.SuccessOrFailureMessage, new SuccessOrFailureMessage(transmitters.Count > 0));
                    break;
                case Request.SetBundleFrameReference:
                    Point reference = args.Count == 2 ? FindPoint(args[1], int.Parse(args[0]), false) : null;
                    if (reference != null)
                    {
                        reference.Calibrated = true;
                    }
                    else if (args.Count == 1 && transmitters.ContainsKey(args[0]))
                    {
                        transmitters[args[0]].Calibrated = true;
                    }
                    Send(MessageTypes.SetBundleFrameReferenceMessage, new SetBundleFrameReferenceMessage());
                    break;
                case Request.SaveBundleData:
                    savedPoints = new List<Point>(points);
                    Send(MessageTypes.SaveBundledDataMessage, new SaveBundleDataMessage(string.Format("Saved {0} points", savedPoints.Count)));
                    break;
                case Request.LoadBundleData:
                    points = new List<Point>(savedPoints);
                    Send(MessageTypes.LoadBundledDataMessage, new LoadBundleDataMessage(string.Format("Loaded {0} points", points.Count)));
                    break;
                case Request.RegisterForCalibrationUpdates:
                case Request.UnRegisterForCalibrationUpdates:
                    calibrationUpdates = request.Request == Request.RegisterForCalibrationUpdates;
                    break;
                case Request.RegisterForBundleFinishedUpdates:
                case Request.UnRegisterForBundleFinishedUpdates:
                    bundleFinishedUpdates = request.Request == Request.RegisterForBundleFinishedUpdates;
                    break;
                case Request.AddMonument:
                    bool added = !monuments.ContainsKey(args[0]);
                    if (added)
                    {
                        Monument monument = new Monument();
                        monument.Position = new Transform(double.Parse(args[1]), double.Parse(args[2]), double.Parse(args[3]),
                                                          double.Parse(args[4]), double.Parse(args[5]), double.Parse(args[6]));
                        monuments[args[0]] = monument;
                    }
                    Send(MessageTypes.AddMonumentMessageRet, new AddMonumentMessage(added));
                    break;
                case Request.RemoveMonument:
                    Send(MessageTypes.RemoveMonumentMessageRet, new RemoveMonumentMessage(monuments.Remove(args[0])));
                    break;
                case Request.StartMetrologyServer:
                    Send(MessageTypes.StartMetrologyServerRet, new StartMetrologyServerMessage(SetRunning(true)));
                    break;
                case Request.StopMetrologyServer:
                    Send(MessageTypes.StopMetrologyServerRet, new StopMetrologyServerMessage(SetRunning(false)));
                    break;
                case Request.UploadSetupData:
                    setup = new MetrologySetupData();
                    int setupIndex = 0;
                    setup.Deserialize(request.SetupData, ref setupIndex);
                    if (args[0] == "Y")
                    {
                        SetRunning(false);
                        SetRunning(true);
                    }
                    break;
                case Request.CompleteSetupData:
                    Send(MessageTypes.CompleteSetupDataMessage, new CompleteSetupDataMessage(setup));
                    break;
                case Request.SetServerSetting:
                    Console.WriteLine("setting {0}/{1} = {2}", args[0], args[1], args[2]);
                    Send(MessageTypes.SuccessOrFailureMessage, new SuccessOrFailureMessage(args[0] != "" && args[1] != ""));
                    break;
                case Request.RegisteriProbeButtonClick:
                    Register(probeUpdates, args, true);
                    break;
                case Request.UnRegisteriProbeButtonClick:
                    Register(probeUpdates, args, false);
                    break;
                case Request.SetiProbeLED:
                    Send(MessageTypes.SuccessOrFailureMessage, new SuccessOrFailureMessage(frames.ContainsKey(args[0]) && int.Parse(args[1]) > 0));
                    break;
                default:
                    Console.WriteLine("? {0} is not answered by the stand-in", request.Request);
                    break;
            }
        }

        /// <summary>
        /// Adds a measurement point of a frame the stand-in holds, at the frame's pose.
        /// </summary>
        private bool AddPoint(string frame, int id)
        {
            if (!frames.ContainsKey(frame))
            {
                return false;
            }
            Point point = new Point();
            point.Frame = frame;
            point.Id = id;
            point.Position = frames[frame];
            foreach (Point other in points)
            {
                if (other.Frame == frame)
                {
                    point.Index = Math.Max(point.Index, other.Index + 1);
                }
            }
            points.Add(point);
            return true;
        }

        /// <summary>
        /// A frame's measurement point by its id or by its index; null when there is none.
        /// </summary>
        private Point FindPoint(string frame, int number, bool byIndex)
        {
            foreach (Point point in points)
            {
                if (point.Frame == frame && (byIndex ? point.Index : point.Id) == number)
                {
                    return point;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the running state and pushes it (513) when it changes; true when it changed.
        /// </summary>
        private bool SetRunning(bool value)
        {
            bool changed = running != value;
            running = value;
            if (changed)
            {
                Send(SurveyorRunningStatusMessage.TypeId, new SurveyorRunningStatusMessage(running));
            }
            return changed;
        }

        private static void Register(List<string> registered, IList<string> names, bool add)
        {
            foreach (string name in names)
            {
                registered.Remove(name);
                if (add)
                {
                    registered.Add(name);
                }
            }
        }

        /// <summary>
        /// A frame's pose; NaN for a frame the stand-in does not hold.
        /// </summary>
        private Transform Position(string frame)
        {
            if (frames.ContainsKey(frame))
            {
                return frames[frame];
            }
            return NaNPose();
        }

        private static Transform NaNPose()
        {
            return new Transform(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
        }

        private FrameStableStatus Status(string frame)
        {
            return frameStatus.ContainsKey(frame) ? frameStatus[frame] : FrameStableStatus.Unknown;
        }
        #endregion

        #region Health
        private DetectorHealthMessage DetectorHealth(string name)
        {
            return new DetectorHealthMessage(name, detectors.ContainsKey(name) ? detectors[name].Errors : new Dictionary<string, double>());
        }

        private List<IDetectorHealth> DetectorsHealth(IEnumerable<string> names)
        {
            List<IDetectorHealth> list = new List<IDetectorHealth>();
            foreach (string name in names)
            {
                list.Add(DetectorHealth(name));
            }
            return list;
        }

        private FrameHealthMessage FrameHealth(string frame)
        {
            Dictionary<string, IDetectorHealth> onFrame = new Dictionary<string, IDetectorHealth>();
            foreach (KeyValuePair<string, Detector> detector in detectors)
            {
                if (detector.Value.Frame == frame)
                {
                    onFrame.Add(detector.Key, DetectorHealth(detector.Key));
                }
            }
            return new FrameHealthMessage(frame, onFrame, Status(frame));
        }

        /// <summary>
        /// A transmitter with the monuments it sees and the detectors that see it.
        /// </summary>
        private TransmitterHealthMessage TransmitterHealth(string name)
        {
            Transmitter transmitter = transmitters.ContainsKey(name) ? transmitters[name] : new Transmitter();
            List<string> visibleMonuments = new List<string>();
            foreach (KeyValuePair<string, Monument> monument in monuments)
            {
                if (monument.Value.Transmitters.Contains(name))
                {
                    visibleMonuments.Add(monument.Key);
                }
            }
            Dictionary<string, DetectorHealthMessage> seenBy = new Dictionary<string, DetectorHealthMessage>();
            foreach (KeyValuePair<string, Detector> detector in detectors)
            {
                if (detector.Value.Errors.ContainsKey(name))
                {
                    seenBy.Add(detector.Key, DetectorHealth(detector.Key));
                }
            }
            return new TransmitterHealthMessage(name, transmitter.Position, transmitter.Error, visibleMonuments, seenBy);
        }

        private List<ITransmitterHealth> TransmittersHealth(IEnumerable<string> names)
        {
            List<ITransmitterHealth> list = new List<ITransmitterHealth>();
            foreach (string name in names)
            {
                list.Add(TransmitterHealth(name));
            }
            return list;
        }

        private MonumentHealthMessage MonumentHealth(string name)
        {
            Monument monument = monuments.ContainsKey(name) ? monuments[name] : new Monument();
            List<TransmitterHealthMessage> visible = new List<TransmitterHealthMessage>();
            foreach (string transmitter in monument.Transmitters)
            {
                visible.Add(TransmitterHealth(transmitter));
            }
            return new MonumentHealthMessage(name, monument.Position, monument.Error, visible,
                                             visible.Count > 0 ? MonumentStatus.Stable : MonumentStatus.Unknown);
        }

        private List<IMonumentHealth> MonumentsHealth()
        {
            List<IMonumentHealth> list = new List<IMonumentHealth>();
            foreach (string name in monuments.Keys)
            {
                list.Add(MonumentHealth(name));
            }
            return list;
        }

        private GpsNetworkHealthMessage NetworkHealth()
        {
            List<IMonumentHealth> monumentList = MonumentsHealth();
            int stable = 0;
            foreach (IMonumentHealth monument in monumentList)
            {
                if (monument.Status == MonumentStatus.Stable)
                {
                    stable++;
                }
            }
            int calibrated = 0;
            foreach (Transmitter transmitter in transmitters.Values)
            {
                if (transmitter.Calibrated)
                {
                    calibrated++;
                }
            }
            List<int> agents = new List<int>();
            List<IPceHealth> pceList = new List<IPceHealth>();
            foreach (KeyValuePair<string, Pce> pce in pces)
            {
                agents.Add(pce.Value.AgentId);
                pceList.Add(new PceHealthMessage(pce.Key, PCEStatus.Connected, pce.Value.AgentId, PCEType.Iota, pce.Value.MuxIndex, pce.Value.ActiveIndex, DetectorsHealth(pce.Value.Detectors)));
            }
            List<IFrameHealth> frameList = new List<IFrameHealth>();
            foreach (string frame in frames.Keys)
            {
                frameList.Add(FrameHealth(frame));
            }
            return new GpsNetworkHealthMessage(stable, monumentList.Count, calibrated, agents, frameList,
                                               TransmittersHealth(transmitters.Keys), pceList, DetectorsHealth(detectors.Keys), monumentList);
        }

        private TransmitterPairsHealthMessage PairsHealth(string owner)
        {
            return new TransmitterPairsHealthMessage(owner, pairs.ContainsKey(owner) ? pairs[owner] : new List<ITransmitterPairHealth>());
        }

        private List<ITransmitterPairsHealth> PairsHealth(IEnumerable<string> owners)
        {
            List<ITransmitterPairsHealth> list = new List<ITransmitterPairsHealth>();
            foreach (string owner in owners)
            {
                list.Add(PairsHealth(owner));
            }
            return list;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Carries out one command line (see the top of this file).
        /// </summary>
        public void Command(string line)
        {
            string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            lock (this)
            {
                switch (words[0])
                {
                    case "frame":
                        frames[words[1]] = Pose(words, 2);
                        if (positionUpdates.Contains(words[1]))
                        {
                            Send(FramePositionMessage.TypeId, new FramePositionMessage(words[1], frames[words[1]]));
                        }
                        break;
                    case "context":
                        FrameStatusContextData context = new FrameStatusContextData();
                        context.FrameName = words[1];
                        context.Status = (FrameStableStatus)Enum.Parse(typeof(FrameStableStatus), words[2], true);
                        frameStatus[words[1]] = context.Status;
                        if (contextUpdates.Contains(words[1]))
                        {
                            Send(FrameContextMessage.TypeId, new FrameContextMessage(words[1], context));
                        }
                        break;
                    case "drop":
                        if (client != null)
                        {
                            client.Close();
                            client = null;
                        }
                        break;
                    case "health":
                        for (int i = 0; i < 3; i++)
                        {
                            health[i] = bool.Parse(words[i + 1]);
                        }
                        break;
                    case "transmitter":
                        Transmitter transmitter = transmitters.ContainsKey(words[1]) ? transmitters[words[1]] : new Transmitter();
                        transmitter.Position = Pose(words, 2);
                        transmitter.Error = Number(words[8]);
                        transmitters[words[1]] = transmitter;
                        break;
                    case "detector":
                        Detector detector = new Detector();
                        detector.Frame = words[2];
                        for (int i = 3; i < words.Length; i++)
                        {
                            string[] seen = words[i].Split('=');
                            detector.Errors[seen[0]] = Number(seen[1]);
                        }
                        detectors[words[1]] = detector;
                        break;
                    case "monument":
                        Monument monument = new Monument();
                        monument.Position = Pose(words, 2);
                        monument.Error = Number(words[8]);
                        for (int i = 9; i < words.Length; i++)
                        {
                            monument.Transmitters.Add(words[i]);
                        }
                        monuments[words[1]] = monument;
                        break;
                    case "pair":
                        if (!pairs.ContainsKey(words[1]))
                        {
                            pairs[words[1]] = new List<ITransmitterPairHealth>();
                        }
                        bool ignored = words.Length > 6 && words[6] == "ignored";
                        pairs[words[1]].Add(new TransmitterPairHealthMessage(words[2], ignored ? DetectorStableStatus.NOT_TRACKED : DetectorStableStatus.STABLE,
                                                                             Number(words[3]), Number(words[4]), ignored, Number(words[5])));
                        break;
                    case "pce":
                        Pce pce = new Pce();
                        pce.AgentId = int.Parse(words[2]);
                        pce.MuxIndex = int.Parse(words[3]);
                        pce.ActiveIndex = int.Parse(words[4]);
                        for (int i = 5; i < words.Length; i++)
                        {
                            pce.Detectors.Add(words[i]);
                        }
                        pces[words[1]] = pce;
                        break;
                    case "refs":
                        references[words[1]] = new List<string>(words).GetRange(2, words.Length - 2).ToArray();
                        break;
                    case "theta":
                        ThetaPairStatusData value = new ThetaPairStatusData();
                        value.Name = words[1];
                        value.Value = Number(words[2]);
                        thetaValues.Add(value);
                        break;
                    case "point":
                        if (AddPoint(words[1], int.Parse(words[2])) && calibrationUpdates)
                        {
                            Send(NumMeasurementPointUpdateMessage.TypeId, new NumMeasurementPointUpdateMessage(words[1], int.Parse(words[2])));
                        }
                        break;
                    case "finished":
                        if (bundleFinishedUpdates)
                        {
                            Send(BundleFinishedMessage.TypeId, new BundleFinishedMessage(string.Join(" ", words, 1, words.Length - 1)));
                        }
                        break;
                    case "button":
                        if (probeUpdates.Contains(words[1]))
                        {
                            DeviceEventArg deviceEvent = new DeviceEventArg();
                            deviceEvent.DeviceName = words[1];
                            deviceEvent.Message = string.Join(" ", words, 2, words.Length - 2);
                            Send(iProbeButtonClickMessage.TypeId, new iProbeButtonClickMessage(deviceEvent));
                        }
                        break;
                    default:
                        throw new ArgumentException("unknown command " + words[0]);
                }
            }
        }

        private static Transform Pose(string[] words, int first)
        {
            return new Transform(Number(words[first]), Number(words[first + 1]), Number(words[first + 2]),
                                 Number(words[first + 3]), Number(words[first + 4]), Number(words[first + 5]));
        }

        private static double Number(string word)
        {
            return double.Parse(word, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Sending
        private void Send(MessageTypes code, ISerializableMessage message)
        {
            Send((ushort)code, message);
        }

        /// <summary>
        /// Writes a message to the client under the given code; nothing when no client is there.
        /// </summary>
        private void Send(ushort code, ISerializableMessage message)
        {
            TcpClient current = client;
            if (current == null)
            {
                return;
            }
            byte[] data = message.Serialize();
            lock (writeLock)
            {
                try
                {
                    BinaryWriter writer = new BinaryWriter(current.GetStream());
                    writer.Write(code);
                    writer.Write(data.Length);
                    writer.Write(data);
                    writer.Flush();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("? the client is gone: {0}", ex.Message);
                }
            }
        }
        #endregion
    }
}
