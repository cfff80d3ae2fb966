/*
 * Declares a void callback that receives a frame name and a device message.
 */
namespace Ralronix.IST.iGPS.PublicInterface
{
    public delegate void iProbeButtonClickDelegate(string frameName, string deviceMessage);
}
