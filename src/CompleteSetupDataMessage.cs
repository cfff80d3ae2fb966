/*
 * Wraps a metrology setup object as message type 300 and hands both serialization directions to
 * that object. Both methods cast the held interface to the concrete MetrologySetupData. The object
 * passed to the second constructor must therefore be that class or derive from it, or the cast
 * throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using Ralronix.MetrologyData.SetupData;
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public class CompleteSetupDataMessage : ISerializableMessage, ICompleteSetupData
    {
        private IMetrologySetupData _setupData;
        public const ushort TypeId = 300;

        public ushort Type
        {
            get { return TypeId; }
        }
        public CompleteSetupDataMessage()
        {
            this._setupData = new MetrologySetupData();
        }
        public CompleteSetupDataMessage(IMetrologySetupData mData)
        {
            this._setupData = mData;
        }
        public IMetrologySetupData SetupData 
        {
            get { return _setupData; }
        }
        public byte[] Serialize()
        {
            return ((MetrologySetupData)_setupData).Serialize();
        }
        public void Deserialize(byte[] data, ref int index)
        {
            ((MetrologySetupData)_setupData).Deserialize(data, ref index);
        }

    }
}
