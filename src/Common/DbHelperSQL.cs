/*
 * Each helper opens its own connection on GetFactory's provider with SSOConnectionString, runs one
 * command through Execute, and disposes the command and connection before returning, so nothing is
 * kept between calls. Query and RunProcedure copy their results into a DataSet through a data
 * adapter made by the factory. Exists reads the first column of the first row.
 */
using System;
using System.Data;
using System.Data.Common;
using ZALNERA.SSO.Utility;

namespace ZALNERA.SSO.Management.Common
{
    /// <summary>
    /// Static helpers on the default connection (SSOConnectionString).
    /// </summary>
    public static class DbHelperSQL
    {
        /// <summary>
        /// Runs one command on a new connection to the default database.
        /// </summary>
        private static T Execute<T>(string commandText, Func<DbCommand, T> action)
        {
            using (DbConnection connection = DbConnectionHelper.GetFactory().CreateConnection())
            {
                connection.ConnectionString = ConfigSettings.GetAppSetting("SSOConnectionString");
                connection.Open();
                using (DbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = commandText;
                    // The action runs before the command and connection are disposed, so it must
                    // read its whole result here, as Fill and the Execute calls do.
                    return action(cmd);
                }
            }
        }

        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        public static int ExecuteSql(string SQLString)
        {
            return Execute(SQLString, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// 执行查询语句，返回DataSet
        /// </summary>
        public static DataSet Query(string SQLString)
        {
            return Execute(SQLString, cmd => Fill(cmd, "ds"));
        }

        /// <summary>
        /// 查询结果的计数是否大于0
        /// </summary>
        public static bool Exists(string strSql)
        {
            object obj = Execute(strSql, cmd => cmd.ExecuteScalar());
            // NULL or no row counts as 0; otherwise the value's text is parsed, so 3 gives true
            // and 0 gives false, while 2.5 throws FormatException.
            int cmdresult = (obj == null || obj == DBNull.Value) ? 0 : int.Parse(obj.ToString());
            return cmdresult > 0;
        }

        /// <summary>
        /// 执行存储过程，返回DataSet
        /// </summary>
        public static DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, string tableName)
        {
            return Execute(storedProcName, cmd =>
            {
                cmd.CommandType = CommandType.StoredProcedure;
                foreach (IDataParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
                return Fill(cmd, tableName);
            });
        }

        private static DataSet Fill(DbCommand cmd, string tableName)
        {
            DataSet dataSet = new DataSet();
            using (DbDataAdapter adapter = DbConnectionHelper.GetFactory().CreateDataAdapter())
            {
                adapter.SelectCommand = cmd;
                // Fill names the first result table tableName and any further ones tableName1,
                // tableName2 and so on, for example ds and ds1.
                adapter.Fill(dataSet, tableName);
            }
            return dataSet;
        }
    }
}
