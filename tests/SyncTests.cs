/*
 * Runs the synchronisation end to end and checks what reached the API. Each test first prepares
 * settings and two payroll log files through Saved. It then starts the sync in one of two ways: by
 * pressing the window's SynchroManuel button, or by launching the program as a separate process
 * with a silent flag. Received reads the body stored for each endpoint under stands.Received. The
 * constructor empties that folder before every test, so each test sees only its own uploads.
 * AssertReceivedAll checks the button path and the /silent path, so both must send the same
 * payloads.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelvaRix.Tests
{
    /// <summary>
    /// Classes in the "stands" collection share one Stands fixture, which is injected through the
    /// constructor.
    /// </summary>
    [Collection("stands")]
    public class SyncTests
    {
        readonly Stands stands;

        public SyncTests(Stands stands)
        {
            this.stands = stands;
            // Clearing the folder matters: a file left by an earlier test could satisfy Received
            // here, or break the Assert.Empty check in the wrong-key test.
            foreach (string file in Directory.GetFiles(stands.Received)) File.Delete(file);
        }

        [Fact]
        public void SyncFromTheWindowSendsAllItCollects()
        {
            using (var ui = Saved(new FormHarness(), Stands.ApiKey))
            {
                ui.Open();
                // Press returns the message the click produced. A finished sync also leaves the
                // progress bar at its maximum of 100.
                Assert.Equal("Synchro fini et réussi.", ui.Press("SynchroManuel"));
                Assert.Equal(100, ui.Get<ProgressBar>("progressBarSynchro").Value);
                AssertReceivedAll(ui);
            }
        }

        [Fact]
        public void SyncGoesOnPastABaseThatCannotBeOpenedAndSaysSo()
        {
            using (var ui = Saved(new FormHarness(), Stands.ApiKey))
            {
                // This replaces the two bases that Saved selected. The unreachable base comes
                // first, to show that its failure does not stop the next base.
                stands.SaveBases(ui, "PAIE_GONE", "PAIE_ALPHA");
                ui.Open();
                Assert.Equal("Erreur de connexion SQL (délai dépassé ou paramètres invalides).", ui.Press("SynchroManuel"));
                // The per-base failure message arrives after the click's own message, so WaitFor
                // polls until two messages exist. The expected text keeps its trailing space.
                Assert.True(FormHarness.WaitFor(() => ui.Messages.Count == 2));
                Assert.Equal("Echec connexion SQL base PAIE_GONE ", ui.Messages[1]);
                // Only the base that could be opened contributes a company.
                Assert.Equal(new[] { "Alpha Industrie" }, Received("api_companies_sync").Select(c => (string)c["raisonsocial"]));
            }
        }

        [Fact]
        public void SilentModeRunsToItsEndAndSendsTheSame()
        {
            using (var ui = Saved(new FormHarness(), Stands.ApiKey))
            {
                // Exit code 0 means the process ended normally before the 60-second limit in Run.
                Assert.Equal(0, Run("/silent"));
                AssertReceivedAll(ui);
            }
        }

        [Fact]
        public void SilentImportRunsToItsEndAndWritesTheFiles()
        {
            using (var ui = Saved(new FormHarness(), Stands.ApiKey))
            {
                Assert.Equal(0, Run("/silentimport"));
                string import = Path.Combine(ui.Home, "import");
                // Import files go into a subfolder named after the base. The EV file is expected
                // to have two lines and the RR file one.
                Assert.Equal(2, File.ReadAllLines(Path.Combine(import, "PAIE_ALPHA", "PAIE_ALPHA_EV.txt")).Length);
                Assert.Single(File.ReadAllLines(Path.Combine(import, "PAIE_ALPHA", "PAIE_ALPHA_RR.txt")));
            }
        }

        [Fact]
        public void SyncWithAWrongApiKeyEndsWithTheKeyMessages()
        {
            using (var ui = Saved(new FormHarness(), "wrong"))
            {
                ui.Open();
                string message = ui.Press("SynchroManuel");
                // Each of the eight sync steps must report its own key failure, compared
                // case-insensitively. No endpoint may receive a body.
                foreach (string part in new[] { "Societe", "Generic reference", "etablissement", "holiday", "user", "evennement", "compteur", "log" })
                    Assert.Contains("Echec Synchro " + part + " key api", message, System.StringComparison.OrdinalIgnoreCase);
                Assert.Empty(Directory.GetFiles(stands.Received));
            }
        }

        /// <summary>
        /// Saves SQL, API and base settings, then writes two import logs into the paie folder. Only
        /// the later-named log's error lines should be sent, and AssertReceivedAll checks this.
        /// </summary>
        FormHarness Saved(FormHarness ui, string key)
        {
            stands.SaveSql(ui);
            stands.SaveApi(ui, key);
            stands.SaveBases(ui, "PAIE_ALPHA", "PAIE_BETA");
            string paie = ui.Folder("paie");
            File.WriteAllLines(Path.Combine(paie, "import_20261101.log"), new[] { "Import du fichier ancien.txt", "Ligne 1 : ancienne erreur" });
            File.WriteAllLines(Path.Combine(paie, "import_20261201.log"), new[] { "Debut", "Import du fichier EV.txt", "Ligne 3 : matricule 0009 inconnu", "Fin" });
            ui.Save("dataimport.xml", "<item><pathimport>" + ui.Folder("import") + "</pathimport><pathpaie>" + paie + "</pathpaie></item>");
            return ui;
        }

        static int Run(string mode)
        {
            // Runs the built program under mono with the mode flag. The assembly path is quoted so
            // spaces in it survive.
            var info = new ProcessStartInfo("mono", "\"" + typeof(FormPrincipal).Assembly.Location + "\" " + mode) { UseShellExecute = false };
            using (Process program = Process.Start(info))
            {
                // This fails the test if the process is still running after 60 seconds. Reading
                // ExitCode on a running process would throw instead.
                Assert.True(program.WaitForExit(60000));
                return program.ExitCode;
            }
        }

        void AssertReceivedAll(FormHarness ui)
        {
            Assert.Equal(new[] { "Alpha Industrie", "Beta Services" }, Received("api_companies_sync").Select(c => (string)c["raisonsocial"]));
            Assert.Contains(Received("api_generic_sync"), g => (string)g["type"] == "categorie" && (string)g["code"] == "CAD");
            Assert.Equal(new[] { "LYO", "PAR" }, Received("api_etab_sync").Select(e => (string)e["code"]));
            Assert.Contains(Received("api_holiday_sync"), h => (string)h["datedebut"] == "2025-12-24" && (string)h["datefin"] == "2026-01-02");
            // Employees are expected grouped by base, then ordered by matricule within each base.
            Assert.Equal(new[] { "0001 MARTIN", "0002 DURAND", "B001 BERNARD", "B002 GARNIER" }, Received("api_employee_sync").Select(u => u["matricule"] + " " + u["nom"]));
            Assert.Contains(Received("api_typeabsence_sync"), t => (string)t["code"] == "CP" && (string)t["constsage"] == "CPPRIS");
            JArray counters = Received("compteursynchro");
            Assert.Contains(counters, c => (string)c["idcomtpeur"] == "1" && (string)c["email"] == "paul.martin@alpha.example");
            Assert.Contains(counters, c => (string)c["idcomtpeur"] == "2" && (string)c["email"] == "julie.durand@alpha.example" && (string)c["valeur"] == "3.0");
            // The expected list is the later log's full path followed by only its import line and
            // its line-error entry. The lines around them and everything in the older log are left
            // out.
            Assert.Equal(new[] { Path.Combine(ui.Home, "paie", "import_20261201.log"), "Import du fichier EV.txt", "Ligne 3 : matricule 0009 inconnu" },
                Received("erreurlog").Select(l => (string)l));
        }

        /// <summary>What the API stand-in kept; the PUT bodies are JSON strings holding the JSON.</summary>
        JArray Received(string endpoint)
        {
            // Some bodies are JSON strings that hold JSON, others are JSON directly; the next line
            // handles both. For example, the stored text "\"[1]\"" parses to the string [1], which
            // then parses to a one-element array.
            JToken body = JToken.Parse(File.ReadAllText(Path.Combine(stands.Received, endpoint + ".json")));
            return JArray.Parse(body.Type == JTokenType.String ? (string)body : body.ToString());
        }
    }
}
