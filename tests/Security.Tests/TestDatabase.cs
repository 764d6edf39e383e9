using System;
using System.Data.Common;
using System.IO;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Registers the SQL Server stand-in as the program's System.Data.SqlClient factory and makes a
    /// new database file from sql/ for each test class, as the default connection.
    /// </summary>
    public class TestDatabase
    {
        static TestDatabase()
        {
            Register();
        }

        /// <summary>Registers the stand-in, as the program does before it creates a provider.</summary>
        public static void Register()
        {
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", StandInFactory.Instance);
        }

        public TestDatabase()
        {
            ConnectionString = Create();
            AppSettings.Set("SSOConnectionString", ConnectionString);
            AppSettings.Set("SSOLogConnectionString", "");
        }

        public string ConnectionString { get; }

        /// <summary>A new database file made from sql/tables.sql and sql/procedures.sql.</summary>
        public static string Create()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "db-" + Guid.NewGuid().ToString("N") + ".db");
            StandInDatabase.Create(file, Script("tables.sql"), Script("procedures.sql"));
            return "Data Source=" + file;
        }

        static string Script(string name)
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "sql", name);
                if (File.Exists(path)) return path;
            }
            throw new FileNotFoundException(name);
        }

        /// <summary>Runs T-SQL on the test database, for rows that no provider writes.</summary>
        public void Execute(string sql)
        {
            Scalar(ConnectionString, sql);
        }

        /// <summary>The first value that T-SQL gives on a database, for what no provider reads.</summary>
        public static object Scalar(string connectionString, string sql)
        {
            using (DbConnection connection = new StandInConnection(connectionString))
            {
                connection.Open();
                using (DbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteScalar();
                }
            }
        }
    }
}
