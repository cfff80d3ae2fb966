/*
 * Reports a single started flag as message type 513. The flag is encoded with ObjectSerializer.
 * Deserialize reads it back from the shared index and advances that index so any following fields
 * line up.
 */
using System;
using System.Collections.Generic;

using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class SurveyorRunningStatusMessage : ISerializableMessage
    {
        public const ushort TypeId = 513;
        
        private bool _started;

        public SurveyorRunningStatusMessage()
        {
            // Starts false, so an instance that is never filled in reports not started.
            _started = false;
        }

        public SurveyorRunningStatusMessage(bool started)
        {
            _started = started;
        }

        #region ISerializableMessage Members

        public ushort Type
        {
            get { return TypeId; }
        }

        public bool Started
        {
            get { return _started; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(_started));
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            _started = ObjectSerializer.DeserializeBoolean(data, ref index);
        }

        #endregion
    }
}
