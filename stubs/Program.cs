// Stand-ins for what the program talks to and that can't be had here (see the README):
//   sql --port P --login L --password W --data DIR [--sample DIR]    SQL Server (SqlServerStub.cs)
//   api --port P --key K --data FILE --out DIR --version V           PelvaRix API and update feed (ApiStub.cs)
// Port 0 takes a free port; the port listened on is printed as "listening PORT".
namespace PelvaRix.Stubs;

static class Program
{
    static void Main(string[] args)
    {
        var options = new Dictionary<string, string>();
        for (int i = 1; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
        int port = int.Parse(options.GetValueOrDefault("port", "0"));
        if (args[0] == "sql")
        {
            var server = new SqlServerStub(options["login"], options["password"], options["data"]);
            if (options.TryGetValue("sample", out string sample)) server.CreateBases(sample);
            server.Run(port);
        }
        else
        {
            new ApiStub(options["key"], options["data"], options["out"], options.GetValueOrDefault("version", "0.0.0.0")).Run(port);
        }
    }
}
