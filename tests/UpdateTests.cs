/*
 * Tests the update check, the service timer, the service under mono-service and the installer.
 * Updates unpack into Work, a folder beside the program's assembly, and Dispose deletes it after
 * every test. The timer test puts a stubs folder first on PATH, so the msiexec it launches writes
 * its arguments to the file named by MSIEXEC_LOG. The service test runs the program with /service
 * under mono-service and reads the event log files it writes. Feed URLs are set at runtime on
 * Settings.Default before each update runs.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using PelvaRix.Properties;
using Xunit;

namespace PelvaRix.Tests
{
    [Collection("stands")]
    public class UpdateTests : IDisposable
    {
        static readonly string Exe = typeof(FormPrincipal).Assembly.Location;
        static readonly string Work = Path.Combine(Path.GetDirectoryName(Exe), "work");
        readonly Stands stands;

        public UpdateTests(Stands stands) => this.stands = stands;

        public void Dispose()
        {
            // The deletion is recursive, so the next test's check that Work does not exist starts
            // from a clean state.
            if (Directory.Exists(Work)) Directory.Delete(Work, true);
        }

        [Fact]
        public void CheckForNewVersionSaysUpToDateOrUnpacksTheNewOne()
        {
            using (var ui = new FormHarness())
            {
                ui.Open();
                // This changes the setting in memory after the window has opened, and the next
                // press reads it.
                Settings.Default["UpdateUrl"] = stands.ApiUrl + "update.xml";
                Assert.Equal("Votre logiciel est déja  à jour.", ui.Press("checkMAJ"));
                // An up-to-date answer must not create the unpack folder.
                Assert.False(Directory.Exists(Work));

                Settings.Default["UpdateUrl"] = stands.NewerFeedUrl;
                // Mono can't open a .msi: the update ends at its launch with the catch's message.
                Assert.Equal("Un soucis durant la mise à jour, contactez votre revendeur.", ui.Press("checkMAJ"));
                // Both packages must be unpacked, names spelled as they stand. Ordinal sorting
                // makes the comparison independent of directory listing order.
                Assert.Equal(new[] { "Installation InterfacePelvaRix.msi", "InstallattionPelvaRix.msi" },
                    Directory.GetFiles(Work).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void ServiceTimerUnpacksTheNewVersionAndRunsMsiexec()
        {
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("MSIEXEC_LOG", log);
            // The ':' separator matches Unix PATH syntax.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Stands.Root, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Settings.Default["ServiceUpdateUrl"] = stands.NewerFeedUrl;

            // OnElapsedTime is non-public, so it is invoked by reflection with null sender and
            // arguments. The log is read as soon as it returns, so the whole update must finish
            // within the call.
            typeof(UpdatePelvaRix).GetMethod("OnElapsedTime", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new UpdatePelvaRix(), new object[] { null, null });

            string[] args = File.ReadAllLines(log);
            File.Delete(log);
            // The expected arguments are an install switch, the path of an unpacked package that
            // still exists, and the quiet switch.
            Assert.Equal(3, args.Length);
            Assert.Equal("/i", args[0]);
            Assert.EndsWith("InstallattionPelvaRix.msi", args[1]);
            Assert.True(File.Exists(args[1]));
            Assert.Equal("/qn", args[2]);
        }

        [Fact]
        public void ServiceUnderMonoServiceLogsItsStartAndStop()
        {
            // A unique temporary folder holds the event log and lock file, so runs do not see each
            // other's entries.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelvarix-service-" + Guid.NewGuid().ToString("N"))).FullName;
            var info = new ProcessStartInfo("mono-service", "--no-daemon \"-l:" + dir + "/lock\" \"" + Exe + "\" /service") { UseShellExecute = false };
            // Mono's local event log type stores entries as files under this folder, and entries
            // concatenates them.
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + dir;
            Func<string> entries = () => string.Concat(Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
            using (Process service = Process.Start(info))
            {
                Assert.True(FormHarness.WaitFor(() => entries().Contains("Demarrage du Service PelvaRix")));
                // SIGTERM makes mono-service stop the service, which must log its stop message
                // before the process exits within 20 seconds.
                Process.Start("kill", "-TERM " + service.Id).WaitForExit();
                Assert.True(service.WaitForExit(20000));
            }
            Assert.Contains("Arret du Service interacePelvaRix Update", entries());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void InstallerGivesTheServiceCommandLineServiceAndTheButtonSaysWhenItCannot()
        {
            // The test sets assemblypath the way an install run would, then checks that
            // OnBeforeInstall rewrites it into a quoted path followed by /service.
            var installer = new ProjectInstaller { Context = new InstallContext() };
            installer.Context.Parameters["assemblypath"] = Exe;
            typeof(ProjectInstaller).GetMethod("OnBeforeInstall", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { new Hashtable() });
            Assert.Equal("\"" + Exe + "\" /service", installer.Context.Parameters["assemblypath"]);
            Assert.Equal("UpdateinterfacePelvaRix", installer.Installers.OfType<ServiceInstaller>().Single().ServiceName);

            using (var ui = new FormHarness())
            {
                ui.Open();
                // The test process does not run elevated, so the button reports that administrator
                // rights are needed.
                Assert.StartsWith("Cela necessite de lancer l'application en tant qu'administrateur", ui.Press("buttonservice"));
            }
        }
    }
}
