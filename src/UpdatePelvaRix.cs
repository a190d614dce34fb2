/*
 * Runs as a Windows service that periodically checks for a new release and installs it. On each
 * timer tick it reads the Version and BaseUri text from the update XML at the ServiceUpdateUrl
 * setting. When that version differs from the running assembly's, it downloads a zip into a fresh
 * work folder beside the executable, extracts it, and runs the contained MSI through msiexec
 * quietly, waiting for it to finish. Progress and errors go to the event log rather than to any
 * window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Timers;
using System.Xml;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Net.Http.Headers;
using Ionic.Zip;

namespace PelvaRix
{
    class UpdatePelvaRix : ServiceBase
    {
        private System.ComponentModel.IContainer components;
        private System.Timers.Timer timer = new System.Timers.Timer();

        public UpdatePelvaRix()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {

            _writeToApplicationEventLog("Demarrage du Service PelvaRix", 200, EventLogEntryType.Information);
            timer.Elapsed += new ElapsedEventHandler(OnElapsedTime);

            // The interval is in milliseconds, so 8,640,000 ms is 2.4 hours. The first check runs
            // only after one full interval, not at start-up.
            timer.Interval = 8640000;
            timer.Enabled = true;
        }

        protected override void OnStop()
        {
          
            _writeToApplicationEventLog("Arret du Service interacePelvaRix Update", 123, EventLogEntryType.Information);
      
        }
        private void OnElapsedTime(object source, ElapsedEventArgs e)
        {

            try
            {

                var version = Assembly.GetExecutingAssembly().GetName().Version;
                if (version != null)
                {
                    string VersionInstance = "";
                    string UrlInstance = "";
                    string CurrentElement = "";

                    string VersionActuelle = version.ToString();

                    string RequestUri = Properties.Settings.Default.ServiceUpdateUrl;
                    XmlTextReader reader = new XmlTextReader(RequestUri);


                    // CurrentElement keeps the most recent start tag name, so each text node is
                    // assigned to the element opened last. If Version or BaseUri appears more than
                    // once, the last text wins; if one is missing, its value stays empty.
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element: // The node is an element.

                                CurrentElement = reader.Name;
                                break;

                            case XmlNodeType.Text:


                                if (CurrentElement == "Version")
                                {
                                    VersionInstance = reader.Value;
                                }

                                if (CurrentElement == "BaseUri")
                                {
                                    UrlInstance = reader.Value;
                                }
                                break;

                        }
                    }
                    reader.Close();

                    // A plain string comparison, so any difference, including an older server
                    // version, triggers download and install.
                    if (VersionActuelle != VersionInstance)
                    {
                        _writeToApplicationEventLog("Démarrage du téléchargement : " + UrlInstance, 200, EventLogEntryType.Information );


                        string workdir = "work";
                        string curdir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                        // The path is relative to curdir, so the zip must contain
                        // InstallattionPelvaRix.msi at its top level for extraction to place it in
                        // the work folder.
                        string Msiname = Path.Combine(workdir, "InstallattionPelvaRix.msi");

                        // Recreating the folder lets extraction start empty. If deletion fails,
                        // the error is only logged, the old folder remains, and
                        // ExtractExistingFileAction.Throw then fails on any leftover file, which
                        // ends the tick through the catch below.
                        if (Directory.Exists(curdir + "\\work"))
                        {
                            try
                            {
                                Directory.Delete(curdir + "\\work", true);
                            }
                            catch (System.IO.IOException ez)
                            {
                                _writeToApplicationEventLog("Problème de suppression de répertoire : " + ez.Message, 200, EventLogEntryType.Information);
                            }
                        }
                        Directory.CreateDirectory(curdir + "\\work");

                        string destination = curdir + "\\work\\interfacetimerh.zip";
                        using (var client = new WebClient())
                        {
                            client.DownloadFile(UrlInstance, destination);
                        }

                        if (File.Exists(destination))
                        {

                            // The destination name always ends in .zip, so this check passes
                            // whenever the download produced a file.
                            if (Regex.IsMatch(destination, "\\.zip"))
                            {
                                try
                                {


                                    using (ZipFile zip = ZipFile.Read(destination))
                                    {
                                        zip.ExtractAll(curdir + "\\work", ExtractExistingFileAction.Throw);
                                    }

                                    File.Delete(destination);

                                    _writeToApplicationEventLog("Dézippage fini. ", 200, EventLogEntryType.Information );
                                }
                                catch (Exception ez)
                                {

                                    _writeToApplicationEventLog("Erreur de dézip. " + ez.Message, 200, EventLogEntryType.Information);
                                    return;
                                }
                              
                            }
                        }
                        else
                        {
                            _writeToApplicationEventLog("Problème lors du téléchargement du fichier", 200, EventLogEntryType.Information );
                            return;
                        }



                        // /i installs the package and /qn suppresses all installer UI. WaitForExit
                        // blocks this timer thread until msiexec ends, and the exit code is only
                        // logged.
                        Process p = new Process();
                        ProcessStartInfo info = new ProcessStartInfo();
                        _writeToApplicationEventLog("URI du fichier: " + curdir + "\\" + Msiname, 200, EventLogEntryType.Information);

                        info.Arguments = "/i \"" + curdir + "\\" + Msiname + "\" /qn";
                        info.FileName = "msiexec";
                        p.StartInfo = info;
                        p.Start();
                        p.WaitForExit();

                        _writeToApplicationEventLog("Code de fin d'installation de la mise à jour :" + p.ExitCode, 200, EventLogEntryType.Information);

                    }
                }
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is WebException || ex is XmlException)
            {
                // Only IO, web and XML errors are logged here, with event ID 500; other exception
                // types are not handled in this method.
                _writeToApplicationEventLog("Erreur durant la mise à jour, vérifier votre connexion internet sinon contactez le revendeur avec les message d'erreur : " + ex.Message, 500, EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Registers the UpdateinterfacePelvaRix source in the interfacePelvarixLog log if it is
        /// missing, then writes the entry. A new EventLog is created and disposed on each call.
        /// </summary>
        private static void _writeToApplicationEventLog(string logMessage, int eventID, EventLogEntryType logType)
        {
           EventLog applicationLog = new EventLog();
            

            if (!EventLog.SourceExists("UpdateinterfacePelvaRix"))
                EventLog.CreateEventSource("UpdateinterfacePelvaRix", "interfacePelvarixLog");

            applicationLog.Source = "UpdateinterfacePelvaRix";
            applicationLog.WriteEntry(logMessage, logType, eventID);
            applicationLog.Dispose();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName must match the name the service is registered under. CanShutdown lets the
        /// service receive system shutdown notifications.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanShutdown = true;
            this.ServiceName = "UpdateinterfacePelvaRix";

        }
    }

}
