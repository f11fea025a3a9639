/*
 * Runs MainForm as the program's message loop on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace SQL2005_Service_Manager
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
