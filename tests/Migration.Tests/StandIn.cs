using System;
using System.Data.SqlClient;
using System.IO;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

// Main, the console and the working directory are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Migration.Tests
{
    /// <summary>
    /// Fresh databases on the SQL Server stand-in (started by stubs/start), loaded from
    /// stubs/*.sql, and runs of Program.Main with a config.json of the test's own.
    /// </summary>
    public class StandIn
    {
        const string Server = "Data Source=127.0.0.1,1433;User ID=sa;Password=stand-in;Initial Catalog=";

        public static readonly string Root = FindRoot();

        public string Source { get; } = NewDatabase("source.sql");
        public string Target { get; } = NewDatabase("target.sql");

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
            return dir.FullName;
        }

        static string NewDatabase(string script)
        {
            string name = "test_" + Guid.NewGuid().ToString("N");
            using (var connection = new SqlConnection(Server + name))
                connection.Execute(File.ReadAllText(Path.Combine(Root, "stubs", script)));
            return Server + name;
        }

        /// <summary>The shipped src/config.json, pointed at this test's databases, with its args set.</summary>
        public JObject Config(bool all = false, bool execute = false, bool skipDocs = false, bool onlyDocs = false)
        {
            var config = JObject.Parse(File.ReadAllText(Path.Combine(Root, "src", "config.json")));
            config["source"]["connection"] = Source;
            config["target"]["connection"] = Target;
            config["args"]["all"] = all;
            config["args"]["execute"] = execute;
            config["args"]["skipDocs"] = skipDocs;
            config["args"]["onlyDocs"] = onlyDocs;
            return config;
        }

        /// <summary>Runs Main in a folder holding the given config.json and returns what it printed.</summary>
        public static string Main(JObject config)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "config.json"), config.ToString());
            string before = Directory.GetCurrentDirectory();
            TextWriter console = Console.Out;
            var output = new StringWriter();
            try
            {
                Directory.SetCurrentDirectory(dir);
                Console.SetOut(output);
                Program.Main(new string[0]);
            }
            finally
            {
                Console.SetOut(console);
                Directory.SetCurrentDirectory(before);
            }
            return output.ToString();
        }

        public int Count(string sql)
        {
            using (var connection = new SqlConnection(Target))
                return connection.ExecuteScalar<int>(sql);
        }
    }
}
