using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;

namespace ZALNERA.SSO.Management.Common
{
    public static class DataReaderExtensions
    {
        /// <summary>
        /// A new T for each row; each column is written to the public property of the same name
        /// (case ignored). NULLs and columns without a property are skipped.
        /// </summary>
        public static List<T> MapToList<T>(this DbDataReader reader) where T : new()
        {
            List<T> list = new List<T>();
            PropertyInfo[] properties = new PropertyInfo[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                PropertyInfo property = typeof(T).GetProperty(reader.GetName(i),
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                properties[i] = property != null && property.CanWrite ? property : null;
            }

            while (reader.Read())
            {
                T item = new T();
                for (int i = 0; i < properties.Length; i++)
                {
                    if (properties[i] == null || reader.IsDBNull(i))
                        continue;
                    Type type = Nullable.GetUnderlyingType(properties[i].PropertyType) ?? properties[i].PropertyType;
                    object value = reader.GetValue(i);
                    properties[i].SetValue(item, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type));
                }
                list.Add(item);
            }
            return list;
        }
    }
}
