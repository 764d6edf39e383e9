// Stand-in for SQL Server: writes one T-SQL statement or expression, as ScriptDom parsed it, as
// SQLite SQL. T-SQL variables become bound parameters; SQL Server's functions become the
// application functions of Functions.cs.
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>A result column as the SELECT list names it: its name, its inferred type, or a '*'.</summary>
internal sealed record ColumnInfo(string Name, SqlType Type, bool Star);

/// <summary>What a FROM name stands for: a table, or the columns of a derived table or CTE.</summary>
internal sealed record Source(string Table, List<ColumnInfo> Columns);

internal sealed class SqliteWriter
{
    readonly Engine engine;
    readonly Scope scope;
    readonly List<Dictionary<string, Source>> tableScopes = new();
    readonly Dictionary<string, List<ColumnInfo>> cteColumns = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<ScalarSubquery, SqlType> subqueryTypes = new();
    readonly Dictionary<string, string> parameterNames = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, object> Parameters = new();
    // GETDATE() is read once per statement, as SQL Server's runtime constants are.
    readonly DateTime now = DateTime.Now;
    int hidden;

    public SqliteWriter(Engine engine, Scope scope)
    {
        this.engine = engine;
        this.scope = scope;
    }

    public const string HiddenPrefix = "__expr";
    public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    static string Last(MultiPartIdentifier id) => id.Identifiers[id.Identifiers.Count - 1].Value;
    static NotSupportedException Unsupported(TSqlFragment f) => new($"The SQL Server stand-in does not support {f.GetType().Name} (line {f.StartLine}).");

    string Bind(string key, object storageValue)
    {
        if (!parameterNames.TryGetValue(key, out string name))
            parameterNames[key] = name = "@p" + parameterNames.Count;
        Parameters[name] = storageValue;
        return name;
    }

    // ---------------------------------------------------------------- statements

    public string Select(SelectStatement s, List<ColumnInfo> columns)
    {
        if (s.Into != null) throw Unsupported(s);
        return Ctes(s.WithCtesAndXmlNamespaces) + Query(s.QueryExpression, columns);
    }

    string Ctes(WithCtesAndXmlNamespaces with)
    {
        if (with == null || with.CommonTableExpressions.Count == 0) return string.Empty;
        return "WITH RECURSIVE " + string.Join(", ", with.CommonTableExpressions.Select(cte =>
        {
            var columns = cteColumns[cte.ExpressionName.Value] = new List<ColumnInfo>();
            string query = Query(cte.QueryExpression, columns);
            if (cte.Columns.Count > 0)
                cteColumns[cte.ExpressionName.Value] = cte.Columns.Select((c, i) => new ColumnInfo(c.Value, i < columns.Count ? columns[i].Type : null, false)).ToList();
            return Quote(cte.ExpressionName.Value)
                + (cte.Columns.Count > 0 ? " (" + string.Join(", ", cte.Columns.Select(c => Quote(c.Value))) + ")" : string.Empty)
                + " AS (" + query + ")";
        })) + " ";
    }

    public string Query(QueryExpression q, List<ColumnInfo> columns)
    {
        switch (q)
        {
            case QuerySpecification spec:
                return Spec(spec, columns);
            case BinaryQueryExpression union when union.BinaryQueryExpressionType == BinaryQueryExpressionType.Union:
                return Member(union.FirstQueryExpression, columns) + (union.All ? " UNION ALL " : " UNION ")
                    + Member(union.SecondQueryExpression, null) + OrderAndLimit(union.OrderByClause, null);
            default:
                throw Unsupported(q);
        }
    }

    string Member(QueryExpression q, List<ColumnInfo> columns) =>
        q is QuerySpecification s && s.OrderByClause == null && s.TopRowFilter == null
            ? Spec(s, columns) : "SELECT * FROM (" + Query(q, columns) + ")";

