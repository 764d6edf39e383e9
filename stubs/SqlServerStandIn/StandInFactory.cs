// Stand-in for SQL Server: the ADO.NET provider (factory, connection, command, parameters) that a
// program registers in DbProviderFactories instead of SqlClient. Each database is one SQLite file.
using System.Collections;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public sealed class StandInFactory : DbProviderFactory
{
    public static readonly StandInFactory Instance = new();
    StandInFactory() { }
    public override DbConnection CreateConnection() => new StandInConnection();
    public override DbCommand CreateCommand() => new StandInCommand();
    public override DbParameter CreateParameter() => new StandInParameter();
    public override DbDataAdapter CreateDataAdapter() => new StandInDataAdapter();
}

public sealed class StandInDataAdapter : DbDataAdapter
{
}

/// <summary>A connection to one database file; the connection string is "Data Source=&lt;file&gt;".</summary>
public sealed class StandInConnection : DbConnection
{
    string connectionString = string.Empty;
    internal SqliteConnection Sqlite { get; private set; }

    public StandInConnection() { }
    public StandInConnection(string connectionString) { ConnectionString = connectionString; }

    public override string ConnectionString
    {
        get => connectionString;
        set => connectionString = value ?? string.Empty;
    }

    public override string DataSource
    {
        get
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            return builder.TryGetValue("Data Source", out object file) ? Convert.ToString(file) : string.Empty;
        }
    }

    public override string Database => Path.GetFileNameWithoutExtension(DataSource);
    /// <summary>
    /// A fixed text, even while closed; SqlConnection reports the server's version and throws
    /// InvalidOperationException while closed.
    /// </summary>
    public override string ServerVersion => "SQL Server stand-in";
    public override ConnectionState State => Sqlite?.State == ConnectionState.Open ? ConnectionState.Open : ConnectionState.Closed;

    /// <summary>
    /// Opening an already open connection here opens the file again and replaces the inner
    /// connection, where SqlConnection throws InvalidOperationException; a missing file gives
    /// StandInException rather than SqlException.
    /// </summary>
    public override void Open()
    {
        string file = DataSource;
        if (file.Length == 0 || !File.Exists(file))
            throw new StandInException($"Cannot open database \"{file}\" requested by the login. The login failed.");
        Sqlite = OpenFile(file, SqliteOpenMode.ReadWrite);
    }

    internal static SqliteConnection OpenFile(string file, SqliteOpenMode mode)
    {
        var builder = new SqliteConnectionStringBuilder { DataSource = file, Mode = mode, Pooling = false };
        var sqlite = new SqliteConnection(builder.ToString());
        sqlite.Open();
        Functions.Register(sqlite);
        Engine.CreateCatalog(sqlite);
        return sqlite;
    }

    public override void Close()
    {
        Sqlite?.Dispose();
        Sqlite = null;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) Close();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Both throw NotSupportedException, while SqlConnection supports changing the database and
    /// starting transactions.
    /// </summary>
    public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();
    protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };
}

public sealed class StandInCommand : DbCommand
{
    readonly StandInParameterCollection parameters = new();

    public override string CommandText { get; set; } = string.Empty;
    public override int CommandTimeout { get; set; } = 30;
    public override CommandType CommandType { get; set; } = CommandType.Text;
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    protected override DbConnection DbConnection { get; set; }
    protected override DbParameterCollection DbParameterCollection => parameters;
    protected override DbTransaction DbTransaction { get; set; }

    /// <summary>
    /// Cancel and Prepare do nothing, and CommandTimeout and Transaction are stored but not used
    /// when the command runs.
    /// </summary>
    public override void Cancel() { }
    public override void Prepare() { }
    protected override DbParameter CreateDbParameter() => new StandInParameter();

    Engine Run()
    {
        var connection = DbConnection as StandInConnection;
        if (connection?.Sqlite == null)
            throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
        var engine = new Engine(connection.Sqlite);
        if (CommandType == CommandType.StoredProcedure)
            engine.RunProcedure(CommandText.Trim(), parameters);
        else
            engine.RunText(CommandText, parameters);
        return engine;
    }

    public override int ExecuteNonQuery() => Run().RowsAffected;

    public override object ExecuteScalar()
    {
        var first = Run().Results.FirstOrDefault();
        return first == null || first.Rows.Count == 0 ? null : first.Rows[0][0];
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
        var engine = Run();
        return new StandInDataReader(engine.Results, engine.RowsAffected);
    }
}

public sealed class StandInParameter : DbParameter
{
    string name = string.Empty;
    public override DbType DbType { get; set; } = DbType.String;
    public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
    public override bool IsNullable { get; set; }
    public override string ParameterName { get => name; set => name = value ?? string.Empty; }
    public override int Size { get; set; }
    public override string SourceColumn { get; set; } = string.Empty;
    public override bool SourceColumnNullMapping { get; set; }
    public override object Value { get; set; }
    public override void ResetDbType() => DbType = DbType.String;
}

/// <summary>Takes any DbParameter (SqlParameter too) and finds parameters by name, with or without '@'.</summary>
public sealed class StandInParameterCollection : DbParameterCollection
{
    readonly List<DbParameter> items = new();

    internal static string Normalize(string name) => name.StartsWith('@') ? name : "@" + name;

    public override int Count => items.Count;
    public override object SyncRoot => items;
    public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
    public override void AddRange(Array values) { foreach (object v in values) Add(v); }
    public override void Clear() => items.Clear();
    public override bool Contains(object value) => items.Contains((DbParameter)value);
    public override bool Contains(string value) => IndexOf(value) >= 0;
    public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    public override IEnumerator GetEnumerator() => items.GetEnumerator();
    public override int IndexOf(object value) => items.IndexOf((DbParameter)value);
    public override int IndexOf(string parameterName) =>
        items.FindIndex(p => string.Equals(Normalize(p.ParameterName), Normalize(parameterName), StringComparison.OrdinalIgnoreCase));
    public override void Insert(int index, object value) => items.Insert(index, (DbParameter)value);
    public override void Remove(object value) => items.Remove((DbParameter)value);
    public override void RemoveAt(int index) => items.RemoveAt(index);
    public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
    protected override DbParameter GetParameter(int index) => items[index];
    protected override DbParameter GetParameter(string parameterName)
    {
        int index = IndexOf(parameterName);
        return index >= 0 ? items[index] : throw new IndexOutOfRangeException($"An SqlParameter with ParameterName '{parameterName}' is not contained by this SqlParameterCollection.");
    }
    protected override void SetParameter(int index, DbParameter value) => items[index] = value;
    protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = value;
}
