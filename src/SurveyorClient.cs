/*
 * Wraps one TCP connection to the server in a blocking request and reply API, plus callback
 * registrations for pushed updates. Each waiting request method serializes a RequestMessage, sends
 * it, and blocks in GetServerResponse until a reply of the expected type is queued or the timeout
 * passes. tcpConnection_MessageReceivedEvent runs for every incoming message on the connection's
 * thread. It passes pushed updates to the callbacks registered per frame and queues every other
 * message by type, which wakes the waiting request. The requestedMessage list is both the lock
 * that lets one request or registration run at a time and the record of unanswered requests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

using System.Runtime.CompilerServices;
using System.Threading;
using System.Net;
using System.Net.Sockets;

using Ralronix.Common.Mathematics;
using Ralronix.Core.Communication;
using Ralronix.Core.Util;
using Ralronix.MetrologyData.StatusData;
using Ralronix.MetrologyData.SetupData;
namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// TCP/IP client that can be used to communicate with the iGPS Surveyor system.
    /// </summary>
    public class SurveyorClient
    {
        /// <summary>
        /// Logger named after the full name of this class, taken through reflection. Every request
        /// method writes an Info line with its result or with a note that no reply came, and the
        /// unregistration paths trace what they sent and how many callbacks remain.
        /// </summary>
        Log publicInterfaceLog = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// Backing delegate for ConnectionLostEvent. The add and remove accessors below combine
        /// into it, and tcpConnection_ConnectionLostEvent invokes it with this client and the
        /// exception the connection reported.
        /// </summary>
        private SurveyorConnectionLostDelegate connectionLostEvent;
        /// <summary>
        /// Backing delegate for SurveyorChanged. The receive handler invokes it with the Started
        /// flag of each running status message and never queues that message.
        /// </summary>
        private SurveyorRunningStatusDelegate surveyorChangedEvent;
        /// <summary>
        /// The single connection used for every send and receive. It is created in the constructor
        /// and never reassigned, so repeated Connect and Disconnect calls reuse the same object and
        /// the same attached handlers.
        /// </summary>
        private TcpConnection tcpConnection;
        private string currentReferenceFrame;
        /// <summary>
        /// Timeout in milliseconds for each wait in GetServerResponse. It is 5000 after
        /// construction and, when set through RequestTimeout, never below 250.
        /// </summary>
        private int timeout;
        /// <summary>
        /// One queue per message type code. The receive handler or GetServerResponse creates a
        /// queue on first use, and no code here ever removes one. The dictionary's own lock guards
        /// adding keys and taking messages, so both threads see a single queue per type.
        /// </summary>
        private Dictionary<ushort, MessageQueue> receivedMessages;
        /// <summary>
        /// Requests sent and not yet answered. A waiting request method adds its request before
        /// sending and removes it only after a reply arrives, so a request that timed out stays
        /// listed until ResetLostRequestedMessage. The list is also the monitor that serializes
        /// every request, registration and unregistration.
        /// </summary>
        private List<RequestMessage> requestedMessage;
        /// <summary>
        /// Position callbacks keyed by frame name. A key is present only while at least one
        /// callback is listed under it, because the single-callback unregister removes the key
        /// together with the last callback.
        /// </summary>
        private Dictionary<string, List<FrameUpdateDelegate>> frameUpdateDelegates;
        /// <summary>
        /// Context callbacks keyed by frame name. RegisterForFrameContextUpdates fills it, and
        /// UnRegisterForFrameContextUpdates empties it one whole frame at a time.
        /// </summary>
        private Dictionary<string, List<FrameContextUpdateDelegate>> frameContextUpdateDelegates;
        /// <summary>
        /// Button callbacks keyed by frame name. They are managed like the position callbacks: the
        /// server is told to stop only when the last callback for a frame is removed.
        /// </summary>
        private Dictionary<string, List<iProbeButtonClickDelegate>> iProbeButtonClickDelegates;
        /// <summary>
        /// Calibration callbacks in one list for all frames. Each callback is called with the frame
        /// name and the measurement ID from every point update message.
        /// </summary>
        private List<FreenetworkCalibrationDelegate> FreeNetworkCalibrationDelegates;

        /// <summary>
        /// Maps a frame name to the manager whose GetReferencedFrame transforms that frame's
        /// reported position before GetFramePosition or GetFramesHealth return it. Frames without
        /// an entry are returned exactly as the server sent them. SetReferenceFrame is the only
        /// code that changes it.
        /// </summary>
        private Dictionary<string, ReferenceFrameManager> referenceFrames;
        /// <summary>
        /// Name of the frame whose position GetFramePosition waits for, or null.
        /// </summary>
        private volatile string requestedFramePosition;
        /// <summary>
        /// Callbacks run with the status of each bundle finished message. Like the calibration
        /// list, this is a single list that is not keyed by frame.
        /// </summary>
        private List<BundleFinishedDelegate> bundleFinishedDelegates;

        #region Events
        /// <summary>
        /// Both accessors lock on this instance through MethodImplOptions.Synchronized. Two threads
        /// subscribing at the same time therefore cannot overwrite each other's combined delegate.
        /// </summary>
        public event SurveyorConnectionLostDelegate ConnectionLostEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                connectionLostEvent = (SurveyorConnectionLostDelegate)Delegate.Combine(connectionLostEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                connectionLostEvent = (SurveyorConnectionLostDelegate)Delegate.Remove(connectionLostEvent, value);
            }
        }
        /// <summary>
        /// Raised with the Started flag of each running status message. Its accessors lock this
        /// instance in the same way as those of ConnectionLostEvent.
        /// </summary>
        public event SurveyorRunningStatusDelegate SurveyorChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                surveyorChangedEvent = (SurveyorRunningStatusDelegate)Delegate.Combine(surveyorChangedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                surveyorChangedEvent = (SurveyorRunningStatusDelegate)Delegate.Remove(surveyorChangedEvent, value);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Exposes the live pending list, not a copy. Unlike LostRequestedMessage, this getter
        /// takes no lock, so the caller sees changes made later by any request method.
        /// </summary>
        internal List<RequestMessage> RequestedMessage
        {
            get { return requestedMessage; }
        }
        /// <summary>
        /// Exposes the connection object itself to code in the same assembly. Sends made through it
        /// bypass the request lock.
        /// </summary>
        internal TcpConnection TcpConnection
        {
            get { return tcpConnection; }
        }
        #endregion

        /// <summary>
        /// Creates a new SurveyorClient instance.
        /// </summary>
        public SurveyorClient()
        {
            requestedMessage = new List<RequestMessage>();
            frameContextUpdateDelegates = new Dictionary<string, List<FrameContextUpdateDelegate>>();
            frameUpdateDelegates = new Dictionary<string, List<FrameUpdateDelegate>>();
            FreeNetworkCalibrationDelegates = new List<FreenetworkCalibrationDelegate>();
            iProbeButtonClickDelegates = new Dictionary<string, List<iProbeButtonClickDelegate>>();
            receivedMessages = new Dictionary<ushort, MessageQueue>();
            referenceFrames = new Dictionary<string, ReferenceFrameManager>();
            // Assigned directly instead of through RequestTimeout. Since 5000 is above the 250
            // floor, the result would be the same.
            timeout = 5000;
            // The two handlers are attached once, here, before any Connect. From then on, every
            // message and loss report from this connection is routed through this instance.
            tcpConnection = new TcpConnection();
            tcpConnection.MessageReceivedEvent += new ClientMessageTransmittedDelegate(tcpConnection_MessageReceivedEvent);
            tcpConnection.ConnectionLostEvent += new ConnectionLostDelegate(tcpConnection_ConnectionLostEvent);
            bundleFinishedDelegates = new List<BundleFinishedDelegate>();
        }

        /// <summary>
        /// Forwards a connection loss to the subscribers of ConnectionLostEvent, passing the
        /// exception that the connection supplied.
        /// </summary>
        private void tcpConnection_ConnectionLostEvent(TcpConnection connection, Exception ex)
        {
            if (connectionLostEvent != null)
            {
                connectionLostEvent(this, ex);
                publicInterfaceLog.Info(string.Format("Connection lost {0}.", ex.Message));
            }
        }
        /// <summary>
        /// Runs for each message received on the connection, on whatever thread the connection
        /// raises it from. A queue is created on the first message of a new type so the queuing
        /// step at the end can always index by type. The known update types are passed to
        /// registered callbacks and not queued, but for a position GetFramePosition waits for.
        /// </summary>
        private void tcpConnection_MessageReceivedEvent(TcpConnection connection, StreamMessage message)
        {
            // The check and insert are done under the receivedMessages lock, as GetServerResponse
            // may insert the same key from a request thread.
            lock (receivedMessages)
            {
                if (!receivedMessages.ContainsKey(message.Type))
                {
                    receivedMessages[message.Type] = new MessageQueue(message.Type);
                }
            }

            // Check if it is an unrequested message update
            #region iGps FrameName data
            // 3 FramePostionMessage Code
            if (message.Type == FramePositionMessage.TypeId)
            {
                // Each branch deserializes its payload from offset zero with a fresh index.
                // Deserialize advances the index, and nothing reads it afterwards.
                FramePositionMessage pos = new FramePositionMessage();
                int index = 0;
                pos.Deserialize(message.DataAsArray(), ref index);
                // The callbacks are copied under the lock that the calls changing them hold, and
                // run outside it; the same holds for each callback list below.
                foreach (FrameUpdateDelegate del in GetCallbacks(frameUpdateDelegates, pos.Name))
                {
                    // Position callbacks receive the position exactly as the server sent it, with
                    // no referenceFrames mapping, unlike GetFramePosition. This call is also how a
                    // manager registered by SetReferenceFrame receives each new position of its
                    // reference frame.
                    del(pos.Name, pos.Position);
                }
                // Pushed positions share the reply's code; one is queued only as the reply that
                // GetFramePosition waits for.
                if (pos.Name != requestedFramePosition)
                {
                    // Example: while GetFramePosition waits for frame A, a pushed position for
                    // frame B returns here after its callbacks have run, while one for frame A
                    // continues past the checks below and is queued.
                    return;
                }
            }
            #endregion

            #region iGps FrameContext data
            // 333 FrameContextMessage Code
            else if (message.Type == FrameContextMessage.TypeId)
            {
                FrameContextMessage con = new FrameContextMessage();
                int index = 0;
                con.Deserialize(message.DataAsArray(), ref index);
                // Runs only the context callbacks registered for the frame named in the message. A
                // frame with none registered gets an empty copy, so nothing runs.
                foreach (FrameContextUpdateDelegate del in GetCallbacks(frameContextUpdateDelegates, con.Name))
                {
                    del(con.Name, con.FrameContext);
                }
            }
            #endregion

            #region iGps Bundle Finished data
            // 214 BundleFinishedMessage Code
            else if (message.Type == BundleFinishedMessage.TypeId)
            {
                BundleFinishedMessage finished = new BundleFinishedMessage();
                int index = 0;
                finished.Deserialize(message.DataAsArray(), ref index);
                List<BundleFinishedDelegate> list;
                lock (bundleFinishedDelegates)
                {
                    // The list is copied under its own lock, as GetCallbacks does for the keyed
                    // tables, so a callback can register or unregister without disturbing this
                    // loop.
                    list = new List<BundleFinishedDelegate>(bundleFinishedDelegates);
                }
                foreach (BundleFinishedDelegate del in list)
                {
                    del(finished.Status);
                }
            }
            #endregion

            #region iGps FreeNetwork Data
            // 213 NumMeasurementPointUpdateMessage Code
            else if (message.Type == NumMeasurementPointUpdateMessage.TypeId)
            {               
                NumMeasurementPointUpdateMessage point = new NumMeasurementPointUpdateMessage();
                int index = 0;
                point.Deserialize(message.DataAsArray(), ref index);
                List<FreenetworkCalibrationDelegate> list;
                lock (FreeNetworkCalibrationDelegates)
                {
                    // Copied under its lock before the loop, for the same reason as the bundle
                    // callbacks above.
                    list = new List<FreenetworkCalibrationDelegate>(FreeNetworkCalibrationDelegates);
                }
                foreach (FreenetworkCalibrationDelegate del in list)
                {
                    // Every registered calibration callback receives every point update, whatever
                    // the frame, with the frame name and measurement ID taken from the message.
                    del(point.FrameName, point.MeasurementID);
                }
            }
            #endregion

            #region iGps SurveyorServer Running data
            // 513 iGpsSuveyor Server Running State
            else if (message.Type == SurveyorRunningStatusMessage.TypeId)
            {
                int index = 0;
                SurveyorRunningStatusMessage stat = new SurveyorRunningStatusMessage();
                stat.Deserialize(message.DataAsArray(), ref index);
                // Only the Started flag is passed on. The type check further down then returns, so
                // this message never reaches a queue.
                if (surveyorChangedEvent != null)
                {
                    surveyorChangedEvent(stat.Started);
                }
            }
            #endregion

            #region iProbe ButtonClickMessages
            //4000 iProbeButtonClickMessage Code
            else if (message.Type == iProbeButtonClickMessage.TypeId)
            {
                iProbeButtonClickMessage buttonClick = new iProbeButtonClickMessage();
                int index = 0;
                buttonClick.Deserialize(message.DataAsArray(), ref index);
                // Runs the button callbacks for the frame named in the message and passes them the
                // text of the device message it carries.
                foreach (iProbeButtonClickDelegate del in GetCallbacks(iProbeButtonClickDelegates, buttonClick.FrameName))
                {
                    del(buttonClick.FrameName, buttonClick.DeviceMessage.Message);
                }
            }
            #endregion

            // The other unsolicited updates dispatched to callbacks above are not queued, as no
            // request waits for them.
            if (message.Type == FrameContextMessage.TypeId || message.Type == BundleFinishedMessage.TypeId ||
                message.Type == NumMeasurementPointUpdateMessage.TypeId ||
                message.Type == SurveyorRunningStatusMessage.TypeId || message.Type == iProbeButtonClickMessage.TypeId)
            {
                return;
            }
            // Every other incoming message is queued by its type. This is what wakes a request
            // waiting in GetServerResponse. Queuing happens after the callbacks return, so a slow
            // callback delays the delivery of any reply behind it.
            lock (receivedMessages)
            {
                receivedMessages[message.Type].AddMessage(message);
            }
        }

        /// <summary>
        /// Copies a frame's callbacks under the lock that the calls changing them hold.
        /// </summary>
        private static List<T> GetCallbacks<T>(Dictionary<string, List<T>> callbacks, string frameName)
        {
            // Returns a new list on every call, empty when the frame has no callbacks, so the
            // caller can iterate it while other threads register or unregister.
            List<T> list = new List<T>();
            lock (callbacks)
            {
                if (callbacks.ContainsKey(frameName))
                {
                    list.AddRange(callbacks[frameName]);
                }
            }
            return list;
        }

        /// <summary>
        /// Get or set the request timeout (in milliseconds).
        /// </summary>
        public int RequestTimeout
        {
            get { return timeout; }
            set
            {
                // Example: setting 100, 0 or any negative value stores 250, and setting 300 stores
                // 300. GetServerResponse reads the stored value at each wait, so a change made
                // while a request waits applies only from that request's next wait.
                if (value < 250) { timeout = 250; }
                else { timeout = value; }
            }
        }

        /// <summary>
        /// Determines if the client is currently connected to a server.
        /// </summary>
        public bool Connected
        {
            get
            {
                // Reports the connection's own state and sends nothing to the server.
                return tcpConnection.Connected;
            }
        }

        /// <summary>
        /// Attempts to open a TCP/IP connection to a server.
        /// </summary>
        /// <param name="serverEndPoint">Endpoint to connect.</param>
        public void Connect(IPEndPoint serverEndPoint)
        {
            // Connects the one shared connection. The handlers attached in the constructor already
            // receive whatever it delivers.
            tcpConnection.Connect(serverEndPoint);
        }

        /// <summary>
        /// Disconnects the client from a server.
        /// </summary>
        public void Disconnect()
        {
            // Disconnects without touching the queues, callback tables, reference frame mappings
            // or pending list. They keep their contents for a later Connect.
            tcpConnection.Disconnect();
        }

        /// <summary>
        /// Drops every message queued for one type, so a reply that arrived after an earlier call
        /// timed out is not taken as the reply to the next request. It does nothing when no queue
        /// exists yet for the type. The queue's event is left as it is; a leftover signal only
        /// makes GetServerResponse wake, find the queue empty and wait again.
        /// </summary>
        internal void ClearObsoleteMessage(ushort messageType)
        {
            if (receivedMessages.ContainsKey(messageType))
            {
                while (receivedMessages[messageType].NumberofMessages > 0)
                {
                    receivedMessages[messageType].GetMessage();
                }
            }
        }
        /// <summary>
        /// A FIFO of messages of one type, paired with an AutoResetEvent. AddMessage signals the
        /// event after each enqueue. The event releases one waiting thread and resets, or stays set
        /// until the next wait if no thread is waiting. Several adds before a wait therefore leave
        /// a single signal, which is why GetServerResponse checks the count before waiting.
        /// </summary>
        private class MessageQueue
        {
            private ushort type;
            private AutoResetEvent messageAddedEvent;
            private Queue<StreamMessage> messages;

            public MessageQueue(ushort type)
            {
                this.type = type;
                messageAddedEvent = new AutoResetEvent(false);
                messages = new Queue<StreamMessage>();
            }

            public ushort Type
            {
                get { return this.type; }
            }
            public AutoResetEvent MessageAddedEvent
            {
                get { return messageAddedEvent; }
            }

            /// <summary>
            /// Returns null rather than throwing when the queue is empty. GetServerResponse relies
            /// on this to loop after a stale signal.
            /// </summary>
            public StreamMessage GetMessage()
            {
                StreamMessage ret = null;
                lock (messages)
                {
                    if (messages.Count > 0) { ret = messages.Dequeue(); }
                }
                return ret;
            }

            public void AddMessage(StreamMessage msg)
            {
                lock (messages)
                {
                    messages.Enqueue(msg);
                }
                // Signaled after the queue lock is released. The woken waiter then takes the
                // message through GetMessage, which locks again.
                messageAddedEvent.Set();
            }

            public int NumberofMessages
            {
                get { return messages.Count; }
            }
        }
        /// <summary>
        /// Blocks the calling thread until a message of the given type can be taken from its queue
        /// and returns it, or returns null once a wait of timeout milliseconds ends without a
        /// signal. Each pass may wait anew, so stale signals can stretch the total wait beyond one
        /// timeout. Messages are matched by type only: the oldest queued message of that type is
        /// returned, whichever request it answers. A reply that arrives after its call timed out
        /// stays queued until a later call of the same type takes it, unless ClearObsoleteMessage
        /// drops it first.
        /// </summary>
        internal StreamMessage GetServerResponse(ushort messageType)
        {
            lock (receivedMessages)
            {
                if (!receivedMessages.ContainsKey(messageType))
                {
                    receivedMessages.Add(messageType, new MessageQueue(messageType));
                }
            }

            StreamMessage msg = null;
            // The short-circuit matters here. If a message is already queued, the method takes it
            // without touching the event. A signal left over from that message can then wake a
            // later call while the queue is empty, so the call waits again until a message is
            // there.
            while (msg == null && (receivedMessages[messageType].NumberofMessages > 0 ||
                receivedMessages[messageType].MessageAddedEvent.WaitOne(timeout, true)))
            {
                lock (receivedMessages)
                {
                    // Taken under the dictionary lock, the same lock the receive handler holds
                    // while it enqueues.
                    msg = receivedMessages[messageType].GetMessage();
                }
            }
            return msg;
        }

        /// <summary>
        /// Gets the list of available reference frames.
        /// </summary>
        public ReadOnlyCollection<string> GetAvailableFrames()
        {
            // Holding the pending list's lock for the whole exchange serializes this request with
            // every other request and registration, so only one reply is awaited at a time. The
            // same pattern repeats in every waiting request method below.
            lock (requestedMessage)
            {    
                RequestMessage reqMsg = new RequestMessage(Request.GetAvailableFrames);
                // Added before sending and removed below only after a reply, so after a timeout
                // the request remains visible through LostRequestedMessage.
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                AvailableFramesMessage framesMsg = new AvailableFramesMessage();
                // Waits on the AvailableFrames reply type. Nothing queued for this type is cleared
                // before sending.
                StreamMessage response = GetServerResponse((ushort)MessageTypes.AvailableFrames);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);

                    int messageIndex = 0;
                    framesMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetAvailableFrames returns {0} frames.", framesMsg.AvailableFrames.Count.ToString()));
                    return framesMsg.AvailableFrames;                    
                }
            }
            // Reached after a timeout. The request stays pending, and the caller gets null rather
            // than an empty collection.
            publicInterfaceLog.Info("GetAvailableFrames returns null.");
            return null;
        }

        /// <summary>
        /// Gets the current position of the specified reference frame relative
        /// to the coordinate frame set with SetReferenceFrame...
        /// </summary>
        /// <param name="frameName">Name of reference frame.</param>
        public Transform GetFramePosition(string frameName)
        {
            // The public overload always applies the frame's reference mapping when
            // referenceFrames has one for it.
            return GetFramePosition(frameName, true);
        }

        /// <summary>
        /// Requests a single position and returns it either as sent, or passed through the frame's
        /// manager when relativePosition is true and a mapping exists. SetReferenceFrame passes
        /// false so that the reference frame's own position is fetched without any mapping.
        /// </summary>
        private Transform GetFramePosition(string frameName, bool relativePosition)
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetFramePosition, frameName);
                requestedMessage.Add(reqMsg);
                // Set before the stale queue is cleared and the request is sent. The receive
                // handler then queues a position for this frame instead of returning after its
                // callbacks.
                requestedFramePosition = frameName;
                // Pushed updates of this frame share the reply's code and are queued too.
                ClearObsoleteMessage((ushort)MessageTypes.FramePosition);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                FramePositionMessage posMsg = new FramePositionMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.FramePosition);
                // Cleared as soon as the wait ends, with or without a reply, so later pushed
                // positions for this frame again go only to callbacks.
                requestedFramePosition = null;
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);

                    int messageIndex = 0;
                    posMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetFramePosition returns position {0}.", posMsg.Position.ToString()));
                    // Example: with frame T mapped to reference R, a call for T returns the
                    // manager's GetReferencedFrame of T's position as sent. A call for R, which
                    // has no mapping, returns R's position unchanged.
                    if (referenceFrames.ContainsKey(frameName) && relativePosition)
                    {
                        return referenceFrames[frameName].GetReferencedFrame(posMsg.Position);
                    }
                    else
                    {
                        return posMsg.Position;
                    }
                }
            }
            // On a timeout the request stays pending and null is returned. SetReferenceFrame
            // passes such a null on to its manager as it is.
            publicInterfaceLog.Info("GetFramePosition returns null.");
            return null;
        }

        /// <summary>
        /// Sets the reference frame for one or more frames. To obtain a 
        /// frame name for the application tool frame, use a null string 
        /// GetReferenceFrame...
        /// </summary>
        /// <param name="frameNames">Names of reference frames.</param>
        /// <param name="referenceFrame"></param>
        public void SetReferenceFrame(List<string> frameNames, string referenceFrame)
        {
            // One manager is shared by every frame in the list. The first pass creates it and
            // later passes reuse it through the ref argument, so the reference frame is subscribed
            // to once for the whole list.
            ReferenceFrameManager frameManager = null;
            foreach (string frameName in frameNames)
            {
                SetReferenceFrame(frameName, referenceFrame, ref frameManager);
            }
        }
        /// <summary>
        /// Sets the reference frame for one or more frames. To obtain a 
        /// frame name for the application tool frame, use a null string 
        /// GetReferenceFrame...
        /// </summary>
        /// <param name="frameName">Name of the frame.</param>
        public void SetReferenceFrame(string frameName, string referenceFrame)
        {
            // A single frame gets its own new manager, unless the reference name is null or empty;
            // in that case any existing mapping for the frame is removed.
            ReferenceFrameManager frameManager = null;
            SetReferenceFrame(frameName, referenceFrame, ref frameManager);
        }

        /// <summary>
        /// Sets the current reference frame name for the given frame.
        /// </summary>
        /// <param name="referenceFrame">Name of reference frame.</param>
        private void SetReferenceFrame(string frameName, string referenceFrame, ref ReferenceFrameManager refManager)
        {
            // Creates a manager only when none was passed in and the reference name is non-empty.
            // Subscribing it through RegisterForFrameUpdates sends a register request for the
            // reference frame and adds the manager's callback under that name.
            if (refManager == null && referenceFrame != null && referenceFrame != "")
            {
                refManager = new ReferenceFrameManager();
                refManager.ReferenceFrameName = referenceFrame;
                RegisterForFrameUpdates(referenceFrame, refManager.ReferenceFramePositionChanged);
            }
            // An existing mapping always loses its old update subscription before anything else
            // happens. When the new reference name is null or empty, the mapping is removed and
            // the method returns at this point.
            if (referenceFrames.ContainsKey(frameName))
            {
                ReferenceFrameManager manager = referenceFrames[frameName];
                UnRegisterForFrameUpdates(manager.ReferenceFrameName, manager.ReferenceFramePositionChanged);
                if (referenceFrame == null || referenceFrame == "")
                {
                    referenceFrames.Remove(frameName);
                    return;
                }
                // The old manager has just been unsubscribed, and the new or shared manager takes
                // its place for this frame.
                referenceFrames[frameName] = refManager;
            }
            else
            {
                if (referenceFrame == null || referenceFrame == "")
                {
                    return;
                }
                // Reached only with a non-empty reference name, so refManager is never null here:
                // it was either passed in or created at the top.
                referenceFrames.Add(frameName, refManager);
            }
            // Seeds the manager with the reference frame's current position, requested with
            // mapping disabled, and passes the mapped frame's name. This blocks for up to the
            // request timeout and runs once for each frame of a list call.
            refManager.ReferenceFramePositionChanged(frameName, GetFramePosition(referenceFrame, false));
        }

        /// <summary>
        /// Returns the name of the current reference frame.
        /// </summary>
        public string GetReferenceFrame(string frameName)
        {
            // Answers from the local table only, without contacting the server. Null means the
            // frame has no mapping.
            if (referenceFrames.ContainsKey(frameName))
            {
                return referenceFrames[frameName].ReferenceFrameName;
            }
            return null;
        }

        /// <summary>
        /// Registers a delegate for iProbe Button Click Event
        /// </summary>
        /// <param name="frameName">Name of the frame associated with the iProbe Button.</param>
        /// <param name="callback">Delegate to execute when Event Button is clicked.</param>
        public void RegisterForiProbeButtonClick(string frameName, iProbeButtonClickDelegate callback)
        {
            // Takes the request lock first and the callback table lock second. Every registration
            // method uses this same order, so a registration never interleaves with a request that
            // is waiting for its reply.
            lock (requestedMessage)
            lock (iProbeButtonClickDelegates)
            {
                RequestMessage reqMsg = new RequestMessage(Request.RegisteriProbeButtonClick, frameName);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                // Sent on every call, even when the frame already has callbacks. No reply is
                // awaited, and the request is not added to the pending list.
                tcpConnection.Send(msg);

                if (!iProbeButtonClickDelegates.ContainsKey(frameName))
                {
                    iProbeButtonClickDelegates[frameName] = new List<iProbeButtonClickDelegate>();
                }
                // Duplicates are kept: adding the same callback twice makes it run twice for each
                // click.
                iProbeButtonClickDelegates[frameName].Add(callback);
            }
        }

        /// <summary>
        /// Stop Registering for iProbe Button Click Event
        /// </summary>
        /// <param name="frameName">Name of the frame associated with the iProbe Button.</param>
        /// <param name="callback">Delegate to execute when Event Button is clicked.</param>
        public void UnRegisterForiProbeButtonClick(string frameName, iProbeButtonClickDelegate callback)
        {
            lock (requestedMessage)
            lock (iProbeButtonClickDelegates)
            {
                // An unknown frame, or a callback not in the frame's list, is ignored and nothing
                // is sent.
                if (iProbeButtonClickDelegates.ContainsKey(frameName))
                {
                    List<iProbeButtonClickDelegate> list = iProbeButtonClickDelegates[frameName];
                    if (list.Contains(callback))
                    {
                        // Example: with callbacks X and Y for a frame, removing X only shrinks the
                        // list. Removing Y afterwards sends the unregister request and drops the
                        // frame's entry.
                        if (list.Count == 1)
                        {
                            RequestMessage reqMsg = new RequestMessage(Request.UnRegisteriProbeButtonClick, frameName);
                            StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                            tcpConnection.Send(msg);
                            publicInterfaceLog.Info("UnRegisterForiProbeButtonClick: Command sent to server.");
                            iProbeButtonClickDelegates.Remove(frameName);
                            publicInterfaceLog.Info(string.Format("UnRegisterForiProbeButtonClick: Remove delegate list:.", frameName));
                        }
                        else
                        {
                            // Removes only the first matching entry, so a callback that was added
                            // twice stays registered once.
                            list.Remove(callback);
                            publicInterfaceLog.Info(string.Format("UnRegisterForiProbeButtonClick: Current List size {0}.", iProbeButtonClickDelegates[frameName].Count.ToString()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers a delegate which will be executed when the position
        /// of the given frame changes.
        /// </summary>
        /// <param name="frameName">Name of frame to monitor.</param>
        /// <param name="callback">Delegate to execute when position changes.</param>
        public void RegisterForFrameUpdates(string frameName, FrameUpdateDelegate callback)
        {
            // Sends a register request on every call and appends the callback, as
            // RegisterForiProbeButtonClick does. SetReferenceFrame uses this method to subscribe
            // its managers.
            lock (requestedMessage)
            lock (frameUpdateDelegates)
            {
                RequestMessage reqMsg = new RequestMessage(Request.RegisterForFrameUpdates, frameName);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                if (!frameUpdateDelegates.ContainsKey(frameName))
                {
                    frameUpdateDelegates[frameName] = new List<FrameUpdateDelegate>();
                }
                frameUpdateDelegates[frameName].Add(callback);
            }
        }

        /// <summary>
        /// Registers a delegate which will be executed when the position
        /// of the given frames changes.
        /// </summary>
        /// <param name="frameNames">Names of frames to monitor.</param>
        /// <param name="callback">Delegate to execute when position changes.</param>
        public void RegisterForFrameUpdates(IEnumerable<string> frameNames, FrameUpdateDelegate callback)
        {
            // In this list form, a register request goes out only when a listed frame has no entry
            // yet. Frames that are already watched only get the callback appended.
            lock (requestedMessage)
            lock (frameUpdateDelegates)
            {
                foreach (string frameName in frameNames)
                {
                    if (!frameUpdateDelegates.ContainsKey(frameName))
                    {
                        RequestMessage reqMsg = new RequestMessage(Request.RegisterForFrameUpdates, frameNames);
                        StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                        tcpConnection.Send(msg);
                        publicInterfaceLog.Info("RegisterForFrameUpdates: Command sent to server.");
                        frameUpdateDelegates[frameName] = new List<FrameUpdateDelegate>();
                        publicInterfaceLog.Info(string.Format("UnRegisterForFrameUpdates: add delegate list:.", frameName));
                    }
                    frameUpdateDelegates[frameName].Add(callback);
                    publicInterfaceLog.Info(string.Format("RegisterForFrameUpdates: Current List size {0}.", frameUpdateDelegates[frameName].Count.ToString()));
                }
            }
        }

        /// <summary>
        /// Stops monitoring a frame's position changes.
        /// </summary>
        /// <param name="frameName">Name of frame to stop monitoring.</param>
        /// <param name="callback">Delegate to be removed.</param>
        public void UnRegisterForFrameUpdates(string frameName, FrameUpdateDelegate callback)
        {
            lock (requestedMessage)
            lock (frameUpdateDelegates)
            {
                // Follows the same rule as the button callbacks: the server is told to stop only
                // when the last callback for the frame is removed. Unknown frames and callbacks
                // change nothing.
                if (frameUpdateDelegates.ContainsKey(frameName))
                {
                    List<FrameUpdateDelegate> list = frameUpdateDelegates[frameName];
                    if (list.Contains(callback))
                    {
                        if (list.Count == 1)
                        {
                            RequestMessage reqMsg = new RequestMessage(Request.UnRegisterForFrameUpdates, frameName);
                            StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                            tcpConnection.Send(msg);
                            publicInterfaceLog.Info("UnRegisterForFrameUpdates: Command sent to server.");
                            frameUpdateDelegates.Remove(frameName);
                            publicInterfaceLog.Info(string.Format("UnRegisterForFrameUpdates: Remove delegate list:.", frameName));
                        }
                        else
                        {
                            list.Remove(callback);
                            publicInterfaceLog.Info(string.Format("UnRegisterForFrameUpdates: Current List size {0}.", frameUpdateDelegates[frameName].Count.ToString()));
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Stops all delegates from being executed when a frame's position
        /// changes.
        /// </summary>
        /// <param name="frameName">Name of frame to stop monitoring.</param>
        public void UnRegisterForFrameUpdates(string frameName)
        {
            lock (requestedMessage)
            lock (frameUpdateDelegates)
            {
                // Sends the unregister request whether or not any callbacks exist, then drops
                // every callback of the frame. This includes a manager callback that
                // SetReferenceFrame registered under the same name.
                RequestMessage reqMsg = new RequestMessage(Request.UnRegisterForFrameUpdates, frameName);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
                publicInterfaceLog.Info("UnRegisterForFrameUpdates old version: Command sent to server.");
                frameUpdateDelegates.Remove(frameName);
            }
        }

        /// <summary>
        /// Stops all delegates from being executed when a frame's position
        /// changes.
        /// </summary>
        /// <param name="frameNames">Names of frames to stop monitoring.</param>
        public void UnRegisterForFrameUpdates(IEnumerable<string> frameNames)
        {
            lock (requestedMessage)
            lock (frameUpdateDelegates)
            {
                // One request covers every name in the batch. The local entries are then removed
                // name by name, and Dictionary.Remove skips names that have no entry.
                RequestMessage reqMsg = new RequestMessage(Request.UnRegisterForFrameUpdates, frameNames);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
                publicInterfaceLog.Info("UnRegisterForFrameUpdates batch version: Command sent to server.");
                foreach (string frameName in frameNames)
                {
                    frameUpdateDelegates.Remove(frameName);
                }
            }
        }

        /// <summary>
        /// Registers a delegate which will be executed when iGPS Free Network Calibration happens.
        /// </summary>
        /// <param name="callback">Delegate to execute when a measurement point is updated.</param>
        public void RegisterForCalibrationUpdates(FreenetworkCalibrationDelegate callback)
        {
            // Each call sends a register request and appends the callback. The callbacks are not
            // keyed by frame and run for every point update.
            lock (requestedMessage)
            lock (FreeNetworkCalibrationDelegates)
            {
                RequestMessage reqMsg = new RequestMessage(Request.RegisterForCalibrationUpdates);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
                FreeNetworkCalibrationDelegates.Add(callback);
            }
        }
        /// <summary>
        /// Registers a delegate which will be executed when Writting the Calcualted Data into File is finished.
        /// </summary>
        /// <param name="callback">Delegate to execute when the bundle is finished.</param>
        public void RegisterBundleFinishedUpdates(BundleFinishedDelegate callback)
        {
            // Each call sends a register request and appends the callback. Every callback runs for
            // each bundle finished message.
            lock (requestedMessage)
            lock (bundleFinishedDelegates)
            {
                RequestMessage reqMsg = new RequestMessage(Request.RegisterForBundleFinishedUpdates);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
                bundleFinishedDelegates.Add(callback);
            }
        }
        /// <summary>
        /// Removes the registration of Callback for iGPS Free network calibration.
        /// </summary>
        public void UnRegisterForCalibrationUpdates()
        {
            // Sends one unregister request and drops every calibration callback; no method removes
            // a single one.
            lock (requestedMessage)
            lock (FreeNetworkCalibrationDelegates)
            {
                RequestMessage reqMsg = new RequestMessage(Request.UnRegisterForCalibrationUpdates);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
                FreeNetworkCalibrationDelegates.Clear();
            }
        }
        /// <summary>
        /// Removes the registration of Callback for Writting the Calcualted Data into File.
        /// </summary>
        public void UnRegisterForBundleFinishedUpdates()
        {
            // Sends one unregister request and drops every bundle finished callback at once.
            lock (requestedMessage)
            lock (bundleFinishedDelegates)
            {
                RequestMessage reqMsg = new RequestMessage(Request.UnRegisterForBundleFinishedUpdates);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
                bundleFinishedDelegates.Clear();
            }
        }
        /// <summary>
        /// Registers a delegate which will be executed when the context
        /// of the given frames changes.
        /// </summary>
        /// <param name="frameNames">Names of frames to monitor.</param>
        /// <param name="callback">Delegate to execute when frame context changes.</param>
        public void RegisterForFrameContextUpdates(IEnumerable<string> frameNames, FrameContextUpdateDelegate callback)
        {
            // A single register request names all the frames. Each frame then gets the callback
            // appended, with duplicates kept.
            lock (requestedMessage)
            lock (frameContextUpdateDelegates)
            {
                RequestMessage reqMsg = new RequestMessage(Request.RegisterForFrameContextUpdates, frameNames);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
                publicInterfaceLog.Info("RegisterForFrameContextUpdates: Command sent to server.");
                foreach(string frameName in frameNames)
                {

                    if (!frameContextUpdateDelegates.ContainsKey(frameName))
                    {
                        frameContextUpdateDelegates[frameName] = new List<FrameContextUpdateDelegate>();
                    }
                    frameContextUpdateDelegates[frameName].Add(callback);
                    publicInterfaceLog.Info(string.Format("RegisterForFrameContextUpdates: {0} Delegate list size {1}.", frameName, frameContextUpdateDelegates[frameName].Count.ToString()));
                }
            }
        }
        /// <summary>
        /// Stops all delegates from being executed when a frame's mobility changes for the list of frameNames
        /// changes.
        /// </summary>
        /// <param name="frameNames">Names of frames to remove mobility monitoring.</param>
        public void UnRegisterForFrameContextUpdates(IEnumerable<string> frameNames)
        {
            // Drops all context callbacks of each listed frame, including those registered by
            // other callers.
            lock (requestedMessage)
            lock (frameContextUpdateDelegates)
            {
                RequestMessage reqMsg = new RequestMessage(Request.UnRegisterForFrameContextUpdates, frameNames);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
                publicInterfaceLog.Info("UnRegisterForFrameContextUpdates: Command sent to server.");
                foreach (string frameName in frameNames)
                {
                    frameContextUpdateDelegates.Remove(frameName);
                    publicInterfaceLog.Info(string.Format("UnRegisterForFrameContextUpdates: {0}.", frameName));
                }
            }
        }

        /// <summary>
        /// Checks the overall health of the iGPS system. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>True if the iGPS system is okay.</returns>
        public bool CheckIGpsHealth()
        {
            // The three system health checks share the HealthStatus reply type. They differ only
            // in the request they send and the field they read from the reply.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.CheckIGpsHealth);
                requestedMessage.Add(reqMsg);
                // A late reply to an earlier health check that timed out is dropped first.
                ClearObsoleteMessage((ushort)MessageTypes.HealthStatus);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                HealthStatusMessage healthMsg = new HealthStatusMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.HealthStatus);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);

                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("CheckIGpsHealth return {0}.", healthMsg.IGpsHealth.ToString()));
                    // False is returned both when the reply reports a problem and when no reply
                    // arrives in time. Only the log line tells the two apart.
                    return healthMsg.IGpsHealth;
                }
            }
            publicInterfaceLog.Info("CheckIGpsHealth return null.");
            return false;
        }

        /// <summary>
        /// Checks the health of the iGPS transmitters. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>True if the iGPS transmitters are okay.</returns>
        public bool CheckIGpsTransmittersHealth()
        {
            // Same flow as CheckIGpsHealth, reading the transmitters field of the shared reply
            // type.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.CheckIGpsTransmittersHealth);
                requestedMessage.Add(reqMsg);
                // A late reply to an earlier health check that timed out is dropped first.
                ClearObsoleteMessage((ushort)MessageTypes.HealthStatus);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                HealthStatusMessage healthMsg = new HealthStatusMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.HealthStatus);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);

                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("CheckIGpsTransmittersHealth return {0}.", healthMsg.TransmittersHealth.ToString()));
                    return healthMsg.TransmittersHealth;
                }
            }
            publicInterfaceLog.Info("CheckIGpsTransmittersHealth return null.");
            return false;
        }

        /// <summary>
        /// Checks the health of the iGPS monuments. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>True if the iGPS monuments are okay.</returns>
        public bool CheckIGpsMonumentsHealth()
        {
            // Same flow as CheckIGpsHealth, reading the monuments field of the shared reply type.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.CheckIGpsMonumentsHealth);
                requestedMessage.Add(reqMsg);
                // A late reply to an earlier health check that timed out is dropped first.
                ClearObsoleteMessage((ushort)MessageTypes.HealthStatus);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                HealthStatusMessage healthMsg = new HealthStatusMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.HealthStatus);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);

                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("CheckIGpsMonumentsHealth return {0}.", healthMsg.MonumentsHealth.ToString()));
                    return healthMsg.MonumentsHealth;
                }
            }
            publicInterfaceLog.Info("CheckIGpsMonumentsHealth return null.");
            return false;
        }

        /// <summary>
        /// Checks the health of a specific frame. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>True if the frames is okay.</returns>        
        public bool CheckFrameHealth(string frameName)
        {
            // Uses its own reply type, FrameHealthStatus. Nothing queued for that type is cleared
            // before sending.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.CheckFrameHealth, frameName);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                FrameHealthStatusMessage healthMsg = new FrameHealthStatusMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.FrameHealthStatus);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);

                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("CheckFrameHealth return {0}.", healthMsg.HealthStatus.ToString()));
                    return healthMsg.HealthStatus;
                }
            }
            publicInterfaceLog.Info("CheckFrameHealth return null.");
            // False here means no reply came within the timeout, and the request stays in the
            // pending list.
            return false;
        }
        /// <summary>
        /// Gets the health of a specific detector. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>IDetectorHealth object return null if no response from Server</returns>
        public IDetectorHealth GetDetectorHealth(string detectorName)
        {
            // Returns the deserialized reply object itself through the interface. Null means the
            // wait timed out.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetDetectorHealth, detectorName);
                requestedMessage.Add(reqMsg);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                DetectorHealthMessage healthMsg = new DetectorHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.DetectorHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetDetectorHealth return {0}.", healthMsg.Name));
                    return healthMsg;
                }
            }
            publicInterfaceLog.Info("GetDetectorHealth return null.");
            return null;
        }


        /// <summary>
        /// Gets the health of a specific frame. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>IFrameHealth object return null if no response from Server</returns>        
        public IFrameHealth GetFrameHealth(string frameName)
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetFrameHealth, frameName);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                FrameHealthMessage healthMsg = new FrameHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.FrameHealth);
                if (response != null)
                {
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    // A reply naming another frame is discarded: the method returns null and
                    // leaves the request pending. Example: asking for frame A and receiving a
                    // reply for frame B gives null.
                    if (healthMsg.Name == frameName)
                    {
                        requestedMessage.Remove(reqMsg);
                        publicInterfaceLog.Info(string.Format("GetFrameHealth return {0}.", healthMsg.Name));
                        return healthMsg;
                    }
                }
            }
            publicInterfaceLog.Info("GetFrameHealth return null.");
            return null;
        }

        /// <summary>
        /// Gets the health of a specific transmitter. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>ITransmitterHealth object return null if no response from Server</returns>        
        public ITransmitterHealth GetTransmitterHealth(string transmitterName)
        {
            // Same shape as GetDetectorHealth, waiting on the TransmitterHealth reply type.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetTransmitterHealth, transmitterName);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                TransmitterHealthMessage healthMsg = new TransmitterHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.TransmitterHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);                 
                    publicInterfaceLog.Info(string.Format("GetTransmitterHealth return {0}.", healthMsg.Name));
                    return healthMsg;
                }
            }
            publicInterfaceLog.Info("GetTransmitterHealth return null.");
            return null;
        }

        /// <summary>
        /// Gets the health of a specific Monument. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>IMonumentHealth object return null if no response from Server</returns>        
        public IMonumentHealth GetMonumentHealth(string monumentName)
        {
            // Same shape as GetDetectorHealth, waiting on the MonumentHealth reply type.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetMonumentHealth, monumentName);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                MonumentHealthMessage healthMsg = new MonumentHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.MonumentHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetMonumentHealth return {0}.", healthMsg.Name));
                    return healthMsg;
                }
            }
            publicInterfaceLog.Info("GetMonumentHealth return null.");
            return null;   
        }

        /// <summary>
        /// Returns a list of the health status of all trackable frames.  You should use
        /// this function only after modifications to the iGPS setup.
        /// </summary>
        /// <returns>null if no response from Server</returns>
        public ReadOnlyCollection<IFrameInformation> GetFramesHealth()
        {
            lock (requestedMessage)
            {
                // The request carries an empty argument array instead of a name.
                RequestMessage reqMsg = new RequestMessage(Request.GetFramesHealth, new string[] {});
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                FramesHealthMessage healthMsg = new FramesHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.FramesHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetFramesHealth return {0}.", healthMsg.Frames.Count.ToString()));
                    foreach (IFrameInformation frame in healthMsg.Frames)
                    {
                        // Each frame's position is replaced in place through
                        // GetRelativeFramePosition. The returned collection therefore uses the
                        // same referenceFrames mapping as GetFramePosition.
                        frame.Position = GetRelativeFramePosition(frame.Name, frame.Position);
                    }
                    return healthMsg.Frames;
                }
            }
            publicInterfaceLog.Info("GetFramesHealth return null.");
            return null;
        }

        /// <summary>
        /// Returns a list of the health status of all transmitter.  You should use
        /// this function only after modifications to the iGPS setup.
        /// </summary>
        /// <returns>null if no response from Server</returns>
        public ReadOnlyCollection<ITransmitterHealth> GetTransmittersHealth()
        {
            lock (requestedMessage)
            {
                // Empty argument array as in GetFramesHealth. The returned transmitter entries are
                // not passed through any mapping.
                RequestMessage reqMsg = new RequestMessage(Request.GetTransmittersHealth, new string[] { });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                TransmittersHealthMessage healthMsg = new TransmittersHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.TransmittersHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetTransmittersHealth return {0}.", healthMsg.Transmitters.Count.ToString()));
                    return healthMsg.Transmitters;
                }
            }
            publicInterfaceLog.Info("GetTransmittersHealth return null.");
            return null;
        }

        /// <summary>
        /// Returns a list of the health status of all monuments.  You should use
        /// this function only after modifications to the iGPS setup.
        /// </summary>
        /// <returns>null if no response from Server</returns>
        public ReadOnlyCollection<IMonumentHealth> GetMonumentsHealth()
        {
            lock (requestedMessage)
            {
                // Empty argument array. The monument collection is returned as deserialized.
                RequestMessage reqMsg = new RequestMessage(Request.GetMonumentsHealth, new string[] { });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                MonumentsHealthMessage healthMsg = new MonumentsHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.MonumentsHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetMonumentsHealth return {0}.", healthMsg.Monuments.Count.ToString()));
                    return healthMsg.Monuments;
                }
            }
            publicInterfaceLog.Info("GetMonumentsHealth return null.");
            return null;
        }

        /// <summary>
        /// Returns  all network health for iGPS. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>null if no response from Server</returns>
        public IGpsNetworkHealth GetIGpsNetworkHealth()
        {
            // Returns the deserialized message itself as the network health object, and the log
            // line counts its frames.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetGpsNetworkHealth, new string[] { });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                GpsNetworkHealthMessage healthMsg = new GpsNetworkHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.GpsNetworkHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetIGpsNetworkHealth return {0} frames.", healthMsg.Frames.Count.ToString()));
                    return healthMsg;
                }
            }
            publicInterfaceLog.Info("GetIGpsNetworkHealth return null.");
            return null;
        }

        /// <summary>
        /// Gets the health of a specific detector. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>ITransmitterPairsHealth object return null if no response from Server</returns>
        public ITransmitterPairsHealth GetDetectorTransmittersHealth(string detectorName)
        {
            // The detector and monument variants, single and plural, all wait on the
            // TransmitterPairsHealth reply type. The request lock keeps any two of them from
            // waiting at the same time.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetDetectorTransmittersHealth, detectorName);
                requestedMessage.Add(reqMsg);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                TransmitterPairsHealthMessage healthMsg = new TransmitterPairsHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.TransmitterPairsHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetDetectorTransmittersHealth return {0}.", healthMsg.Name));
                    return healthMsg;
                }
            }
            publicInterfaceLog.Info("GetDetectorTransmittersHealth return null.");
            return null;
        }

        /// <summary>
        /// Gets the health of all of the detectors and their associated transmitters. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>ReadOnlyCollection of ITransmitterPairsHealth, null if no response from Server</returns>
        public ReadOnlyCollection<ITransmitterPairsHealth> GetDetectorsTransmittersHealth()
        {
            // The reply is read as a DetectorsTransmittersHealthMessage, and only its Detectors
            // collection is returned.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetDetectorsTransmittersHealth, new string[] { });
                requestedMessage.Add(reqMsg);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                DetectorsTransmittersHealthMessage healthMsg = new DetectorsTransmittersHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.TransmitterPairsHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetDetectorsTransmittersHealth return detector number:{0}.", healthMsg.Detectors.Count.ToString()));
                    return healthMsg.Detectors;
                }
            }
            publicInterfaceLog.Info("GetDetectorsTransmittersHealth return null.");
            return null;
        }

        /// <summary>
        /// Gets the health of a specific Monument and its associated transmitters. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>ITransmitterPairsHealth object return null if no response from Server</returns>        
        public ITransmitterPairsHealth GetMonumentTransmittersHealth(string monumentName)
        {
            // Same flow as GetDetectorTransmittersHealth, sending the monument's name.
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetMonumentTransmittersHealth, monumentName);
                requestedMessage.Add(reqMsg);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                TransmitterPairsHealthMessage healthMsg = new TransmitterPairsHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.TransmitterPairsHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetMonumentTransmittersHealth return detector number:{0}.", healthMsg.Name));
                    return healthMsg;
                }
            }
            publicInterfaceLog.Info("GetMonumentTransmittersHealth return null.");
            return null;
        }
        /// <summary>
        /// Gets the health of all of the monuments and their associated transmitters. You should use
        /// this function only after modifications to the iGPS setup. 
        /// </summary>
        /// <returns>ReadOnlyCollection of ITransmitterPairsHealth, null if no response from Server</returns>
        public ReadOnlyCollection<ITransmitterPairsHealth> GetMonumentsTransmittersHealth()
        {
            lock (requestedMessage)
            {
                // The reply is read into the same message type as in
                // GetDetectorsTransmittersHealth, and only its Detectors collection is returned.
                RequestMessage reqMsg = new RequestMessage(Request.GetMonumentsTransmittersHealth, new string[] { });
                requestedMessage.Add(reqMsg);
                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                DetectorsTransmittersHealthMessage healthMsg = new DetectorsTransmittersHealthMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.TransmitterPairsHealth);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetMonumentsTransmittersHealth return detector number:{0}.", healthMsg.Detectors.Count.ToString()));
                    return healthMsg.Detectors;
                }
            }
            publicInterfaceLog.Info("GetMonumentsTransmittersHealth return null.");
            return null;
        }

        /// <summary>
        /// Returns complete status of Metrology systems.
        /// </summary>
        /// <returns>null if no response from Server</returns>
        public IMetrologyDeviceStatus GetCompleteStatusData()
        {
            lock (requestedMessage)
            {
                // The reply type comes from iGPSSurveyorRunningAPIMessageCode rather than
                // MessageTypes. Only the StatusData part of the reply is returned.
                RequestMessage reqMsg = new RequestMessage(Request.CompleteStatusData);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                MetrologyStatusDataAllMessage healthMsg = new MetrologyStatusDataAllMessage();
                StreamMessage response = GetServerResponse((ushort)iGPSSurveyorRunningAPIMessageCode.MetrologyAllStatusData);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetCompleteStatusData return detector number:{0}.", healthMsg.StatusData.Detectors.Count.ToString()));
                    return healthMsg.StatusData;
                }
            }
            publicInterfaceLog.Info("GetCompleteStatusData return null.");
            return null;
        }
        /// <summary>
        /// Returns basic status of Quarry Surveyor system.
        /// </summary>
        /// <returns>null if no response from Server</returns>
        public IQuarrySurveyorStatusMessage QuarrySurveyorStatus()
        {
            lock (requestedMessage)
            {
                // Returns the deserialized reply itself, and the log line records its
                // SurveyorStatus.
                RequestMessage reqMsg = new RequestMessage(Request.QuarrySurveyorStatus);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                QuarrySurveyorStatusMessage healthMsg = new QuarrySurveyorStatusMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.QuarrySurveyoStatusMsg);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("QuarrySurveyorStatus return SurveyorStatus:{0}.", healthMsg.SurveyorStatus.ToString()));
                    return healthMsg;
                }
            }
            publicInterfaceLog.Info("QuarrySurveyorStatus return null.");
            return null;
        }
        /// <summary>
        /// Returns list of Reference Frame for then requested gps/hybrid frame.
        /// </summary>
        public ReadOnlyCollection<string> GetFrameByDescriptionID(string frameName)
        {
            lock (requestedMessage)
            {
                // Sends the frame name and returns the Frames collection of the reply, or null on
                // a timeout.
                RequestMessage reqMsg = new RequestMessage(Request.GetFrameByDescriptionID, frameName);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                GetFrameByDescriptionIDMessage refFramesMsg = new GetFrameByDescriptionIDMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.GetFrameByDescriptionID);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    refFramesMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetFrameByDescriptionID return Frames number:{0}.", refFramesMsg.Frames.Count.ToString()));
                    return refFramesMsg.Frames;
                }
            }
            publicInterfaceLog.Info("GetFrameByDescriptionID return null.");
            return null;
        }

        /// <summary>
        /// Returns the list of existing frame which have calibrated rays according to a threshold.
        /// </summary>        
        public IBundlePointsStatus GetBundlePointsStatus()
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetBundlePointsStatus);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                BundlePointsStatusMessage bundlePointsStatus = new BundlePointsStatusMessage();
                // The reply type is taken from iGPSSurveyorRunningAPIMessageCode. Neither result
                // is logged.
                StreamMessage response = GetServerResponse((ushort)iGPSSurveyorRunningAPIMessageCode.MetrologyBundlePointsStatus);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    bundlePointsStatus.Deserialize(response.DataAsArray(), ref messageIndex);
                    return bundlePointsStatus;
                }
            }
            return null;
        }

        /// <summary>
        /// gets the status of type Bundle.
        /// </summary>
        public IBundleStatus GetBundleStatus()
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.GetBundleStatus);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                BundleStatusMessage bundleStatus = new BundleStatusMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.BundleStatusMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    bundleStatus.Deserialize(response.DataAsArray(), ref messageIndex);
                    return bundleStatus;
                }
            }
            return null;
        }
        /// <summary>
        /// start collecting data for Bundle.
        /// <param name="alltransmitter">true for work with all transmitters.</param>
        /// </summary>
        public IStartBundle StartBundle(bool alltransmitter)
        {
            lock (requestedMessage)
            {
                // The flag travels as the string true or false, the request's only argument.
                RequestMessage reqMsg = new RequestMessage(Request.StartBundle, new string[]{alltransmitter ? "true" : "false"});
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                StartBundleMessage startBundle = new StartBundleMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.StartBundleMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    startBundle.Deserialize(response.DataAsArray(), ref messageIndex);
                    return startBundle;
                }
            }
            return null;
        }

        /// <summary>
        /// reset Bundle data collected and go back to setup.
        /// </summary>
        public IResetBundle ResetBundle()
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.ResetBundle);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                ResetBundleMessage resetBundle = new ResetBundleMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.ResetBundleMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    resetBundle.Deserialize(response.DataAsArray(), ref messageIndex);
                    return resetBundle;
                }
            }
            return null;
        }

        /// <summary>
        /// start collecting data for Bundle.
        /// </summary>
        public IStartCollectingData StartCollectingData(int MeasurementID)
        {
            lock (requestedMessage)
            {
                // The measurement ID is sent as its decimal string. For example, 42 becomes the
                // single argument 42.
                RequestMessage reqMsg = new RequestMessage(Request.StartCollectingData, new string[]{MeasurementID.ToString()});
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                StartCollectingDataMessage startCollectingData = new StartCollectingDataMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.StartCollectingDataMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    startCollectingData.Deserialize(response.DataAsArray(), ref messageIndex);
                    return startCollectingData;
                }
            }
            return null;
        }

        /// <summary>
        /// Stop collecting data for Bundle.
        /// </summary>
        public IStopCollectingData StopCollectingData()
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.StopCollectingData);
                // Takes no arguments and returns the deserialized reply, or null on a timeout.
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                StopCollectingDataMessage stopCollectingData = new StopCollectingDataMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.StopCollectingDataMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    stopCollectingData.Deserialize(response.DataAsArray(), ref messageIndex);
                    return stopCollectingData;
                }
            }
            return null;
        }

        /// <summary>
        /// Add a Measurement point using Measurement ID.
        /// </summary>
        /// <param name="MeasurementID">int.</param> 
        public IAddMeasurementPoint AddMeasurementPoint(string framename, int MeasurementID)
        {
            lock (requestedMessage)
            {
                // Arguments go in the order measurement ID, then frame name. For example, frame F1
                // with ID 7 sends 7 and then F1.
                RequestMessage reqMsg = new RequestMessage(Request.AddMeasurementPoint, new string[] { MeasurementID.ToString(), framename });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                AddMeasurementPointMessage addMeasurementPoint = new AddMeasurementPointMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.AddMeasurementPointMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    addMeasurementPoint.Deserialize(response.DataAsArray(), ref messageIndex);
                    return addMeasurementPoint;
                }
            }
            return null;
        }

        /// <summary>
        /// remove a Measurement point by the Measurement ID shown in the GUI control in the first column.
        /// </summary>
        /// <param name="measurementID">int.</param>
        public ISuccessOrFailure RemoveMeasurementByMeasurementID(string framename, int measurementID)
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.RemoveMeasurementByMeasurementID, new string[] { measurementID.ToString(), framename });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                SuccessOrFailureMessage removeMeasurementByMeasurementID = new SuccessOrFailureMessage();
                // Several commands here wait on the SuccessOrFailure reply type: both measurement
                // removals, AddDefaultCoordRefForAllTransmitters, SetServerSetting,
                // SetCurrentThreshold and SetiProbeLED. Their replies can be told apart only by
                // the order in which they arrive.
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SuccessOrFailureMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    removeMeasurementByMeasurementID.Deserialize(response.DataAsArray(), ref messageIndex);
                    return removeMeasurementByMeasurementID;
                }
            }
            return null;
        }

        /// <summary>
        /// remove a Measurement point by the index shown in the GUI control in the first columntool size.
        /// </summary>
        public ISuccessOrFailure RemoveMeasurementByIndex(string framename, int indexToRemove)
        {
            lock (requestedMessage)
            {
                // Same order as the ID-based removal: index first, then frame name.
                RequestMessage reqMsg = new RequestMessage(Request.RemoveMeasurementByIndex, new string[] { indexToRemove.ToString(), framename });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                SuccessOrFailureMessage removeMeasurementByIndex = new SuccessOrFailureMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SuccessOrFailureMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    removeMeasurementByIndex.Deserialize(response.DataAsArray(), ref messageIndex);
                    return removeMeasurementByIndex;
                }
            }
            return null;
        }

        /// <summary>
        /// add default coord. ref. = tools system for latest device collected. if alltxs,then for all transmitters.
        /// </summary>
        public ISuccessOrFailure AddDefaultCoordRefForAllTransmitters()
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.AddDefaultCoordRefForAllTransmitters);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                SuccessOrFailureMessage addDefaultCoordRefForAllTransmitter = new SuccessOrFailureMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SuccessOrFailureMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    addDefaultCoordRefForAllTransmitter.Deserialize(response.DataAsArray(), ref messageIndex);
                    return addDefaultCoordRefForAllTransmitter;
                }
            }
            return null;
        }
        /// <summary>
        /// set the transmitter to a tool size.
        /// </summary>
        public ISetBundleFrameReference SetBundleFrameReference(string framename, int MeasurementID)
        {
            lock (requestedMessage)
            {
                // Uses the same request code as the single-argument overload. The two are told
                // apart by the argument list: ID and frame name here, only the name there.
                RequestMessage reqMsg = new RequestMessage(Request.SetBundleFrameReference, new string[] { MeasurementID.ToString(), framename });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                SetBundleFrameReferenceMessage setBundleFrameReference = new SetBundleFrameReferenceMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SetBundleFrameReferenceMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    setBundleFrameReference.Deserialize(response.DataAsArray(), ref messageIndex);
                    return setBundleFrameReference;
                }
            }
            return null;
        }

        /// <summary>
        /// set the transmitter to a tool size.
        /// </summary>
        public ISetBundleFrameReference SetBundleFrameReference(string TxName)
        {
            lock (requestedMessage)
            {
                // Sends only the name, as a one-element argument array.
                RequestMessage reqMsg = new RequestMessage(Request.SetBundleFrameReference, new string[] { TxName });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                SetBundleFrameReferenceMessage setBundleFrameReference = new SetBundleFrameReferenceMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SetBundleFrameReferenceMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    setBundleFrameReference.Deserialize(response.DataAsArray(), ref messageIndex);
                    return setBundleFrameReference;
                }
            }
            return null;
        }

        public string LoadBundledData()
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.LoadBundleData, new string[] { "" });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                // The reply payload is a single serialized string and is returned as it is. An
                // empty string is also what a timeout returns.
                StreamMessage response = GetServerResponse((ushort)MessageTypes.LoadBundledDataMessage);

                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    return ObjectSerializer.DeserializeString(response.DataAsArray(), ref messageIndex);
                }
            }
            return "";
        }

        public string SaveBundledData()
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.SaveBundleData, new string[] { "" });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                // Same flow as LoadBundledData: the reply's string is returned, or an empty string
                // after a timeout.
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SaveBundledDataMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    return ObjectSerializer.DeserializeString(response.DataAsArray(), ref messageIndex);
                }
            }
            return "";
        }

        public bool SetServerSetting(string ownerName, string settingName, string newValue)
        {
            // Starts false, so a timeout returns false without reaching the reply's Ret flag.
            bool ret = false;
            lock (requestedMessage)
            {
                // Three string arguments, in the order owner, setting name, new value.
                RequestMessage reqMsg = new RequestMessage(Request.SetServerSetting, new string[] { ownerName, settingName, newValue });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                SuccessOrFailureMessage messageRet = new SuccessOrFailureMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SuccessOrFailureMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    messageRet.Deserialize(response.DataAsArray(), ref messageIndex);
                    ret = messageRet.Ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds a monument to the target list of monuments
        /// </summary>
        /// <param name="MonumentName">Monument name.</param> 
        /// <param name="pos">estimated position.</param>
        public IAddMonument AddMonument(string MonumentName, Transform pos)
        {
            lock (requestedMessage)
            {
                // The monument name is followed by six strings in the order Tx, Ty, Tz, Rx, Ry,
                // Rz, each produced by the value's ToString.
                RequestMessage reqMsg = new RequestMessage(Request.AddMonument, new string[] {MonumentName, pos.Tx.ToString(),
                                                                                              pos.Ty.ToString(),pos.Tz.ToString(),
                                                                                              pos.Rx.ToString(),pos.Ry.ToString(),pos.Rz.ToString()});
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                AddMonumentMessage addMonument = new AddMonumentMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.AddMonumentMessageRet);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    addMonument.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("AddMonument return [{0}].", addMonument.Ret.ToString()));
                    return addMonument;
                }
            }
            publicInterfaceLog.Info("AddMonument return null.");
            return null;
        }
        /// <summary>
        /// Removes a monument to the target list of monuments
        /// </summary>
        /// <param name="MonumentName">Monument name.</param> 
        public IRemoveMonument RemoveMonument(string MonumentName)
        {
            lock (requestedMessage)
            {
                // Sends the monument name alone and returns the deserialized reply, whose Ret flag
                // is logged.
                RequestMessage reqMsg = new RequestMessage(Request.RemoveMonument, new string[] { MonumentName });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                RemoveMonumentMessage removeMonument = new RemoveMonumentMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.RemoveMonumentMessageRet);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    removeMonument.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("RemoveMonument return [{0}].", removeMonument.Ret.ToString()));
                    return removeMonument;
                }
            }
            publicInterfaceLog.Info("RemoveMonument return null.");
            return null;
        }
        /// <summary>
        /// Starts iGPS Surveyor.
        /// </summary>
        public IStartMetrologyServer StartMetrologyServer()
        {
            lock (requestedMessage)
            {
                // Takes no arguments. The reply's Ret flag is logged before the reply is returned.
                RequestMessage reqMsg = new RequestMessage(Request.StartMetrologyServer);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                StartMetrologyServerMessage startSurveyor = new StartMetrologyServerMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.StartMetrologyServerRet);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    startSurveyor.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("StartMetrologyServer return [{0}].", startSurveyor.Ret.ToString()));
                    return startSurveyor;
                }
            }
            publicInterfaceLog.Info("StartMetrologyServer return null.");
            return null;
        }

        /// <summary>
        /// Stops iGPS Surveyor.
        /// </summary>
        public IStopMetrologyServer StopMetrologyServer()
        {
            lock (requestedMessage)
            {
                // Mirrors StartMetrologyServer with its own request and reply codes.
                RequestMessage reqMsg = new RequestMessage(Request.StopMetrologyServer);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                StopMetrologyServerMessage stopSurveyor = new StopMetrologyServerMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.StopMetrologyServerRet);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    stopSurveyor.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("StopMetrologyServer return [{0}].", stopSurveyor.Ret.ToString()));
                    return stopSurveyor;
                }
            }
            publicInterfaceLog.Info("StopMetrologyServer return null.");
            return null;
        }
        /// <summary>
        /// Gets the complete setup data.
        /// </summary>
        /// <returns>null if no response from Server</returns>
        public IMetrologySetupData CompleteSetupData()
        {
            lock (requestedMessage)
            {
                RequestMessage reqMsg = new RequestMessage(Request.CompleteSetupData);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                CompleteSetupDataMessage healthMsg = new CompleteSetupDataMessage();
                // Returns only the SetupData part of the reply, and the log line reports its
                // transmitter count.
                StreamMessage response = GetServerResponse((ushort)MessageTypes.CompleteSetupDataMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("CompleteSetupData return [{0}].", healthMsg.SetupData.Transmitters.Count.ToString()));
                    return healthMsg.SetupData;
                }
            }
            publicInterfaceLog.Info("CompleteSetupData return null.");
            return null;
        }

        /// <summary>
        /// Uploads the setup data to the server.
        /// </summary>
        /// <returns>Always null.</returns>
        public IMetrologySetupData UploadSetupData(MetrologySetupData setupData, bool restartsurveyor)
        {
            // Sends without waiting: the request is neither added to the pending list nor answered
            // through GetServerResponse, and null is returned in every case. The lock is still
            // held, so the send does not interleave with a request waiting for its reply.
            lock (requestedMessage)
            {
                string restart = string.Empty;
                // The restart choice travels as Y or N, and the serialized setup data is passed to
                // RequestMessage as a separate payload.
                if (restartsurveyor)
                {
                    restart = "Y";
                }
                else 
                {
                    restart = "N";
                }
                RequestMessage reqMsg = new RequestMessage(Request.UploadSetupData,new string[] {restart},setupData.Serialize());

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);
            }
            return null;
        }
        /// <summary>
        /// Returns a list of threshold per theta pair for all or out of spec theta pair status
        /// </summary>
        public ReadOnlyCollection<ThetaPairStatus> GetThetaPairStatus()
        {
            lock (requestedMessage)
            {
                // Takes no arguments and returns the Status collection of the reply.
                RequestMessage reqMsg = new RequestMessage(Request.ThetaPairStatus);
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                ThetaPairStatusMessage healthMsg = new ThetaPairStatusMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.ThetaPairStatusMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetThetaPairStatus return [{0}].", healthMsg.Status.Count.ToString()));
                    return healthMsg.Status;
                }
            }
            publicInterfaceLog.Info("GetThetaPairStatus return null.");
            return null;
        }
        /// <summary>
        /// Gets the new collected data for the Requested ID.
        /// </summary>
        public ReadOnlyCollection<ThetaPairStatusData> GetThetaPairStatusData(int requestID)
        {
            lock (requestedMessage)
            {
                // The request ID is sent as its decimal string, the request's only argument.
                RequestMessage reqMsg = new RequestMessage(Request.ThetaPairStatusData,new string[] { requestID.ToString()});
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                ThetaPairStatusDataMessage healthMsg = new ThetaPairStatusDataMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.ThetaPairStatusDataMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("GetThetaPairStatusData return [{0}].", healthMsg.StatusData.Count.ToString()));
                    return healthMsg.StatusData;
                }
            }
            publicInterfaceLog.Info("GetThetaPairStatusData return null.");
            return null;
        }

        /// <summary>
        /// Set the current Threshold.
        /// </summary>
        public bool SetCurrentThreshold(int threshold)
        {
            lock (requestedMessage)
            {
                // Returns the reply's Ret flag, or false on a timeout.
                RequestMessage reqMsg = new RequestMessage(Request.SetCurrentThreshold,new string[] {threshold.ToString()});
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                SetCurrentThresholdMessage healthMsg = new SetCurrentThresholdMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SuccessOrFailureMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("SetCurrentThreshold return [{0}].", healthMsg.Ret.ToString()));
                    return healthMsg.Ret;
                }
            }
            publicInterfaceLog.Info("SetCurrentThreshold return false.");
            return false;
        }

        /// <summary>
        /// Set the iProbe LED on.
        /// </summary>
        public bool SetiProbeLED(string frameName, int millisecondsOn)
        {
            lock (requestedMessage)
            {
                // Frame name first, then the on time in milliseconds as a decimal string. For
                // example, frame P1 with 500 sends P1 and then 500.
                RequestMessage reqMsg = new RequestMessage(Request.SetiProbeLED, new string[] { frameName, millisecondsOn.ToString() });
                requestedMessage.Add(reqMsg);

                StreamMessage msg = new StreamMessage(RequestMessage.TypeId, reqMsg.Serialize());
                tcpConnection.Send(msg);

                SuccessOrFailureMessage healthMsg = new SuccessOrFailureMessage();
                StreamMessage response = GetServerResponse((ushort)MessageTypes.SuccessOrFailureMessage);
                if (response != null)
                {
                    requestedMessage.Remove(reqMsg);
                    int messageIndex = 0;
                    healthMsg.Deserialize(response.DataAsArray(), ref messageIndex);
                    publicInterfaceLog.Info(string.Format("SetiProbeLED returned [{0}].", healthMsg.Ret.ToString()));
                    return healthMsg.Ret;
                }
            }
            publicInterfaceLog.Info("SetiProbeLED returned false.");
            return false;
        }

        /// <summary>
        /// Gets a copy of the requests that have not been answered yet.
        /// </summary>
        public List<RequestMessage> LostRequestedMessage
        {
            // Returns a snapshot taken under the request lock, so it waits for a request in
            // flight. Later changes to the pending list do not affect the copy.
            get { lock (requestedMessage) { return new List<RequestMessage>(requestedMessage); } }
        }

        /// <summary>
        /// Empties the pending list under the request lock, so it waits for any request in flight
        /// to finish. Only requests already recorded are removed.
        /// </summary>
        public void ResetLostRequestedMessage()
        {
            lock (requestedMessage)
            {
                requestedMessage.Clear();
            }
        }

        /// <summary>
        /// Called by GetFramesHealth. It passes the position through the frame's manager when a
        /// mapping exists and otherwise returns it unchanged, including when it is null.
        /// </summary>
        private Transform GetRelativeFramePosition(string frameName, Transform position)
        {
            if (referenceFrames.ContainsKey(frameName))
            {
                return referenceFrames[frameName].GetReferencedFrame(position);
            }
            else
            {
                return position;
            }
        }
    }
}
