/*
 * Entry point that hands one SQLServiceManager instance to the Service Control Manager to run.
 */
using System.ServiceProcess;

namespace SQLServiceManager
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] servicesToRun = new ServiceBase[] 
			{ 
				new SQLServiceManager() 
			};
            ServiceBase.Run(servicesToRun);
        }
    }
}
