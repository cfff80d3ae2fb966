/*
 * Exposes a single read-only boolean result named Ret.
 */
using Ralronix.Core.Communication;



namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IStopMetrologyServer
    {
        bool Ret { get; }
    }
}
