/*
 * Describes a monument by name, Transform position, error value and status, together with the
 * health records of the transmitters it can see.
 */
using Ralronix.Common.Mathematics;
using Ralronix.MetrologyData.StatusData;
using System.Collections.ObjectModel;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public interface IMonumentHealth
    {
        string Name { get; }
        Transform Position { get; }
        double Error { get; }
        MonumentStatus Status { get; }
        ReadOnlyCollection<ITransmitterHealth> VisibleTransmitters { get; }
    }
}