    string Spec(QuerySpecification s, List<ColumnInfo> columns)
    {
        tableScopes.Add(new Dictionary<string, Source>(StringComparer.OrdinalIgnoreCase));
        try
        {
            bool forXml = s.ForClause is XmlForClause;
            if (s.ForClause != null && !forXml) throw Unsupported(s.ForClause);
            string from = s.FromClause == null ? string.Empty : " FROM " + string.Join(", ", s.FromClause.TableReferences.Select(TableRef));
            var sql = new StringBuilder("SELECT ");
            if (s.UniqueRowFilter == UniqueRowFilter.Distinct) sql.Append("DISTINCT ");
            // Only the single value of each row is taken, and the rows are joined as they are. A
            // PATH element name, TYPE or any other FOR XML option has no effect here, and
            // characters such as & and < stay as they are, while SQL Server's FOR XML PATH('')
            // writes them as &amp; and &lt;.
            sql.Append(forXml ? Expr(((SelectScalarExpression)s.SelectElements.Single()).Expression) + " AS \"v\"" : Elements(s.SelectElements, columns));
            sql.Append(from);
            sql.Append(Where(s.WhereClause));
            if (s.GroupByClause != null)
                sql.Append(" GROUP BY ").Append(string.Join(", ", s.GroupByClause.GroupingSpecifications.Select(g =>
                    g is ExpressionGroupingSpecification e ? Expr(e.Expression) : throw Unsupported(g))));
            if (s.HavingClause != null || s.OffsetClause != null) throw Unsupported(s);
            sql.Append(OrderAndLimit(s.OrderByClause, s.TopRowFilter));
            // FOR XML PATH('') joins the rows' single value into one string.
            return forXml ? "SELECT group_concat(\"v\", '') FROM (" + sql + ")" : sql.ToString();
        }
        finally
        {
            tableScopes.RemoveAt(tableScopes.Count - 1);
        }
    }

    string Elements(IList<SelectElement> elements, List<ColumnInfo> columns)
    {
        var parts = new List<string>();
        foreach (SelectElement element in elements)
        {
            switch (element)
            {
                case SelectStarExpression star:
                    parts.Add(star.Qualifier == null ? "*" : Quote(Last(star.Qualifier)) + ".*");
                    columns?.Add(new ColumnInfo(null, null, true));
                    break;
                case SelectScalarExpression scalar:
                    string name = scalar.ColumnName?.Value
                        ?? (scalar.Expression is ColumnReferenceExpression c && c.ColumnType == ColumnType.Regular ? Last(c.MultiPartIdentifier) : null);
                    parts.Add(Expr(scalar.Expression) + " AS " + Quote(name ?? HiddenPrefix + hidden++));
                    columns?.Add(new ColumnInfo(name ?? string.Empty, Infer(scalar.Expression), false));
                    break;
                case SelectSetVariable set:
                    parts.Add(Expr(set.Expression) + " AS " + Quote(HiddenPrefix + hidden++));
                    columns?.Add(new ColumnInfo(set.Variable.Name, Infer(set.Expression), false));
                    break;
                default:
                    throw Unsupported(element);
            }
        }
        return string.Join(", ", parts);
    }

    string OrderAndLimit(OrderByClause order, TopRowFilter top)
    {
        var sql = new StringBuilder();
        if (order != null)
            sql.Append(" ORDER BY ").Append(string.Join(", ", order.OrderByElements.Select(o =>
                Expr(o.Expression) + (o.SortOrder == SortOrder.Descending ? " DESC" : o.SortOrder == SortOrder.Ascending ? " ASC" : string.Empty))));
        if (top != null)
        {
            if (top.Percent || top.WithTies) throw Unsupported(top);
            sql.Append(" LIMIT ").Append(Expr(top.Expression));
        }
        return sql.ToString();
    }

