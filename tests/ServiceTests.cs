/*
 * Drives the service through its IPC endpoint and checks each action's effect on the services
 * file. SetUp writes a fresh file and starts the service before every test, and TearDown stops it
 * after. Each Call returns null on success or the exception the service reports, and Harness.Line
 * reads back a service's line to show which of Status and StartMode changed and which stayed.
 */
using System;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// The service of 002 (jobs S1 to S3), started as mono-service starts it and used over IPC.
    /// </summary>
    [TestFixture]
    public class ServiceTests
    {
        [SetUp]
        public void SetUp()
        {
            // SQLEXPRESS is Disabled to test a refusal, SQLSERVERAGENT cannot pause, and Spooler
            // has no known kind.
            Harness.WriteServices(
                "MSSQLSERVER|Running|Auto|True",
                "MSSQL$SQLEXPRESS|Stopped|Disabled|False",
                "SQLSERVERAGENT|Stopped|Manual|False",
                "Spooler|Running|Auto|False");
            Harness.StartService();
        }

        [TearDown]
        public void TearDown()
        {
            Harness.StopService();
        }

        [Test]
        public void S1_StopClosesTheEndpoint()
        {
            Assert.IsNull(Harness.Call("ServiceAction", "MSSQLSERVER", "STOP"));
            // After OnStop the endpoint must refuse calls, while the file keeps the Stopped state
            // the earlier call wrote.
            Harness.StopService();
            Assert.Catch(delegate { Harness.Call("ServiceAction", "MSSQLSERVER", "START"); });
            Assert.AreEqual("MSSQLSERVER|Stopped|Auto|True", Harness.Line("MSSQLSERVER"));
            // Started again so that TearDown's StopService has a running service to stop.
            Harness.StartService();
        }

        [Test]
        public void S2_StartPauseAndStop()
        {
            Assert.IsNull(Harness.Call("ServiceAction", "SQLSERVERAGENT", "START"));
            Assert.AreEqual("SQLSERVERAGENT|Running|Manual|False", Harness.Line("SQLSERVERAGENT"));
            // MSSQLSERVER's last field is True, so it can pause.
            Assert.IsNull(Harness.Call("ServiceAction", "MSSQLSERVER", "PAUSE"));
            Assert.AreEqual("MSSQLSERVER|Paused|Auto|True", Harness.Line("MSSQLSERVER"));
            Assert.IsNull(Harness.Call("ServiceAction", "SQLSERVERAGENT", "STOP"));
            Assert.AreEqual("SQLSERVERAGENT|Stopped|Manual|False", Harness.Line("SQLSERVERAGENT"));
        }

        [Test]
        public void S2_StartContinuesAPausedServiceButStopLeavesIt()
        {
            Harness.Call("ServiceAction", "MSSQLSERVER", "PAUSE");
            // STOP on a paused service is expected to return null yet leave the line Paused.
            Assert.IsNull(Harness.Call("ServiceAction", "MSSQLSERVER", "STOP"));
            Assert.AreEqual("MSSQLSERVER|Paused|Auto|True", Harness.Line("MSSQLSERVER"));
            // START on a paused service is expected to bring it back to Running.
            Assert.IsNull(Harness.Call("ServiceAction", "MSSQLSERVER", "START"));
            Assert.AreEqual("MSSQLSERVER|Running|Auto|True", Harness.Line("MSSQLSERVER"));
        }

        [Test]
        public void S2_PauseLeavesAServiceThatCannotPause()
        {
            Harness.Call("ServiceAction", "SQLSERVERAGENT", "START");
            // SQLSERVERAGENT's last field is False, so PAUSE is expected to return null and change
            // nothing.
            Assert.IsNull(Harness.Call("ServiceAction", "SQLSERVERAGENT", "PAUSE"));
            Assert.AreEqual("SQLSERVERAGENT|Running|Manual|False", Harness.Line("SQLSERVERAGENT"));
        }

        [Test]
        public void S2_DisabledServiceRefusalIsReturned()
        {
            // ServiceController.Start throws InvalidOperationException for a Disabled service; the
            // service hands that exception back as the call's result instead of throwing it.
            Exception ex = Harness.Call("ServiceAction", "MSSQL$SQLEXPRESS", "START");
            Assert.IsInstanceOf<InvalidOperationException>(ex);
            StringAssert.Contains("disabled", ex.Message);
            Assert.AreEqual("MSSQL$SQLEXPRESS|Stopped|Disabled|False", Harness.Line("MSSQL$SQLEXPRESS"));
        }

        [Test]
        public void S2_S3_NameThatCheckServiceRejectsIsLeftAlone()
        {
            // Spooler has no known kind, so both calls are expected to return null and leave its
            // line untouched.
            Assert.IsNull(Harness.Call("ServiceAction", "Spooler", "STOP"));
            Assert.IsNull(Harness.Call("SetServiceStartupType", "Spooler", "Manual"));
            Assert.AreEqual("Spooler|Running|Auto|False", Harness.Line("Spooler"));
        }

        [Test]
        public void S3_SetServiceStartupType()
        {
            // The name matches without regard to case, and WMI's Automatic is written to the file
            // as Auto.
            Assert.IsNull(Harness.Call("SetServiceStartupType", "sqlserveragent", "Automatic"));
            Assert.AreEqual("SQLSERVERAGENT|Stopped|Auto|False", Harness.Line("SQLSERVERAGENT"));
            Assert.IsNull(Harness.Call("SetServiceStartupType", "MSSQLSERVER", "Manual"));
            Assert.AreEqual("MSSQLSERVER|Running|Manual|True", Harness.Line("MSSQLSERVER"));
            // An unknown mode makes ChangeStartMode return 21, which the service is expected to
            // name in its message, with the line left as it was.
            StringAssert.Contains("error 21", Harness.Call("SetServiceStartupType", "MSSQLSERVER", "Sometimes").Message);
            Assert.AreEqual("MSSQLSERVER|Running|Manual|True", Harness.Line("MSSQLSERVER"));
        }
    }
}
