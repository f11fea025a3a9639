/*
 * Lists this machine's database server services, read from the service controller each time it
 * is asked. An instance is named as MainForm names its default: the default instance (service
 * MSSQLSERVER) is the machine name, a named instance (service MSSQL$NAME) is MACHINE\NAME. Each
 * service is shown by its kind, the name used by the tray's Current Service menu and by
 * OptionForm's list. MSDTC, SSIS and SQL Browser serve the whole machine and are listed under
 * every instance; services of no known kind are not listed.
 */
namespace SQL2005_Service_Manager
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.ServiceProcess;

    /// <summary>
    /// Defines the <see cref="SQLServiceList" />.
    /// </summary>
    public class SQLServiceList
    {
        /// <summary>
        /// The instance names joined by commas, or null when no instance is installed.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        public string InstanceList()
        {
            List<string> names = new List<string>();
            foreach (DataRow row in this.Instances().Rows)
            {
                names.Add(row[0].ToString());
            }

            return (names.Count > 0) ? String.Join(",", names.ToArray()) : null;
        }

        /// <summary>
        /// A row for each instance, with the column InstanceName.
        /// </summary>
        /// <returns>The <see cref="DataTable"/>.</returns>
        public DataTable Instances()
        {
            DataTable table = new DataTable("Instances");
            table.Columns.Add("InstanceName", typeof(string));
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                if (this.ServiceToDisplay(sc.ServiceName) == "SQL Server")
                {
                    table.Rows.Add(this.InstanceOf(sc.ServiceName));
                }
            }

            return table;
        }

        /// <summary>
        /// A row for each service of the instance, with the columns InstanceName, ServiceName and
        /// DisplayName, the service's kind.
        /// </summary>
        /// <param name="instance">The instance<see cref="string"/>.</param>
        /// <returns>The <see cref="DataTable"/>.</returns>
        public DataTable Services(string instance)
        {
            DataTable table = new DataTable("Services");
            table.Columns.Add("InstanceName", typeof(string));
            table.Columns.Add("ServiceName", typeof(string));
            table.Columns.Add("DisplayName", typeof(string));
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                string kind = this.ServiceToDisplay(sc.ServiceName);
                if (kind == null)
                {
                    continue;
                }

                if (kind == "MSDTC" || kind == "SSIS Service" || kind == "SQL Browser" || String.Equals(this.InstanceOf(sc.ServiceName), instance, StringComparison.OrdinalIgnoreCase))
                {
                    table.Rows.Add(instance, sc.ServiceName, kind);
                }
            }

            return table;
        }

        /// <summary>
        /// The kind of a service, by its name, or null for a service of no known kind.
        /// </summary>
        /// <param name="serviceName">The serviceName<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        public string ServiceToDisplay(string serviceName)
        {
            string ser = serviceName.ToUpper();
            if (ser == "MSSQLSERVER" || ser.StartsWith("MSSQL$"))
            {
                return "SQL Server";
            }

            if (ser == "SQLSERVERAGENT" || ser.StartsWith("SQLAGENT$"))
            {
                return "SQL Agent";
            }

            if (ser == "MSFTESQL" || ser.StartsWith("MSFTESQL$") || ser == "MSSEARCH" || ser == "MSSQLFDLAUNCHER" || ser.StartsWith("MSSQLFDLAUNCHER$"))
            {
                return "Full Text Search";
            }

            if (ser == "REPORTSERVER" || ser.StartsWith("REPORTSERVER$"))
            {
                return "Reporting Services";
            }

            if (ser == "MSSQLSERVEROLAPSERVICE" || ser.StartsWith("MSOLAP$"))
            {
                return "Analysis Services";
            }

            if (ser == "MSDTC")
            {
                return "MSDTC";
            }

            if (ser.StartsWith("MSDTSSERVER"))
            {
                return "SSIS Service";
            }

            if (ser == "SQLBROWSER")
            {
                return "SQL Browser";
            }

            return null;
        }

        /// <summary>
        /// The instance a service belongs to: MACHINE\NAME for a name ending in $NAME, else the
        /// machine name, which names the default instance.
        /// </summary>
        /// <param name="serviceName">The serviceName<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string InstanceOf(string serviceName)
        {
            int dollar = serviceName.IndexOf('$');
            if (dollar < 0)
            {
                return Environment.MachineName;
            }

            return Environment.MachineName + "\\" + serviceName.Substring(dollar + 1);
        }
    }
}