    string TableRef(TableReference t)
    {
        switch (t)
        {
            case NamedTableReference named:
                // Only the last part of the name is used, so dbo.Orders and sales.Orders both
                // reach the table Orders. SQL Server keeps tables of different schemas apart.
                string table = named.SchemaObject.BaseIdentifier.Value;
                string alias = named.Alias?.Value;
                tableScopes[^1][alias ?? table] = new Source(cteColumns.ContainsKey(table) ? null : table, cteColumns.GetValueOrDefault(table));
                return Quote(table) + (alias != null ? " AS " + Quote(alias) : string.Empty);
            case QualifiedJoin join:
                string kind = join.QualifiedJoinType switch
                {
                    QualifiedJoinType.Inner => "INNER JOIN",
                    QualifiedJoinType.LeftOuter => "LEFT OUTER JOIN",
                    QualifiedJoinType.RightOuter => "RIGHT OUTER JOIN",
                    _ => throw Unsupported(join)
                };
                // SQL Server's "A JOIN B JOIN C ON .. ON .." nests the second join; SQLite takes it in parentheses.
                return TableRef(join.FirstTableReference) + " " + kind + " " + Nested(join.SecondTableReference) + " ON " + Bool(join.SearchCondition);
            case JoinParenthesisTableReference paren:
                return "(" + TableRef(paren.Join) + ")";
            case QueryDerivedTable derived when derived.Columns.Count == 0:
                var derivedColumns = new List<ColumnInfo>();
                string query = Query(derived.QueryExpression, derivedColumns);
                tableScopes[^1][derived.Alias.Value] = new Source(null, derivedColumns);
                return "(" + query + ") AS " + Quote(derived.Alias.Value);
            default:
                throw Unsupported(t);
        }
    }

    string Nested(TableReference t) => t is JoinTableReference ? "(" + TableRef(t) + ")" : TableRef(t);

    static string TargetName(TableReference target) =>
        target is NamedTableReference n ? n.SchemaObject.BaseIdentifier.Value : throw Unsupported(target);

    /// <summary>The table an UPDATE or DELETE changes; no FROM, OUTPUT or TOP is taken.</summary>
    static string TargetName(UpdateDeleteSpecificationBase spec) =>
        spec.FromClause != null || spec.OutputClause != null || spec.OutputIntoClause != null || spec.TopRowFilter != null
            ? throw Unsupported(spec) : TargetName(spec.Target);

    /// <summary>Writes with the target table's columns in scope.</summary>
    string InTable(string table, Func<string> write)
    {
        tableScopes.Add(new Dictionary<string, Source>(StringComparer.OrdinalIgnoreCase) { [table] = new Source(table, null) });
        try
        {
            return write();
        }
        finally
        {
            tableScopes.RemoveAt(tableScopes.Count - 1);
        }
    }

    string Where(WhereClause where) => where == null ? string.Empty : " WHERE " + Bool(where.SearchCondition);

    string Converted(SqlType type, string expression) =>
        $"tsql_convert('{type.Name}', {type.Length}, {expression})";

    public string Insert(InsertStatement s, out string table)
    {
        InsertSpecification spec = s.InsertSpecification;
        if (spec.OutputClause != null || spec.OutputIntoClause != null || spec.TopRowFilter != null) throw Unsupported(spec);
        string name = table = TargetName(spec.Target);
        List<TableColumn> all = engine.Columns(name);
        List<TableColumn> targets = spec.Columns.Count > 0
            ? spec.Columns.Select(c => engine.Column(name, Last(c.MultiPartIdentifier)) ?? throw new StandInException($"Invalid column name '{Last(c.MultiPartIdentifier)}'.")).ToList()
            : all.Where(c => !c.Identity).ToList();
        var sql = new StringBuilder(Ctes(s.WithCtesAndXmlNamespaces));
        sql.Append("INSERT INTO ").Append(Quote(table));
        switch (spec.InsertSource)
        {
            case ValuesInsertSource values when !values.IsDefaultValues:
                sql.Append(" (").Append(string.Join(", ", targets.Select(c => Quote(c.Name)))).Append(") VALUES ");
                sql.Append(string.Join(", ", values.RowValues.Select(row =>
                {
                    // One message covers both mismatches. When the VALUES rows are short, SQL
                    // Server instead reports that there are more columns in the INSERT statement
                    // than values.
                    if (row.ColumnValues.Count != targets.Count)
                        throw new StandInException("There are fewer columns in the INSERT statement than values specified in the VALUES clause.");
                    return "(" + string.Join(", ", row.ColumnValues.Select((v, i) => Converted(targets[i].Type, Expr(v)))) + ")";
                })));
                return sql.ToString();
            case SelectInsertSource select:
                sql.Append(" (").Append(string.Join(", ", targets.Select(c => Quote(c.Name)))).Append(") ");
                // The SELECT's values go in as SQLite yields them, with no tsql_convert to each
                // column's type as the VALUES form has, and with no check of the column count.
                // Nothing is converted or truncated here and no conversion error comes, while SQL
                // Server converts to the column types and fails on values it cannot convert.
                return sql.Append(Query(select.Select, null)).ToString();
            default:
                throw Unsupported(spec.InsertSource);
        }
    }

