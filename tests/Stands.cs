using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace PelvaRix.Tests
{
    /// <summary>The SQL Server and API stand-ins of stubs/, started once for all the tests.</summary>
    public sealed class Stands : IDisposable
    {
        public const string Password = "Sage#2026";
        public const string ApiKey = "test-key";
        public static readonly string Root = FindRoot();
        public readonly string Work = Path.Combine(Path.GetTempPath(), "pelvarix-stands-" + Guid.NewGuid().ToString("N"));
        readonly Process sql, api, newerFeed;

        public Stands()
        {
            sql = Start(out int sqlPort, "sql", "--login", "sa", "--password", Password, "--data", Path.Combine(Work, "sql"), "--sample", Path.Combine(Root, "stubs", "sample"));
            api = Start(out int apiPort, "api", "--key", ApiKey, "--data", Path.Combine(Root, "stubs", "api-data.json"), "--out", Received, "--version", "1.0.0.0");
            newerFeed = Start(out int feedPort, "api", "--key", ApiKey, "--data", Path.Combine(Root, "stubs", "api-data.json"), "--out", Path.Combine(Work, "feed"), "--version", "2.0.0.0");
            NewerFeedUrl = "http://127.0.0.1:" + feedPort + "/update.xml";
            SqlServer = "127.0.0.1," + sqlPort;
            ApiUrl = "http://127.0.0.1:" + apiPort + "/";
        }

        public string SqlServer { get; }
        public string ApiUrl { get; }
        public string NewerFeedUrl { get; }
        public string Received => Path.Combine(Work, "received");

        /// <summary>Starts a stand-in with a free port and returns once it listens.</summary>
        static Process Start(out int port, params string[] args)
        {
            string dll = Path.Combine(Root, "stubs", "bin", "Debug", "net10.0", "PelvaRix.Stubs.dll");
            var info = new ProcessStartInfo("dotnet", string.Join(" ", new[] { dll, args[0], "--port", "0" }.Concat(args.Skip(1)).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            Process process = Process.Start(info);
            port = int.Parse(process.StandardOutput.ReadLine().Split(' ')[1]);
            return process;
        }

        public void SaveSql(FormHarness ui, string password = Password)
        {
            ui.Save("databdd.xml", "<item><serverbdd>" + SqlServer + "</serverbdd><loginbdd>sa</loginbdd><passwordbdd>" + password + "</passwordbdd></item>");
        }

        public void SaveApi(FormHarness ui, string key = ApiKey)
        {
            ui.Save("dataapi.xml", "<item><urlapi>" + ApiUrl + "</urlapi><keyapi>" + key + "</keyapi></item>");
        }

        public void SaveBases(FormHarness ui, params string[] bases)
        {
            ui.Save("datalistbdd.xml", "<item>" + string.Concat(bases.Select(b => "<base>" + b + "</base>")) + "</item>");
        }

        public void Dispose()
        {
            foreach (Process p in new[] { sql, api, newerFeed }) { p.Kill(); p.Dispose(); }
            try { Directory.Delete(Work, true); } catch (IOException) { }
        }

        static string FindRoot()
        {
            string dir = Path.GetDirectoryName(typeof(Stands).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "PelvaRix.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    [CollectionDefinition("stands")]
    public class StandsCollection : ICollectionFixture<Stands> { }
}
