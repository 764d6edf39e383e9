// Stand-in for SQL Server: runs T-SQL batches and stored procedures on a SQLite database. Control
// flow (DECLARE, SET, IF, EXEC, RETURN) runs here; each query and change runs in SQLite as
// SqliteWriter writes it. Procedures are kept as text in the database file.
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

internal sealed class Variable
{
    public SqlType Type;
    public object Value;
}

internal sealed class Scope
{
    readonly Dictionary<string, Variable> variables = new(StringComparer.OrdinalIgnoreCase);

    public void Declare(string name, SqlType type, object value)
    {
        if (!variables.TryAdd(name, new Variable { Type = type, Value = value }))
            throw new StandInException($"The variable name '{name}' has already been declared. Variable names must be unique within a query batch or stored procedure.");
    }

    public Variable Get(string name) =>
        variables.TryGetValue(name, out Variable v) ? v : throw new StandInException($"Must declare the scalar variable \"{name}\".");
}

internal sealed record TableColumn(string Name, SqlType Type, bool Identity);

internal sealed class Engine
{
    sealed class ReturnSignal : Exception { }

    static readonly ConcurrentDictionary<string, TSqlScript> Parsed = new();
    readonly SqliteConnection db;
    readonly Dictionary<string, List<TableColumn>> tables = new(StringComparer.OrdinalIgnoreCase);
    public object ScopeIdentity { get; private set; }

    public readonly List<ResultSet> Results = new();
    public int RowsAffected { get; private set; } = -1;

    public Engine(SqliteConnection db)
    {
        this.db = db;
    }

