/*
 * Declares a void callback that receives a SurveyorClient and an Exception, named for a lost
 * connection.
 */
using System;

namespace Ralronix.IST.iGPS.PublicInterface
{
    public delegate void SurveyorConnectionLostDelegate(SurveyorClient client, Exception ex);
}
