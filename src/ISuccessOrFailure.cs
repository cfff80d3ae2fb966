/*
 * Exposes a single read-only boolean result named Ret.
 */
namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface ISuccessOrFailure
    {
        bool Ret { get; }
    }
}
