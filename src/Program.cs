using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Threading.Tasks;
using PelvaRix;

namespace PelvaRix
{
    /// <summary>
    /// Point d'entrée principal de l'application.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            // With no arguments the window opens. Otherwise only the first argument is read, and
            // an unrecognised value ends the process without doing anything.
            if (args.Length == 0)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FormPrincipal());
            }
            else
            {
                if (args[0] == "/service")
                {
                    ServiceBase[] ServicesToRun;
                    // ServiceBase.Run hands the process to the service control manager and blocks
                    // until the service stops.
                    ServicesToRun = new ServiceBase[] { new UpdatePelvaRix() };
                    ServiceBase.Run(ServicesToRun);

                }
                else if(args[0] == "/silentimport")
                {
                    ImportSilently();
                }
                else if (args[0] == "/silent")
                {

 
                        WorkSilently();
        
                }
            }



        }
        // Both silent modes wait for their task to end, so the process exits once the work is done.
        private static void WorkSilently()
        {

            WithoutFOrm synchro = new WithoutFOrm();
            Task.Run(() => synchro.synchroData(false, null)).Wait();
        }
        private static void ImportSilently()
        {

            WithoutFOrm synchro = new WithoutFOrm();
            Task.Run(() => synchro.GenerateExport(false)).Wait();
        }

    }
}
