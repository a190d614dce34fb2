/*
 * Supplies a fixed demo setup made of constant server, login, API and database values. These
 * values can be written into the four data XML files through AppPaths, loaded into the
 * configuration controls, or used by a timed synchronisation. That synchronisation only animates a
 * progress bar and shows a confirmation; nothing in this class opens a database or API connection.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace PelvaRix
{
    internal static class StoreDemo
    {
        public const string DemoServer = "demo";
        public const string DemoLogin = "demo";
        public const string DemoPassword = "demo";
        public const string DemoApiUrl = "https://demo.pelvarix.example";
        public const string DemoApiKey = "demo";
        public const string DemoDefaultDatabase = "SAGE_DEMO_PAIE";

        public static readonly string[] DemoDatabases = { "SAGE_DEMO_PAIE", "SAGE_DEMO_RH" };

        public static bool IsDemoSql(string server, string login, string password)
        {
            return true;
        }

        public static bool IsDemoApi(string url, string apiKey)
        {
            return true;
        }

        public static bool IsDemoValue(string value)
        {
            // Trims before an ordinal case-insensitive compare, so " Demo " matches, while null,
            // empty or blank input returns false.
            return !string.IsNullOrWhiteSpace(value) && value.Trim().Equals("demo", StringComparison.OrdinalIgnoreCase);
        }

        public static void WriteHardcodedDemoConfig()
        {
            // Runs silently, but each save through WriteXml checks the folder again and shows a
            // dialog on failure. Save results are ignored, so one failed file does not stop the
            // others from being written.
            AppPaths.EnsureDataDirectory(false);

            WriteXml("databdd.xml", "<item><serverbdd>demo</serverbdd><loginbdd>demo</loginbdd><passwordbdd>demo</passwordbdd></item>");
            WriteXml("dataapi.xml", "<item><urlapi>https://demo.pelvarix.example</urlapi><keyapi>demo</keyapi></item>");
            WriteXml("dataimport.xml", "<item><pathimport></pathimport><pathpaie></pathpaie></item>");
            WriteXml("datalistbdd.xml", "<item><base>SAGE_DEMO_PAIE</base></item>");
        }

        public static void ApplyHardcodedDemoToUi(TextBox server, TextBox login, TextBox password, TextBox apiUrl, TextBox apiKey, CheckedListBox databases)
        {
            server.Text = DemoServer;
            login.Text = DemoLogin;
            password.Text = DemoPassword;
            apiUrl.Text = DemoApiUrl;
            apiKey.Text = DemoApiKey;

            // Clearing first keeps repeated calls from duplicating entries. Of the two demo
            // databases, only the one equal to DemoDefaultDatabase is added checked.
            databases.Items.Clear();
            foreach (string db in DemoDatabases)
            {
                bool check = string.Equals(db, DemoDefaultDatabase, StringComparison.OrdinalIgnoreCase);
                databases.Items.Add(db, check);
            }
        }

        public static async Task RunSimulatedSync(ProgressBar progressBar, bool isForm)
        {
            // Seven steps with a 300 ms pause each take about 2.1 seconds. The values stay between
            // 10 and 100, inside a progress bar's default 0–100 range, and DoEvents lets the form
            // repaint between steps.
            int[] steps = { 10, 25, 45, 65, 80, 95, 100 };
            foreach (int step in steps)
            {
                if (isForm && progressBar != null)
                {
                    progressBar.Show();
                    progressBar.Value = step;
                    Application.DoEvents();
                }

                await Task.Delay(300);
            }

            if (isForm)
            {
                MessageBox.Show("Synchronisation démo terminée avec succès.\n\nBase : SAGE_DEMO_PAIE\nEmployés et absences simulés vers PelvaRix.",
                    "Interface PelvaRix Sage", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static void WriteXml(string fileName, string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Parses the literal into a document before saving; any parse exception reaches the
            // caller.
            doc.LoadXml(xml);
            AppPaths.SaveXmlDocument(doc, fileName);
        }
    }
}
