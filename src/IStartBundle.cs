/*
 * Exposes one read-only boolean flag through the Alltransmitter property.
 */
using Ralronix.Core.Communication;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IStartBundle
    {
        bool Alltransmitter { get; }
    }
}