    public static void CreateCatalog(SqliteConnection db)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = @"CREATE TABLE IF NOT EXISTS __standin_procedures (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS __standin_identity (tbl TEXT PRIMARY KEY COLLATE NOCASE, col TEXT NOT NULL, seed INTEGER NOT NULL, incr INTEGER NOT NULL, last INTEGER);";
        cmd.ExecuteNonQuery();
    }

    // ---------------------------------------------------------------- entry points

    public void RunText(string sql, DbParameterCollection parameters)
    {
        var scope = new Scope();
        foreach (DbParameter p in parameters)
        {
            SqlType type = p.Value == null || p.Value is DBNull ? SqlType.NVarChar : SqlType.Of(p.Value);
            scope.Declare(StandInParameterCollection.Normalize(p.ParameterName), type, type.ToStorage(p.Value));
        }
        RunScript(sql, scope);
    }

    public void RunProcedure(string name, DbParameterCollection parameters)
    {
        var arguments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (DbParameter p in parameters)
            if (p.Direction != ParameterDirection.ReturnValue)
                arguments[StandInParameterCollection.Normalize(p.ParameterName)] = p.Value ?? DBNull.Value;
        // Only the last dotted part, stripped of brackets, is used, so dbo.P and other.P both run
        // P in this stub; SQL Server resolves the schema.
        Scope scope = Call(name.Split('.')[^1].Trim('[', ']'), arguments);
        // A ReturnValue parameter is always set to 0 here, even after RETURN 5, whereas SQL Server
        // passes back the procedure's return status.
        foreach (DbParameter p in parameters)
        {
            if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
            {
                Variable v = scope.Get(StandInParameterCollection.Normalize(p.ParameterName));
                p.Value = v.Type.FromStorage(v.Value);
            }
            else if (p.Direction == ParameterDirection.ReturnValue)
                p.Value = 0;
        }
    }

    // ---------------------------------------------------------------- batches and statements

    static TSqlScript Parse(string sql) => Parsed.GetOrAdd(sql, text =>
    {
        var parser = new TSql160Parser(initialQuotedIdentifiers: true);
        var script = (TSqlScript)parser.Parse(new StringReader(text), out IList<ParseError> errors);
        if (errors.Count > 0)
            throw new StandInException($"Line {errors[0].Line}: {errors[0].Message}");
        return script;
    });

    void RunScript(string sql, Scope scope) => Run(Parse(sql).Batches.SelectMany(b => b.Statements), scope, sql);

    /// <summary>Runs statements until their end or a RETURN.</summary>
    void Run(IEnumerable<TSqlStatement> statements, Scope scope, string source)
    {
        try
        {
            foreach (TSqlStatement statement in statements)
                Execute(statement, scope, source);
        }
        catch (ReturnSignal)
        {
        }
    }

    Scope Call(string name, Dictionary<string, object> arguments)
    {
        string body = (string)Scalar("SELECT body FROM __standin_procedures WHERE name = @name", new() { ["@name"] = name })
            ?? throw new StandInException($"Could not find stored procedure '{name}'.");
        var procedure = (CreateProcedureStatement)Parse(body).Batches[0].Statements[0];
        foreach (string argument in arguments.Keys)
            if (!procedure.Parameters.Any(p => string.Equals(p.VariableName.Value, argument, StringComparison.OrdinalIgnoreCase)))
                throw new StandInException($"{argument} is not a parameter for procedure {name}.");
        var scope = new Scope();
        foreach (ProcedureParameter parameter in procedure.Parameters)
        {
            SqlType type = SqlType.From(parameter.DataType);
            string parameterName = parameter.VariableName.Value;
            // An OUTPUT parameter with no default that is not supplied starts as NULL here,
            // whereas SQL Server raises the 'expects parameter' error for it as well.
            object value = arguments.TryGetValue(parameterName, out object given) ? given
                : parameter.Value != null ? Evaluate(parameter.Value, scope)
                : parameter.Modifier == ParameterModifier.Output ? null
                : throw new StandInException($"Procedure or function '{name}' expects parameter '{parameterName}', which was not supplied.");
            scope.Declare(parameterName, type, type.ToStorage(value));
        }
        Run(procedure.StatementList.Statements, scope, body);
        return scope;
    }

    void Execute(TSqlStatement statement, Scope scope, string source)
    {
        switch (statement)
        {
            case CreateTableStatement create:
                CreateTable(create);
                break;
            case CreateProcedureStatement procedure:
                string name = procedure.ProcedureReference.Name.BaseIdentifier.Value;
                if (Scalar("SELECT count(*) FROM __standin_procedures WHERE name = @name", new() { ["@name"] = name }) is long n && n > 0)
                    throw new StandInException($"There is already an object named '{name}' in the database.");
                NonQuery("INSERT INTO __standin_procedures (name, body) VALUES (@name, @body)",
                    new() { ["@name"] = name, ["@body"] = source.Substring(procedure.StartOffset, procedure.FragmentLength) });
                break;
            case DeclareVariableStatement declare:
                foreach (DeclareVariableElement element in declare.Declarations)
                {
                    SqlType type = SqlType.From(element.DataType);
                    scope.Declare(element.VariableName.Value, type, element.Value == null ? null : type.ToStorage(Evaluate(element.Value, scope)));
                }
                break;
            case SetVariableStatement set when set.Expression != null:
                Assign(scope, set.Variable.Name, set.AssignmentKind, Evaluate(set.Expression, scope));
                break;
            case SelectStatement select:
                Select(select, scope);
                break;
            case InsertStatement or UpdateStatement or DeleteStatement:
                Change(statement, scope);
                break;
            case IfStatement test:
                if (Test(test.Predicate, scope))
                    Execute(test.ThenStatement, scope, source);
                else if (test.ElseStatement != null)
                    Execute(test.ElseStatement, scope, source);
                break;
            case BeginEndBlockStatement block:
                foreach (TSqlStatement inner in block.StatementList.Statements)
                    Execute(inner, scope, source);
                break;
            case ExecuteStatement exec:
                Exec(exec.ExecuteSpecification, scope);
                break;
            // RETURN ends the procedure or batch, but any value given with it is dropped.
            case ReturnStatement:
                throw new ReturnSignal();
            // PRINT sends no message and SET options such as NOCOUNT do nothing here, so row
            // counts are still reported; SQL Server sends PRINT text as an informational message
            // and honours the options.
            case PrintStatement or PredicateSetStatement:
                break;
            // Statements outside this list, such as WHILE, TRY/CATCH or BEGIN TRANSACTION, throw
            // here, while SQL Server runs them.
            default:
                throw new NotSupportedException($"The SQL Server stand-in does not run {statement.GetType().Name} statements (line {statement.StartLine}).");
        }
    }

    static void Assign(Scope scope, string name, AssignmentKind kind, object value)
    {
        // Only a plain = is accepted; SET @n += 1 throws here but works in SQL Server.
        if (kind != AssignmentKind.Equals)
            throw new NotSupportedException($"The SQL Server stand-in does not support {kind} assignments.");
        Variable variable = scope.Get(name);
        variable.Value = variable.Type.ToStorage(value);
    }

    void Select(SelectStatement select, Scope scope)
    {
        var writer = new SqliteWriter(this, scope);
        var columns = new List<ColumnInfo>();
        string sql = writer.Select(select, columns);
        var spec = select.QueryExpression as QuerySpecification;
        if (spec != null && spec.SelectElements.Any(e => e is SelectSetVariable))
        {
            // SELECT @v = ...: each row assigns in turn, so the last row's values stay.
            foreach (object[] row in Rows(sql, writer.Parameters, out _))
                for (int i = 0; i < row.Length; i++)
                {
                    var set = (SelectSetVariable)spec.SelectElements[i];
                    Assign(scope, set.Variable.Name, set.AssignmentKind, row[i]);
                }
            return;
        }
        List<object[]> rows = Rows(sql, writer.Parameters, out SqliteColumn[] sqlite);
        var result = new ResultSet { Names = new string[sqlite.Length], Types = new SqlType[sqlite.Length], Rows = new List<object[]>(rows.Count) };
        ColumnInfo[] listed = Align(columns, sqlite.Length);
        for (int i = 0; i < sqlite.Length; i++)
        {
            string name = listed[i]?.Name ?? sqlite[i].Name;
            result.Names[i] = name.StartsWith(SqliteWriter.HiddenPrefix, StringComparison.Ordinal) ? string.Empty : name;
            result.Types[i] = sqlite[i].Declared ?? listed[i]?.Type ?? StorageType(rows, i);
        }
        foreach (object[] row in rows)
            result.Rows.Add(row.Select((v, i) => result.Types[i].FromStorage(v)).ToArray());
        Results.Add(result);
    }

    /// <summary>Matches the SELECT list to SQLite's result columns; a single '*' takes the columns between.</summary>
    static ColumnInfo[] Align(List<ColumnInfo> columns, int count)
    {
        var aligned = new ColumnInfo[count];
        int stars = columns.Count(c => c.Star);
        if (stars == 0 && columns.Count == count)
            columns.CopyTo(aligned);
        else if (stars == 1)
        {
            int star = columns.FindIndex(c => c.Star), after = columns.Count - star - 1;
            for (int i = 0; i < star; i++) aligned[i] = columns[i];
            for (int i = 0; i < after; i++) aligned[count - after + i] = columns[star + 1 + i];
        }
        return aligned;
    }

    /// <summary>
    /// When SQLite reports no declared type, the type is guessed from the values. Integers all
    /// within int range (for example 5 and 7) give INT and larger ones give BIGINT, while a column
    /// of only NULLs becomes SQL_VARIANT. In SQL Server, result types come from the query itself.
    /// </summary>
    static SqlType StorageType(List<object[]> rows, int column)
    {
        var values = rows.Select(r => r[column]).Where(v => v != null).ToList();
        if (values.Count == 0) return new SqlType("SQL_VARIANT");
        return values[0] switch
        {
            long => values.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue) ? SqlType.Int : SqlType.BigInt,
            double => SqlType.Float,
            string => SqlType.NVarChar,
            _ => new SqlType("VARBINARY", -1)
        };
    }

    void Change(TSqlStatement statement, Scope scope)
    {
        var writer = new SqliteWriter(this, scope);
        string table = null;
        string sql = statement switch
        {
            InsertStatement insert => writer.Insert(insert, out table),
            UpdateStatement update => writer.Update(update),
            _ => writer.Delete((DeleteStatement)statement)
        };
        int changed = NonQuery(sql, writer.Parameters);
        RowsAffected = Math.Max(RowsAffected, 0) + changed;
        if (table != null && changed > 0 && Columns(table).Any(c => c.Identity))
            ScopeIdentity = Scalar("SELECT last FROM __standin_identity WHERE tbl = @t", new() { ["@t"] = table });
    }

    void Exec(ExecuteSpecification spec, Scope scope)
    {
        switch (spec.ExecutableEntity)
        {
            case ExecutableStringList strings:
                // EXEC (@sql): dynamic SQL runs in a scope of its own.
                RunScript(string.Concat(strings.Strings.Select(s => Text(Evaluate(s, scope)))), new Scope());
                break;
            case ExecutableProcedureReference reference:
                string name = reference.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
                if (string.Equals(name, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                    ExecuteSql(reference.Parameters, scope);
                else
                    ExecuteProcedure(name, reference.Parameters, scope);
                break;
            default:
                throw new NotSupportedException($"The SQL Server stand-in does not run {spec.ExecutableEntity.GetType().Name}.");
        }
    }

    void ExecuteProcedure(string name, IList<ExecuteParameter> parameters, Scope scope)
    {
        var arguments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (ExecuteParameter p in parameters)
            arguments[p.Variable?.Name ?? throw new NotSupportedException("The SQL Server stand-in passes procedure arguments by name.")] = Evaluate(p.ParameterValue, scope);
        Scope called = Call(name, arguments);
        foreach (ExecuteParameter p in parameters.Where(p => p.IsOutput && p.ParameterValue is VariableReference))
            Assign(scope, ((VariableReference)p.ParameterValue).Name, AssignmentKind.Equals, called.Get(p.Variable.Name).Value);
    }

    /// <summary>sp_executesql @stmt, N'@a INT, @b INT OUTPUT', @a = ..., @b = @x OUTPUT</summary>
    void ExecuteSql(IList<ExecuteParameter> parameters, Scope scope)
    {
        string statement = Text(Evaluate(parameters[0].ParameterValue, scope));
        var inner = new Scope();
        var declared = new List<string>();
        if (parameters.Count > 1)
        {
            foreach (string definition in SplitDefinitions(Text(Evaluate(parameters[1].ParameterValue, scope))))
            {
                Match m = Regex.Match(definition, @"^(@\w+)\s+(.+?)(?:\s+(?:OUTPUT|OUT))?$", RegexOptions.IgnoreCase);
                if (!m.Success) throw new StandInException($"Incorrect parameter definition '{definition}'.");
                inner.Declare(m.Groups[1].Value, SqlType.Parse(m.Groups[2].Value), null);
                declared.Add(m.Groups[1].Value);
            }
        }
        var targets = new List<(string Inner, ExecuteParameter Outer)>();
        for (int i = 2; i < parameters.Count; i++)
        {
            ExecuteParameter p = parameters[i];
            string target = p.Variable?.Name ?? declared[i - 2];
            Assign(inner, target, AssignmentKind.Equals, Evaluate(p.ParameterValue, scope));
            targets.Add((target, p));
        }
        RunScript(statement, inner);
        foreach (var (target, outer) in targets.Where(t => t.Outer.IsOutput && t.Outer.ParameterValue is VariableReference))
            Assign(scope, ((VariableReference)outer.ParameterValue).Name, AssignmentKind.Equals, inner.Get(target).Value);
    }

    static IEnumerable<string> SplitDefinitions(string text)
    {
        int depth = 0, start = 0;
        for (int i = 0; i <= text.Length; i++)
        {
            if (i == text.Length || (text[i] == ',' && depth == 0))
            {
                string part = text[start..i].Trim();
                if (part.Length > 0) yield return part;
                start = i + 1;
            }
            else if (text[i] == '(') depth++;
            else if (text[i] == ')') depth--;
        }
    }

    static string Text(object value) => value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);

    object Evaluate(ScalarExpression e, Scope scope)
    {
        switch (e)
        {
            case VariableReference v: return scope.Get(v.Name).Value;
            case StringLiteral s: return s.Value;
            case NullLiteral: return null;
            case IntegerLiteral i: return long.Parse(i.Value, CultureInfo.InvariantCulture);
        }
        var writer = new SqliteWriter(this, scope);
        string sql = "SELECT " + writer.Expr(e);
        return Scalar(sql, writer.Parameters);
    }

    bool Test(BooleanExpression b, Scope scope)
    {
        var writer = new SqliteWriter(this, scope);
        return Scalar("SELECT CASE WHEN " + writer.Bool(b) + " THEN 1 ELSE 0 END", writer.Parameters) is long n && n == 1;
    }

    // ---------------------------------------------------------------- tables

    void CreateTable(CreateTableStatement create)
    {
        string table = create.SchemaObjectName.BaseIdentifier.Value;
        var parts = new List<string>();
        TableColumn identity = null;
        long seed = 1, increment = 1;
        foreach (ColumnDefinition column in create.Definition.ColumnDefinitions)
        {
            SqlType type = SqlType.From(column.DataType);
            string text = SqliteWriter.Quote(column.ColumnIdentifier.Value) + " " + type.Declaration;
            if (type.IsText || type.Kind == TypeKind.Guid) text += " COLLATE NOCASE";
            if (column.IdentityOptions != null)
            {
                identity = new TableColumn(column.ColumnIdentifier.Value, type, true);
                if (column.IdentityOptions.IdentitySeed != null) seed = Convert.ToInt64(Evaluate(column.IdentityOptions.IdentitySeed, new Scope()), CultureInfo.InvariantCulture);
                if (column.IdentityOptions.IdentityIncrement != null) increment = Convert.ToInt64(Evaluate(column.IdentityOptions.IdentityIncrement, new Scope()), CultureInfo.InvariantCulture);
                // The identity column is made UNIQUE here, while SQL Server does not make an
                // identity column unique by itself.
                parts.Add(text + " UNIQUE");
                continue;
            }
            // Only NOT NULL, PRIMARY KEY and UNIQUE carry over. CHECK and FOREIGN KEY constraints,
            // here and at table level below, are dropped and not enforced.
            foreach (ConstraintDefinition constraint in column.Constraints)
            {
                if (constraint is NullableConstraintDefinition { Nullable: false }) text += " NOT NULL";
                else if (constraint is UniqueConstraintDefinition unique) text += unique.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE";
            }
            if (column.DefaultConstraint != null)
            {
                // The default is evaluated once, when the table is made, and stored as a fixed
                // value; SQL Server evaluates an expression such as GETDATE() for each inserted
                // row.
                object value = type.ToStorage(Evaluate(column.DefaultConstraint.Expression, new Scope()));
                text += " DEFAULT " + (value switch
                {
                    null => "NULL",
                    string s => "'" + s.Replace("'", "''") + "'",
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => throw new NotSupportedException("The SQL Server stand-in takes constant defaults only.")
                });
            }
            parts.Add(text);
        }
        foreach (ConstraintDefinition constraint in create.Definition.TableConstraints)
            if (constraint is UniqueConstraintDefinition unique)
                parts.Add((unique.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (")
                    + string.Join(", ", unique.Columns.Select(c => SqliteWriter.Quote(c.Column.MultiPartIdentifier.Identifiers[^1].Value))) + ")");
        NonQuery("CREATE TABLE " + SqliteWriter.Quote(table) + " (" + string.Join(", ", parts) + ")", new());
        if (identity != null)
        {
            NonQuery("INSERT INTO __standin_identity (tbl, col, seed, incr) VALUES (@t, @c, @s, @i)",
                new() { ["@t"] = table, ["@c"] = identity.Name, ["@s"] = seed, ["@i"] = increment });
            string t = SqliteWriter.Quote(table), c = SqliteWriter.Quote(identity.Name), literal = "'" + table.Replace("'", "''") + "'";
            // The trigger assigns the next identity only when the insert leaves the column NULL,
            // so an explicit value is kept without IDENTITY_INSERT, which SQL Server requires.
            NonQuery($@"CREATE TRIGGER {SqliteWriter.Quote("__identity_" + table)} AFTER INSERT ON {t} FOR EACH ROW WHEN NEW.{c} IS NULL BEGIN
UPDATE __standin_identity SET last = CASE WHEN last IS NULL THEN seed ELSE last + incr END WHERE tbl = {literal};
UPDATE {t} SET {c} = (SELECT last FROM __standin_identity WHERE tbl = {literal}) WHERE rowid = NEW.rowid;
END", new());
        }
        tables.Remove(table);
    }

    public List<TableColumn> Columns(string table)
    {
        if (tables.TryGetValue(table, out List<TableColumn> columns)) return columns;
        string identity = (string)Scalar("SELECT col FROM __standin_identity WHERE tbl = @t", new() { ["@t"] = table });
        columns = new List<TableColumn>();
        using (var cmd = db.CreateCommand())
        {
            cmd.CommandText = "SELECT name, type FROM pragma_table_info(@t)";
            cmd.Parameters.AddWithValue("@t", table);
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                string name = reader.GetString(0);
                columns.Add(new TableColumn(name, SqlType.Parse(reader.GetString(1)), string.Equals(name, identity, StringComparison.OrdinalIgnoreCase)));
            }
        }
        if (columns.Count == 0) throw new StandInException($"Invalid object name '{table}'.");
        tables[table] = columns;
        return columns;
    }

    public TableColumn Column(string table, string column)
    {
        try
        {
            return Columns(table).FirstOrDefault(c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase));
        }
        catch (StandInException)
        {
            return null;
        }
    }

    // ---------------------------------------------------------------- SQLite

    sealed record SqliteColumn(string Name, SqlType Declared);

    SqliteCommand Command(string sql, Dictionary<string, object> parameters)
    {
        var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in parameters)
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return cmd;
    }

    int NonQuery(string sql, Dictionary<string, object> parameters)
    {
        using var cmd = Command(sql, parameters);
        return Run(() => cmd.ExecuteNonQuery());
    }

    object Scalar(string sql, Dictionary<string, object> parameters)
    {
        using var cmd = Command(sql, parameters);
        object value = Run(() => cmd.ExecuteScalar());
        return value is DBNull ? null : value;
    }

    List<object[]> Rows(string sql, Dictionary<string, object> parameters, out SqliteColumn[] columns)
    {
        using var cmd = Command(sql, parameters);
        using var reader = Run(() => cmd.ExecuteReader());
        var rows = new List<object[]>();
        columns = null;
        while (reader.Read())
        {
            columns ??= Describe(reader);
            var row = new object[reader.FieldCount];
            for (int i = 0; i < row.Length; i++)
                row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            rows.Add(row);
        }
        columns ??= Describe(reader);
        return rows;
    }

    static SqliteColumn[] Describe(SqliteDataReader reader)
    {
        var columns = new SqliteColumn[reader.FieldCount];
        for (int i = 0; i < columns.Length; i++)
        {
            SqlType declared;
            try { declared = SqlType.FromDeclaration(reader.GetDataTypeName(i)); }
            catch (InvalidOperationException) { declared = null; }
            columns[i] = new SqliteColumn(reader.GetName(i), declared);
        }
        return columns;
    }

    static T Run<T>(Func<T> action)
    {
        try
        {
            return action();
        }
        catch (SqliteException e)
        {
            throw new StandInException(e.Message);
        }
    }
}