    public string Update(UpdateStatement s)
    {
        UpdateSpecification spec = s.UpdateSpecification;
        string table = TargetName(spec);
        return Ctes(s.WithCtesAndXmlNamespaces) + "UPDATE " + Quote(table) + " SET " + InTable(table, () => string.Join(", ", spec.SetClauses.Select(clause =>
        {
            if (clause is not AssignmentSetClause set || set.Column == null || set.Variable != null || set.AssignmentKind != AssignmentKind.Equals)
                throw Unsupported(clause);
            string name = Last(set.Column.MultiPartIdentifier);
            TableColumn column = engine.Column(table, name) ?? throw new StandInException($"Invalid column name '{name}'.");
            return Quote(column.Name) + " = " + Converted(column.Type, Expr(set.NewValue));
        })) + Where(spec.WhereClause));
    }

    public string Delete(DeleteStatement s)
    {
        string table = TargetName(s.DeleteSpecification);
        return Ctes(s.WithCtesAndXmlNamespaces) + "DELETE FROM " + Quote(table) + InTable(table, () => Where(s.DeleteSpecification.WhereClause));
    }

    // ---------------------------------------------------------------- expressions

    public string Expr(ScalarExpression e)
    {
        switch (e)
        {
            case ColumnReferenceExpression c:
                if (c.ColumnType == ColumnType.Wildcard) return "*";
                var ids = c.MultiPartIdentifier.Identifiers;
                return ids.Count >= 2 ? Quote(ids[^2].Value) + "." + Quote(ids[^1].Value) : Quote(ids[0].Value);
            case IntegerLiteral i:
                return i.Value;
            case StringLiteral s:
                return "'" + s.Value.Replace("'", "''") + "'";
            case NullLiteral:
                return "NULL";
            case VariableReference v:
                return Bind(v.Name, scope.Get(v.Name).Value);
            case ParenthesisExpression p:
                return "(" + Expr(p.Expression) + ")";
            case UnaryExpression u when u.UnaryExpressionType == UnaryExpressionType.Negative:
                return "(-" + Expr(u.Expression) + ")";
            case BinaryExpression b:
                string l = Expr(b.FirstExpression), r = Expr(b.SecondExpression);
                // Division is left to SQLite, where a division by zero gives NULL. SQL Server
                // raises a divide-by-zero error instead.
                return b.BinaryExpressionType switch
                {
                    BinaryExpressionType.Add => $"tsql_add({l}, {r})",
                    BinaryExpressionType.Subtract => $"({l} - {r})",
                    BinaryExpressionType.Multiply => $"({l} * {r})",
                    BinaryExpressionType.Divide => $"({l} / {r})",
                    _ => throw Unsupported(b)
                };
            case FunctionCall f:
                return Function(f);
            case CastCall cast:
                return Converted(SqlType.From(cast.DataType), Expr(cast.Parameter));
            case SearchedCaseExpression sc:
                return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Bool(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
                    + (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : string.Empty) + " END";
            case SimpleCaseExpression sc:
                return "CASE " + Expr(sc.InputExpression) + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Expr(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
                    + (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : string.Empty) + " END";
            case CoalesceExpression co:
                return "coalesce(" + string.Join(", ", co.Expressions.Select(Expr)) + ")";
            case ScalarSubquery sub:
                var columns = new List<ColumnInfo>();
                string query = Query(sub.QueryExpression, columns);
                subqueryTypes[sub] = columns.Count == 1 ? columns[0].Type : null;
                return "(" + query + ")";
            default:
                throw Unsupported(e);
        }
    }

    static string PartName(ScalarExpression e) => e switch
    {
        ColumnReferenceExpression c => Last(c.MultiPartIdentifier),
        StringLiteral s => s.Value,
        IdentifierLiteral i => i.Value,
        _ => throw Unsupported(e)
    };

    string Function(FunctionCall f)
    {
        if (f.CallTarget != null) throw Unsupported(f);
        string name = f.FunctionName.Value.ToUpperInvariant();
        var args = f.Parameters;
        string Arg(int i) => Expr(args[i]);
        if (f.UniqueRowFilter == UniqueRowFilter.Distinct) throw Unsupported(f);
        // ISNULL becomes ifnull, which keeps the second value's own type and length. SQL Server
        // converts the result to the first argument's type, so ISNULL(@c, 'abcdef') with @c
        // NVARCHAR(2) gives 'ab' there. A third CHARINDEX argument, the start position, is ignored
        // here. REPLACE matches case exactly, while SQL Server's default case-insensitive
        // collation also replaces 'b' in 'ABC'. A negative LEFT length gives no error here, where
        // SQL Server raises one.
        string call = name switch
        {
            "GETDATE" => Bind("GETDATE()", SqlType.FormatDate(now)),
            "SCOPE_IDENTITY" => Bind("SCOPE_IDENTITY()", engine.ScopeIdentity),
            "DATEADD" => $"tsql_dateadd('{PartName(args[0])}', {Arg(1)}, {Arg(2)})",
            "DATEDIFF" => $"tsql_datediff('{PartName(args[0])}', {Arg(1)}, {Arg(2)})",
            "ISNULL" => $"ifnull({Arg(0)}, {Arg(1)})",
            "CHARINDEX" => $"instr(lower({Arg(1)}), lower({Arg(0)}))",
            "LEFT" => $"substr({Arg(0)}, 1, {Arg(1)})",
            "STUFF" => $"tsql_stuff({Arg(0)}, {Arg(1)}, {Arg(2)}, {Arg(3)})",
            "COUNT" or "MAX" or "MIN" or "SUM" or "LTRIM" or "RTRIM" or "REPLACE" or "ROW_NUMBER" =>
                name.ToLowerInvariant() + "(" + string.Join(", ", args.Select(Expr)) + ")",
            _ => throw Unsupported(f)
        };
        if (f.OverClause == null) return call;
        var over = new List<string>();
        if (f.OverClause.Partitions.Count > 0) over.Add("PARTITION BY " + string.Join(", ", f.OverClause.Partitions.Select(Expr)));
        if (f.OverClause.OrderByClause != null) over.Add(OrderAndLimit(f.OverClause.OrderByClause, null).Trim());
        return call + " OVER (" + string.Join(" ", over) + ")";
    }

    public string Bool(BooleanExpression b)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
                string op = c.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=",
                    BooleanComparisonType.GreaterThan => ">",
                    BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => ">=",
                    BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => "<=",
                    _ => "<>"
                };
                string first = Expr(c.FirstExpression), second = Expr(c.SecondExpression);
                // As SQL Server does, text compared with a number is converted to that number's type ('' is 0).
                SqlType firstType = Infer(c.FirstExpression), secondType = Infer(c.SecondExpression);
                if (firstType?.IsText == true && IsInteger(secondType)) first = Converted(secondType, first);
                else if (secondType?.IsText == true && IsInteger(firstType)) second = Converted(firstType, second);
                return "(" + first + " " + op + " " + second + ")";
            case BooleanBinaryExpression bin:
                return "(" + Bool(bin.FirstExpression) + (bin.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bin.SecondExpression) + ")";
            case BooleanNotExpression not:
                return "(NOT " + Bool(not.Expression) + ")";
            case BooleanParenthesisExpression paren:
                return "(" + Bool(paren.Expression) + ")";
            case BooleanIsNullExpression isNull:
                return "(" + Expr(isNull.Expression) + (isNull.IsNot ? " IS NOT NULL)" : " IS NULL)");
            case InPredicate inP:
                string list = inP.Subquery != null ? Query(inP.Subquery.QueryExpression, null) : string.Join(", ", inP.Values.Select(Expr));
                return "(" + Expr(inP.Expression) + (inP.NotDefined ? " NOT IN (" : " IN (") + list + "))";
            // SQL Server's [a-c] and [^a] character ranges in a pattern are matched as literal
            // text by SQLite's LIKE.
            case LikePredicate like:
                // SQLite's LIKE, as SQL Server's default collation, compares without case.
                return "(" + Expr(like.FirstExpression) + (like.NotDefined ? " NOT LIKE " : " LIKE ") + Expr(like.SecondExpression)
                    + (like.EscapeExpression != null ? " ESCAPE " + Expr(like.EscapeExpression) : string.Empty) + ")";
            case ExistsPredicate exists:
                return "(EXISTS (" + Query(exists.Subquery.QueryExpression, null) + "))";
            case BooleanTernaryExpression between:
                return "(" + Expr(between.FirstExpression) + (between.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ")
                    + Expr(between.SecondExpression) + " AND " + Expr(between.ThirdExpression) + ")";
            default:
                throw Unsupported(b);
        }
    }

