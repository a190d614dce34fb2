// Stand-in for the PelvaRix web API and its update feed, for the start command and the tests
// only. An HTTP server on 127.0.0.1: requests without the API key given at its start get 401;
// the sync endpoints keep each body in the output folder (one file per endpoint); counters and
// absences come from the sample data file. update.xml names the version given at its start and
// update.zip, built here with blank placeholder installers under the names the program runs.
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace PelvaRix.Stubs;

sealed class ApiStub(string key, string dataFile, string outDir, string version)
{
    static readonly string[] Kept =
        ["api/companies/sync", "api/generic/sync", "api/etab/sync", "api/holiday/sync", "api/employee/sync", "api/typeabsence/sync", "compteursynchro", "erreurlog"];

    public void Run(int port)
    {
        if (port == 0)
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
        }
        Directory.CreateDirectory(outDir);
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine("listening " + port);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context, port);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    void Answer(HttpListenerContext context, int port)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath.Trim('/');
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        JsonNode data = JsonNode.Parse(File.ReadAllText(dataFile));
        if (path == "update.xml")
        {
            Write(context, $"<?xml version=\"1.0\"?><Update><Version>{version}</Version><BaseUri>http://127.0.0.1:{port}/update.zip</BaseUri></Update>");
        }
        else if (path == "update.zip")
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                archive.CreateEntry("Installation InterfacePelvaRix.msi");
                archive.CreateEntry("InstallattionPelvaRix.msi");
            }
            context.Response.OutputStream.Write(zip.ToArray());
        }
        else if (request.Headers["X-API-Key"] != key)
        {
            context.Response.StatusCode = 401;
        }
        else if (Kept.Contains(path))
        {
            File.WriteAllText(Path.Combine(outDir, path.Replace('/', '_') + ".json"), body);
        }
        else if (path == "compteurliste")
        {
            Write(context, data["compteurs"].ToJsonString());
        }
        else if (path == "api/exportabsencesage" || path == "api/exportmaladiesage")
        {
            JsonObject rows = data[path == "api/exportabsencesage" ? "absences" : "maladies"].AsObject();
            var answer = new JsonObject();
            foreach (JsonNode asked in JsonNode.Parse(body).AsArray())
            {
                string name = (string)asked["namebase"];
                if (rows[name] != null) answer[name] = rows[name].DeepClone();
            }
            Write(context, answer.Count == 0 ? "" : answer.ToJsonString());
        }
        else if (path != "api/test")
        {
            context.Response.StatusCode = 404;
        }
    }

    static void Write(HttpListenerContext context, string text) => context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
}
