/*
 * Carries one boolean surveyor status as message type 302, serialized as a single value through
 * ObjectSerializer. The parameterless constructor starts at false, so a blank instance is ready
 * for Deserialize.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Communication;
using Ralronix.MetrologyData.StatusData;
using Ralronix.Common.Mathematics;
namespace Ralronix.IST.iGPS.PublicInterface
{
    public class QuarrySurveyorStatusMessage : ISerializableMessage, IQuarrySurveyorStatusMessage
    {
        private bool _surveyorStatus;
        public const ushort TypeId = 302;

        public ushort Type
        {
            get { return TypeId; }
        }
        public QuarrySurveyorStatusMessage()
        {
            _surveyorStatus = false;
        }
        public QuarrySurveyorStatusMessage(bool status)
        {
            _surveyorStatus = status;
        }
        public bool SurveyorStatus
        {
            get { return _surveyorStatus; }
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte>();
            data.AddRange(ObjectSerializer.Serialize(this._surveyorStatus));
            
            return data.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            // Overwrites the status and advances index past the boolean for whatever reads next.
            this._surveyorStatus = ObjectSerializer.DeserializeBoolean(data, ref index);
        }
    }
}
