// Stand-in for SQL Server: the data reader over the result sets a batch produced, with SqlClient's
// typing (a getter that SqlClient refuses for the column's type fails here too).
using System.Collections;
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn;

internal sealed class ResultSet
{
    public string[] Names;
    public SqlType[] Types;
    public List<object[]> Rows = new();
}

public sealed class StandInDataReader : DbDataReader
{
    readonly List<ResultSet> results;
    readonly int recordsAffected;
    int current, row = -1;
    bool closed;

    internal StandInDataReader(List<ResultSet> results, int recordsAffected)
    {
        this.results = results;
        this.recordsAffected = recordsAffected;
    }

    ResultSet Set => current < results.Count ? results[current] : null;
    object[] Row => row >= 0 && row < Set.Rows.Count ? Set.Rows[row] : throw new InvalidOperationException("Invalid attempt to read when no data is present.");

    public override int FieldCount => Set?.Names.Length ?? 0;
    public override bool HasRows => Set?.Rows.Count > 0;
    public override bool IsClosed => closed;
    public override int RecordsAffected => recordsAffected;
    public override int Depth => 0;
    public override object this[int ordinal] => GetValue(ordinal);
    public override object this[string name] => GetValue(GetOrdinal(name));

    public override bool Read() => Set != null && ++row < Set.Rows.Count;
    public override bool NextResult()
    {
        current++;
        row = -1;
        return Set != null;
    }
    /// <summary>
    /// Close only sets the flag, so Read, NextResult and the getters still work afterwards, whereas
    /// SqlDataReader throws InvalidOperationException on a closed reader.
    /// </summary>
    public override void Close() => closed = true;

    public override string GetName(int ordinal) => Set.Names[ordinal];
    public override int GetOrdinal(string name)
    {
        int index = Array.IndexOf(Set.Names, name);
        if (index < 0) index = Array.FindIndex(Set.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        return index >= 0 ? index : throw new IndexOutOfRangeException(name);
    }
    public override Type GetFieldType(int ordinal) => Set.Types[ordinal].ClrType;
    public override string GetDataTypeName(int ordinal) => Set.Types[ordinal].Name.ToLowerInvariant();
    public override object GetValue(int ordinal) => Row[ordinal];
    public override int GetValues(object[] values)
    {
        int count = Math.Min(values.Length, FieldCount);
        Array.Copy(Row, values, count);
        return count;
    }
    public override bool IsDBNull(int ordinal) => Row[ordinal] is DBNull;

    public override bool GetBoolean(int ordinal) => (bool)GetValue(ordinal);
    public override byte GetByte(int ordinal) => (byte)GetValue(ordinal);
    /// <summary>
    /// Here GetChar returns the first character of a string value, while SqlDataReader does not
    /// support GetChar and throws NotSupportedException.
    /// </summary>
    public override char GetChar(int ordinal) => ((string)GetValue(ordinal))[0];
    public override DateTime GetDateTime(int ordinal) => (DateTime)GetValue(ordinal);
    public override decimal GetDecimal(int ordinal) => (decimal)GetValue(ordinal);
    public override double GetDouble(int ordinal) => (double)GetValue(ordinal);
    public override float GetFloat(int ordinal) => (float)GetValue(ordinal);
    public override Guid GetGuid(int ordinal) => (Guid)GetValue(ordinal);
    public override short GetInt16(int ordinal) => (short)GetValue(ordinal);
    public override int GetInt32(int ordinal) => (int)GetValue(ordinal);
    public override long GetInt64(int ordinal) => (long)GetValue(ordinal);
    public override string GetString(int ordinal) => (string)GetValue(ordinal);

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
    {
        var bytes = (byte[])GetValue(ordinal);
        if (buffer == null) return bytes.Length;
        int count = (int)Math.Max(0, Math.Min(length, bytes.Length - dataOffset));
        Array.Copy(bytes, dataOffset, buffer, bufferOffset, count);
        return count;
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
    {
        string text = GetString(ordinal);
        if (buffer == null) return text.Length;
        int count = (int)Math.Max(0, Math.Min(length, text.Length - dataOffset));
        text.CopyTo((int)dataOffset, buffer, bufferOffset, count);
        return count;
    }

    public override IEnumerator GetEnumerator() => new DbEnumerator(this);
}
