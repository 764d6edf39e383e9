// Stand-in for SQL Server: the column and variable types it knows, and SQL Server's conversions
// between them. Values are kept in SQLite as integers, reals, text or blobs ("storage form").
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

internal enum TypeKind { Variant, Int32, Int64, Int16, Byte, Bool, DateTime, Guid, String, Decimal, Double, Binary }

internal sealed class SqlType
{
    /// <summary>
    /// Times are kept to whole milliseconds, so DATETIME values here keep .001 and .002. SQL
    /// Server's datetime rounds to steps of .000, .003 and .007 seconds, and its datetime2 keeps up
    /// to 100 nanoseconds.
    /// </summary>
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly DateTime MinDate = new DateTime(1753, 1, 1), MaxDate = new DateTime(9999, 12, 31, 23, 59, 59, 997);

    public string Name { get; }
    public int Length { get; }
    public TypeKind Kind { get; }

    public SqlType(string name, int length = 0)
    {
        Name = name.ToUpperInvariant();
        Length = length;
        Kind = KindOf(Name);
    }

    public static readonly SqlType Int = new("INT"), BigInt = new("BIGINT"), Bit = new("BIT"), DateTime2 = new("DATETIME"),
        NVarChar = new("NVARCHAR"), UniqueIdentifier = new("UNIQUEIDENTIFIER"), Decimal = new("DECIMAL"), Float = new("FLOAT");

    /// <summary>Text for CREATE TABLE, which SQLite reports back as the column's declared type.</summary>
    public string Declaration => Length > 0 ? $"{Name}({Length})" : Length < 0 ? $"{Name}(-1)" : Name;
    public bool IsText => Kind == TypeKind.String;
    public Type ClrType => Kind switch
    {
        TypeKind.Int32 => typeof(int), TypeKind.Int64 => typeof(long), TypeKind.Int16 => typeof(short), TypeKind.Byte => typeof(byte),
        TypeKind.Bool => typeof(bool), TypeKind.DateTime => typeof(DateTime), TypeKind.Guid => typeof(Guid), TypeKind.String => typeof(string),
        TypeKind.Decimal => typeof(decimal), TypeKind.Double => typeof(double), TypeKind.Binary => typeof(byte[]), _ => typeof(object)
    };

    static TypeKind KindOf(string name) => name switch
    {
        "INT" or "INTEGER" => TypeKind.Int32,
        "BIGINT" => TypeKind.Int64,
        "SMALLINT" => TypeKind.Int16,
        "TINYINT" => TypeKind.Byte,
        "BIT" => TypeKind.Bool,
        "DATETIME" or "DATETIME2" or "SMALLDATETIME" or "DATE" => TypeKind.DateTime,
        "UNIQUEIDENTIFIER" => TypeKind.Guid,
        "CHAR" or "VARCHAR" or "NCHAR" or "NVARCHAR" or "TEXT" or "NTEXT" or "SYSNAME" or "XML" => TypeKind.String,
        "DECIMAL" or "NUMERIC" or "MONEY" or "SMALLMONEY" => TypeKind.Decimal,
        "FLOAT" or "REAL" => TypeKind.Double,
        "BINARY" or "VARBINARY" or "IMAGE" => TypeKind.Binary,
        _ => TypeKind.Variant
    };

    /// <summary>A T-SQL type as ScriptDom parsed it.</summary>
    public static SqlType From(DataTypeReference type)
    {
        string name = type is SqlDataTypeReference sql && sql.SqlDataTypeOption != SqlDataTypeOption.None
            ? sql.SqlDataTypeOption.ToString() : type.Name.BaseIdentifier.Value;
        int length = 0;
        if (type is ParameterizedDataTypeReference p && p.Parameters.Count > 0)
            length = p.Parameters[0] is MaxLiteral ? -1 : int.Parse(p.Parameters[0].Value, CultureInfo.InvariantCulture);
        return new SqlType(name, name.ToUpperInvariant() is "DECIMAL" or "NUMERIC" or "FLOAT" ? 0 : length);
    }

    /// <summary>A type written as text ("NVARCHAR(50)", "NVARCHAR(MAX)", "INT").</summary>
    public static SqlType Parse(string declared)
    {
        int paren = declared.IndexOf('(');
        string name = (paren < 0 ? declared : declared[..paren]).Trim();
        int length = 0;
        if (paren > 0)
        {
            string arg = declared[(paren + 1)..].TrimEnd(')').Split(',')[0].Trim();
            length = arg.Equals("MAX", StringComparison.OrdinalIgnoreCase) ? -1 : int.TryParse(arg, out int n) ? n : 0;
        }
        return new SqlType(name, length);
    }

    /// <summary>A declared type as SQLite reports it; null when it is none of SQL Server's.</summary>
    public static SqlType FromDeclaration(string declared)
    {
        if (string.IsNullOrEmpty(declared)) return null;
        SqlType type = Parse(declared);
        return type.Kind == TypeKind.Variant || type.Name is "INTEGER" or "TEXT" or "REAL" ? null : type;
    }

    /// <summary>The type SQL Server gives a parameter value from the calling program.</summary>
    public static SqlType Of(object value) => value switch
    {
        int => Int, long => BigInt, short => new("SMALLINT"), byte => new("TINYINT"), bool => Bit,
        DateTime => DateTime2, Guid => UniqueIdentifier, decimal => Decimal, double or float => Float,
        byte[] => new("VARBINARY", -1), string => NVarChar, _ => new("SQL_VARIANT")
    };

