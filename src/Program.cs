using System;
using System.Windows.Forms;
using System.ServiceProcess;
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
        private static void WorkSilently()
        {

            WithoutFOrm NewForm = new WithoutFOrm();
            ProgressBar barrechargement = new ProgressBar();
            NewForm.synchroData(false, null);
        }
        private static void ImportSilently()
        {

            WithoutFOrm NewForm = new WithoutFOrm();
            ProgressBar barrechargement = new ProgressBar();
            NewForm.GenerateExport(false);
        }

    }
}
