/*
 * Checks SQLServiceList against a services file: which services make an instance and how it is
 * named, which kind each service gets, that MSDTC, SSIS and SQL Browser appear under every
 * instance while unknown services appear under none, and that InstanceList is null when no SQL
 * Server service exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NUnit.Framework;
using SQL2005_Service_Manager;

namespace Tests
{
    /// <summary>
    /// The rules of SQLServiceList that the tray program's lists rest on.
    /// </summary>
    [TestFixture]
    public class SQLServiceListTests
    {
        /// <summary>
        /// Every instance name begins with the machine name, read here the same way SQLServiceList
        /// reads it.
        /// </summary>
        static readonly string Machine = Environment.MachineName;

        static string[] Rows(DataTable table)
        {
            List<string> rows = new List<string>();
            foreach (DataRow row in table.Rows)
            {
                // ServiceName and DisplayName joined by a space, for example "MSDTC MSDTC".
                rows.Add(row["ServiceName"] + " " + row["DisplayName"]);
            }

            return rows.ToArray();
        }

        [Test]
        public void InstancesAndKindsOfDefaultAndNamedInstances()
        {
            // Names come in mixed case to show kinds match without regard to case; Spooler has no
            // known kind and must appear in no list.
            Harness.WriteServices(
                "MSSQLSERVER|Running|Auto|True",
                "SQLSERVERAGENT|Stopped|Manual|False",
                "MSFTESQL|Stopped|Manual|False",
                "ReportServer|Stopped|Manual|False",
                "MSSQLServerOLAPService|Stopped|Manual|False",
                "MSSQL$NAMED|Stopped|Manual|True",
                "SQLAgent$NAMED|Stopped|Manual|False",
                "MSSQLFDLauncher$NAMED|Stopped|Manual|False",
                "ReportServer$NAMED|Stopped|Manual|False",
                "MSOLAP$NAMED|Stopped|Manual|False",
                "MSDTC|Running|Auto|False",
                "MsDtsServer100|Stopped|Manual|False",
                "SQLBrowser|Stopped|Manual|False",
                "Spooler|Running|Auto|False");
            SQLServiceList list = new SQLServiceList();
            // Instances follow the file's order: MSSQLSERVER gives the bare machine name, and
            // MSSQL$NAMED gives MACHINE\NAMED from the text after the dollar sign.
            Assert.AreEqual(Machine + "," + Machine + "\\NAMED", list.InstanceList());
            string[] shared = { "MSDTC MSDTC", "MsDtsServer100 SSIS Service", "SQLBrowser SQL Browser" };
            // AreEquivalent ignores order, since rows follow the file rather than the expected
            // list.
            CollectionAssert.AreEquivalent(
                new[] { "MSSQLSERVER SQL Server", "SQLSERVERAGENT SQL Agent", "MSFTESQL Full Text Search", "ReportServer Reporting Services", "MSSQLServerOLAPService Analysis Services" }.Concat(shared),
                Rows(list.Services(Machine)));
            CollectionAssert.AreEquivalent(
                new[] { "MSSQL$NAMED SQL Server", "SQLAgent$NAMED SQL Agent", "MSSQLFDLauncher$NAMED Full Text Search", "ReportServer$NAMED Reporting Services", "MSOLAP$NAMED Analysis Services" }.Concat(shared),
                Rows(list.Services(Machine + "\\NAMED")));
            // Lower case still maps, because ServiceToDisplay upper-cases the name before
            // comparing.
            Assert.AreEqual("SQL Agent", list.ServiceToDisplay("sqlagent$named"));
        }

        [Test]
        public void InstanceListIsNullWithoutSqlServer()
        {
            // MSDTC has a known kind but is not SQL Server, so no instance exists and InstanceList
            // returns null rather than an empty string.
            Harness.WriteServices("MSDTC|Running|Auto|False", "Spooler|Running|Auto|False");
            Assert.IsNull(new SQLServiceList().InstanceList());
        }
    }
}