    /// <summary>Converts a program value or a stored value to this type's storage form, as SQL Server converts.</summary>
    public object ToStorage(object value)
    {
        if (value == null || value is DBNull) return null;
        switch (Kind)
        {
            case TypeKind.Int32: case TypeKind.Int64: case TypeKind.Int16: case TypeKind.Byte:
                return value switch
                {
                    bool b => b ? 1L : 0L,
                    string s => s.Trim().Length == 0 ? 0L : long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long n)
                        ? n : throw Fail(s),
                    double d => (long)Math.Truncate(d),
                    decimal m => (long)Math.Truncate(m),
                    DateTime or Guid or byte[] => throw Fail(value),
                    _ => Convert.ToInt64(value, CultureInfo.InvariantCulture)
                };
            case TypeKind.Bool:
                return value switch
                {
                    bool b => b ? 1L : 0L,
                    string s => s.Trim().ToUpperInvariant() switch
                    {
                        "TRUE" => 1L, "FALSE" => 0L,
                        var t => double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (d != 0 ? 1L : 0L) : throw Fail(s)
                    },
                    DateTime or Guid or byte[] => throw Fail(value),
                    _ => Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0 ? 1L : 0L
                };
            case TypeKind.DateTime:
                DateTime date = value switch
                {
                    DateTime d => d,
                    string s => DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : throw Fail(s),
                    long or int or double => new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(value, CultureInfo.InvariantCulture)),
                    _ => throw Fail(value)
                };
                // Every date kind is held to datetime's range of 1753 to 9999 here. SQL Server's
                // DATE and DATETIME2 accept dates from year 1, and its SMALLDATETIME accepts only
                // 1900 to 2079.
                if (date < MinDate || date > MaxDate)
                    throw new StandInException("SqlDateTime overflow. Must be between 1/1/1753 12:00:00 AM and 12/31/9999 11:59:59 PM.");
                return FormatDate(date);
            case TypeKind.Guid:
                return value switch
                {
                    Guid g => g.ToString("D").ToUpperInvariant(),
                    string s => Guid.TryParse(s, out Guid g) ? g.ToString("D").ToUpperInvariant() : throw Fail(s),
                    _ => throw Fail(value)
                };
            case TypeKind.String:
                string text = value switch
                {
                    string s => s,
                    DateTime d => FormatDate(d),
                    Guid g => g.ToString("D").ToUpperInvariant(),
                    bool b => b ? "1" : "0",
                    byte[] => throw Fail(value),
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => value.ToString()
                };
                // A length of 0, as from CAST(x AS NVARCHAR) with no length, leaves the text
                // whole; SQL Server's CAST and CONVERT use 30 there. A longer value is cut to the
                // declared length with no error, while SQL Server stops an INSERT or UPDATE of a
                // too-long string into a column with a truncation error.
                return Length > 0 && text.Length > Length ? text[..Length] : text;
            // DECIMAL, NUMERIC and MONEY are stored as doubles with no precision or scale. Sums
            // such as 0.1 + 0.2 can come out inexact, and nothing is rounded to a column's scale,
            // unlike SQL Server's exact decimal types.
            case TypeKind.Decimal: case TypeKind.Double:
                return value switch
                {
                    bool b => b ? 1.0 : 0.0,
                    string s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : throw Fail(s),
                    DateTime or Guid or byte[] => throw Fail(value),
                    _ => Convert.ToDouble(value, CultureInfo.InvariantCulture)
                };
            case TypeKind.Binary:
                return value is byte[] ? value : value is string str ? System.Text.Encoding.Unicode.GetBytes(str) : throw Fail(value);
            default:
                return Natural(value);
        }
    }

    /// <summary>The storage form of a program value whose SQL type is not known.</summary>
    public static object Natural(object value) => value switch
    {
        null or DBNull => null,
        DateTime d => FormatDate(d),
        Guid g => g.ToString("D").ToUpperInvariant(),
        bool b => b ? 1L : 0L,
        int or long or short or byte => Convert.ToInt64(value, CultureInfo.InvariantCulture),
        float or double or decimal => Convert.ToDouble(value, CultureInfo.InvariantCulture),
        _ => value
    };

    /// <summary>Converts a stored value to the value SqlClient hands out for this type.</summary>
    public object FromStorage(object stored)
    {
        if (stored == null || stored is DBNull) return DBNull.Value;
        switch (Kind)
        {
            case TypeKind.Int32: return Convert.ToInt32(ToStorage(stored), CultureInfo.InvariantCulture);
            case TypeKind.Int64: return Convert.ToInt64(ToStorage(stored), CultureInfo.InvariantCulture);
            case TypeKind.Int16: return Convert.ToInt16(ToStorage(stored), CultureInfo.InvariantCulture);
            case TypeKind.Byte: return Convert.ToByte(ToStorage(stored), CultureInfo.InvariantCulture);
            case TypeKind.Bool: return (long)ToStorage(stored) != 0;
            case TypeKind.DateTime: return DateTime.ParseExact((string)ToStorage(stored), DateFormat, CultureInfo.InvariantCulture);
            case TypeKind.Guid: return Guid.Parse((string)ToStorage(stored));
            case TypeKind.String: return ToStorage(stored);
            case TypeKind.Decimal: return Convert.ToDecimal(ToStorage(stored), CultureInfo.InvariantCulture);
            case TypeKind.Double: return ToStorage(stored);
            case TypeKind.Binary: return ToStorage(stored);
            default: return stored is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : stored;
        }
    }

    public static string FormatDate(DateTime date) => date.ToString(DateFormat, CultureInfo.InvariantCulture);

    StandInException Fail(object value) =>
        new($"Conversion failed when converting the value '{value}' to data type {Name.ToLowerInvariant()}.");
}

/// <summary>The error a statement raises, as SqlException would carry it.</summary>
public sealed class StandInException : System.Data.Common.DbException
{
    public StandInException(string message) : base(message) { }
}
