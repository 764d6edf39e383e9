using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using SqlServerStandIn;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;
using ZALNERA.SSO.Utility;

namespace Example
{
    /// <summary>
    /// Does the host's part: registers the SQL Server stand-in as the System.Data.SqlClient factory,
    /// makes the database from sql/, and then uses the providers as a management program does.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // Must come before any provider call, since DbConnectionHelper.GetFactory looks up
            // this name and otherwise falls back to SqlClientFactory.Instance.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", StandInFactory.Instance);
            var connection = new DbConnectionStringBuilder { ConnectionString = ConfigSettings.GetAppSetting("SSOConnectionString") };
            string sql = FindSqlFolder();
            StandInDatabase.Create((string)connection["Data Source"], Path.Combine(sql, "tables.sql"), Path.Combine(sql, "procedures.sql"));

            var users = new UserProvider();
            users.Add(new User { UserID = "zhang.san", UserName = "Zhang San", Email = "zhang.san@example.com", Mobil = "13800000001" });
            users.Add(new User { UserID = "li.si", UserName = "Li Si", Email = "li.si@example.com", Mobil = "13800000002" });
            int count;
            List<User> page = users.GetUsersByIDAndName(null, null, 1, 10, out count);
            Console.WriteLine("Users: {0} in all", count);
            foreach (User user in page)
                Console.WriteLine("  {0,-10} {1,-10} {2}", user.UserID, user.UserName, user.Email);

            var logs = new LogProvider();
            logs.Add(new Log { LogID = Guid.NewGuid(), LogType = 1, UserID = "zhang.san", LogTime = DateTime.Now, SystemCode = "OA", LoginIP = "127.0.0.1", Message = "login" });
            // The window runs from midnight today to midnight tomorrow, so the entry just logged
            // with DateTime.Now (say 14:05 today) falls inside it.
            List<Log> entries = logs.GetLogPage("zhang.san", 1, DateTime.Today, DateTime.Today.AddDays(1), 1, 10, out count);
            Console.WriteLine("Log entries of zhang.san today: {0}", count);
            foreach (Log entry in entries)
                Console.WriteLine("  {0:yyyy-MM-dd HH:mm:ss} {1} {2} {3}", entry.LogTime, entry.SystemCode, entry.LoginIP, entry.Message);
        }

        static string FindSqlFolder()
        {
            // Climbs from the output folder through each parent until one holds sql/tables.sql;
            // only tables.sql is checked for, and procedures.sql is taken from the same folder.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "sql", "tables.sql")))
                    return Path.Combine(dir.FullName, "sql");
            throw new DirectoryNotFoundException("sql");
        }
    }
}
