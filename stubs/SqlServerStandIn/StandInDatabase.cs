// Stand-in for SQL Server: makes a new database file and runs T-SQL script files into it, the step
// a DBA does with sql/*.sql on SQL Server.
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public static class StandInDatabase
{
    /// <summary>Creates <paramref name="file"/> anew and runs each script in it; batches are split by GO lines.</summary>
    public static void Create(string file, params string[] scriptFiles)
    {
        if (File.Exists(file)) File.Delete(file);
        using SqliteConnection db = StandInConnection.OpenFile(file, SqliteOpenMode.ReadWriteCreate);
        var engine = new Engine(db);
        foreach (string script in scriptFiles)
            engine.RunText(File.ReadAllText(script), new StandInParameterCollection());
    }
}
