using System;

namespace Ralronix.IST.iGPS.PublicInterface
{
    /// <summary>
    /// Delegate to execute when a bundle of measurements finishes
    /// </summary>
    public delegate void BundleFinishedDelegate(string status);    
}
