/*
 * Declares a void callback for running status that receives one Boolean named started.
 */
namespace Ralronix.IST.iGPS.PublicInterface
{
    public delegate void SurveyorRunningStatusDelegate(bool started);
}
