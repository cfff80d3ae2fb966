/*
 * Checks that ServerExplore's search finds a StandIn's end point when SURVEYOR_DISCOVERY_ADDRESS
 * is set to the loopback address, running apart from parallel tests.
 */
using System;
using System.Net;
using Ralronix.IST.iGPS.PublicInterface;
using Xunit;

namespace PublicInterface.Tests
{
    /// <summary>
    /// Runs alone, so that no other test's stand-in answers the search.
    /// </summary>
    [CollectionDefinition("Discovery", DisableParallelization = true)]
    public class DiscoveryCollection
    {
    }

    [Collection("Discovery")]
    public class DiscoveryTests
    {
        [Fact]
        public void GetServerListFindsTheStandInWhereTheSettingPoints()
        {
            // The variable is set for the whole process before the StandIn starts, and it stays
            // set after the test.
            Environment.SetEnvironmentVariable("SURVEYOR_DISCOVERY_ADDRESS", "127.0.0.1");
            using (StandIn standIn = new StandIn())
            {
                Assert.Equal(standIn.EndPoint, new ServerExplore().GetServerList());
            }
        }
    }
}
