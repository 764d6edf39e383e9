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
        private static DbConnection Open()
        {
            DbConnection connection = DbConnectionHelper.GetFactory().CreateConnection();
            connection.ConnectionString = ConfigSettings.GetAppSetting("SSOConnectionString");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        public static int ExecuteSql(string SQLString)
        {
            using (DbConnection connection = Open())
            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = SQLString;
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行查询语句，返回DataSet
        /// </summary>
        public static DataSet Query(string SQLString)
        {
            using (DbConnection connection = Open())
            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = SQLString;
                return Fill(cmd, "ds");
            }
        }

        /// <summary>
        /// 查询结果的计数是否大于0
        /// </summary>
        public static bool Exists(string strSql)
        {
            using (DbConnection connection = Open())
            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = strSql;
                object obj = cmd.ExecuteScalar();
                int cmdresult = (obj == null || obj == System.DBNull.Value) ? 0 : int.Parse(obj.ToString());
                return cmdresult > 0;
            }
        }

        /// <summary>
        /// 执行存储过程，返回DataSet
        /// </summary>
        public static DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, string tableName)
        {
            using (DbConnection connection = Open())
            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = storedProcName;
                cmd.CommandType = CommandType.StoredProcedure;
                foreach (IDataParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
                return Fill(cmd, tableName);
            }
        }

        private static DataSet Fill(DbCommand cmd, string tableName)
        {
            DataSet dataSet = new DataSet();
            using (DbDataAdapter adapter = DbConnectionHelper.GetFactory().CreateDataAdapter())
            {
                adapter.SelectCommand = cmd;
                adapter.Fill(dataSet, tableName);
            }
            return dataSet;
        }
    }
}
