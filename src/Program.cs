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

            if (args.Length == 0)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FormPrincipal());
            }
            else
            {
                if (args.Length != 0 && args[0].ToString() == "/service")
                {
                    ServiceBase[] ServicesToRun;
                    ServicesToRun = new ServiceBase[] { new UpdatePelvaRix() };
                    ServiceBase.Run(ServicesToRun);

                }
                else if(args.Length != 0 && args[0].ToString() == "/silentimport")
                {
                    ImportSilently();
                }
                else if (args.Length != 0 && args[0].ToString() == "/silent")
                {

 
                        WorkSilently();
        
                }
            }



        }
        // Both silent modes wait for their task to end, run off this thread: the ProgressBar
        // installs a WindowsFormsSynchronizationContext, on which a plain wait never ends.
        private static void WorkSilently()
        {

            WithoutFOrm NewForm = new WithoutFOrm();
            ProgressBar barrechargement = new ProgressBar();
            Task.Run(() => NewForm.synchroData(false, null)).Wait();
        }
        private static void ImportSilently()
        {

            WithoutFOrm NewForm = new WithoutFOrm();
            ProgressBar barrechargement = new ProgressBar();
            Task.Run(() => NewForm.GenerateExport(false)).Wait();
        }

    }
}
