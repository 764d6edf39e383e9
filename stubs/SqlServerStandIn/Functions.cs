// Stand-in for SQL Server: SQL Server's built-in functions and '+' operator, added to SQLite as
// application functions. Dates are stored as text in SqlType.DateFormat.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

internal static class Functions
{
    public static void Register(SqliteConnection db)
    {
        db.CreateFunction("tsql_add", (object a, object b) => Add(Clean(a), Clean(b)), isDeterministic: true);
        db.CreateFunction("tsql_dateadd", (string part, object n, object date) =>
            Clean(n) == null || Clean(date) == null ? null : SqlType.FormatDate(DateAdd(part, Convert.ToInt64(n, CultureInfo.InvariantCulture), ToDate(date))),
            isDeterministic: true);
        // The difference comes back as a 64-bit number however large it is. SQL Server's DATEDIFF
        // returns int and raises an overflow error past that range, as for milliseconds across
        // about 25 days.
        db.CreateFunction("tsql_datediff", (string part, object a, object b) =>
            Clean(a) == null || Clean(b) == null ? null : (object)DateDiff(part, ToDate(a), ToDate(b)), isDeterministic: true);
        db.CreateFunction("tsql_stuff", (object s, object start, object length, object insert) =>
            Stuff(Clean(s), Clean(start), Clean(length), Clean(insert)), isDeterministic: true);
        db.CreateFunction("tsql_convert", (string type, long length, object value) =>
            new SqlType(type, (int)length).ToStorage(Clean(value)), isDeterministic: true);
    }

    static object Clean(object value) => value is DBNull ? null : value;

    /// <summary>'+': joins two strings, otherwise adds numbers (a string operand is converted to a number).</summary>
    static object Add(object a, object b)
    {
        if (a == null || b == null) return null;
        if (a is string sa && b is string sb) return sa + sb;
        if (a is byte[] || b is byte[]) throw new StandInException("Operand type clash in '+'.");
        if (a is string) a = (b is double ? SqlType.Float : SqlType.BigInt).ToStorage(a);
        if (b is string) b = (a is double ? SqlType.Float : SqlType.BigInt).ToStorage(b);
        if (a is double || b is double)
            return Convert.ToDouble(a, CultureInfo.InvariantCulture) + Convert.ToDouble(b, CultureInfo.InvariantCulture);
        // Integers are added as 64-bit values with no check against the operands' own type. INT +
        // INT past 2147483647 gives a larger number here, while SQL Server raises an arithmetic
        // overflow error.
        return Convert.ToInt64(a, CultureInfo.InvariantCulture) + Convert.ToInt64(b, CultureInfo.InvariantCulture);
    }

    static DateTime ToDate(object value) =>
        DateTime.ParseExact((string)SqlType.DateTime2.ToStorage(value), SqlType.DateFormat, CultureInfo.InvariantCulture);

    static string Part(string part) => part.ToLowerInvariant() switch
    {
        "yy" or "yyyy" or "year" => "year", "qq" or "q" or "quarter" => "quarter", "mm" or "m" or "month" => "month",
        "dd" or "d" or "day" or "dy" or "y" or "dayofyear" => "day", "wk" or "ww" or "week" => "week",
        "hh" or "hour" => "hour", "mi" or "n" or "minute" => "minute", "ss" or "s" or "second" => "second",
        "ms" or "millisecond" => "millisecond", _ => throw new StandInException($"'{part}' is not a recognized datepart option.")
    };

    static DateTime DateAdd(string part, long n, DateTime date) => Part(part) switch
    {
        "year" => date.AddYears((int)n), "quarter" => date.AddMonths((int)n * 3), "month" => date.AddMonths((int)n),
        "day" => date.AddDays(n), "week" => date.AddDays(7 * n), "hour" => date.AddHours(n),
        "minute" => date.AddMinutes(n), "second" => date.AddSeconds(n), _ => date.AddMilliseconds(n)
    };

    /// <summary>DATEDIFF counts the boundaries of the part crossed between a and b.</summary>
    static long DateDiff(string part, DateTime a, DateTime b) => Part(part) switch
    {
        "year" => b.Year - a.Year,
        "quarter" => (b.Year * 4 + (b.Month - 1) / 3) - (a.Year * 4 + (a.Month - 1) / 3),
        "month" => (b.Year * 12 + b.Month) - (a.Year * 12 + a.Month),
        "day" => (long)(b.Date - a.Date).TotalDays,
        "week" => ((long)(b.Date - a.Date).TotalDays + (int)a.DayOfWeek - (int)b.DayOfWeek) / 7,
        "hour" => b.Ticks / TimeSpan.TicksPerHour - a.Ticks / TimeSpan.TicksPerHour,
        "minute" => b.Ticks / TimeSpan.TicksPerMinute - a.Ticks / TimeSpan.TicksPerMinute,
        "second" => b.Ticks / TimeSpan.TicksPerSecond - a.Ticks / TimeSpan.TicksPerSecond,
        _ => b.Ticks / TimeSpan.TicksPerMillisecond - a.Ticks / TimeSpan.TicksPerMillisecond
    };

    /// <summary>STUFF(s, start, length, insert): NULL when start is outside the string.</summary>
    static object Stuff(object s, object start, object length, object insert)
    {
        if (s == null || start == null || length == null) return null;
        string text = Convert.ToString(s, CultureInfo.InvariantCulture);
        int from = Convert.ToInt32(start, CultureInfo.InvariantCulture), count = Convert.ToInt32(length, CultureInfo.InvariantCulture);
        if (from < 1 || from > text.Length || count < 0) return null;
        count = Math.Min(count, text.Length - from + 1);
        return text.Remove(from - 1, count).Insert(from - 1, Convert.ToString(insert, CultureInfo.InvariantCulture) ?? string.Empty);
    }
}