    // ---------------------------------------------------------------- types

    static bool IsInteger(SqlType type) => type?.Kind is TypeKind.Int32 or TypeKind.Int64 or TypeKind.Int16 or TypeKind.Byte or TypeKind.Bool;

    /// <summary>The SQL Server type of an expression where it can be told from the text; else null.</summary>
    public SqlType Infer(ScalarExpression e)
    {
        switch (e)
        {
            case ColumnReferenceExpression c when c.ColumnType == ColumnType.Regular:
                var ids = c.MultiPartIdentifier.Identifiers;
                string qualifier = ids.Count >= 2 ? ids[^2].Value : null;
                for (int level = tableScopes.Count - 1; level >= 0; level--)
                    foreach (var (alias, source) in tableScopes[level])
                    {
                        if (qualifier != null && !string.Equals(alias, qualifier, StringComparison.OrdinalIgnoreCase)) continue;
                        SqlType type = source.Table != null ? engine.Column(source.Table, ids[^1].Value)?.Type
                            : source.Columns?.FirstOrDefault(col => string.Equals(col.Name, ids[^1].Value, StringComparison.OrdinalIgnoreCase))?.Type;
                        if (type != null) return type;
                    }
                return null;
            case StringLiteral: return SqlType.NVarChar;
            // A literal beyond the int range is typed BIGINT here. SQL Server types it as numeric,
            // so 3000000000 becomes numeric(10,0).
            case IntegerLiteral i: return long.Parse(i.Value, CultureInfo.InvariantCulture) is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt;
            case VariableReference v: return scope.Get(v.Name).Type;
            case ParenthesisExpression p: return Infer(p.Expression);
            case UnaryExpression u: return Infer(u.Expression);
            case CastCall cast: return SqlType.From(cast.DataType);
            case SearchedCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression)).Append(sc.ElseExpression == null ? null : Infer(sc.ElseExpression)).FirstOrDefault(t => t != null);
            case SimpleCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression)).Append(sc.ElseExpression == null ? null : Infer(sc.ElseExpression)).FirstOrDefault(t => t != null);
            case CoalesceExpression co: return co.Expressions.Select(Infer).FirstOrDefault(t => t != null);
            case ScalarSubquery sub:
                // Typed when Expr wrote it, with its own FROM in scope.
                return sub.QueryExpression.ForClause != null ? SqlType.NVarChar : subqueryTypes.GetValueOrDefault(sub);
            case BinaryExpression b:
                SqlType l = Infer(b.FirstExpression), r = Infer(b.SecondExpression);
                return b.BinaryExpressionType == BinaryExpressionType.Add && (l?.IsText == true || r?.IsText == true) ? SqlType.NVarChar : l ?? r;
            case FunctionCall f:
                return f.FunctionName.Value.ToUpperInvariant() switch
                {
                    "COUNT" or "CHARINDEX" or "DATEDIFF" => SqlType.Int,
                    "ROW_NUMBER" => SqlType.BigInt,
                    "GETDATE" or "DATEADD" => SqlType.DateTime2,
                    "SCOPE_IDENTITY" => SqlType.Decimal,
                    "LTRIM" or "RTRIM" or "STUFF" or "REPLACE" or "LEFT" => SqlType.NVarChar,
                    "ISNULL" or "MAX" or "MIN" or "SUM" => Infer(f.Parameters[0]),
                    _ => null
                };
            default: return null;
        }
    }
}
