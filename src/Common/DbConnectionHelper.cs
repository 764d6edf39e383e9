/*
 * Holds a single connection, opened once in the constructor on the factory GetFactory picks, and
 * hands out text commands on it and parameters from the same factory. Any failure while creating
 * or opening the connection is swallowed and the connection dropped, so callers test HasConnection
 * before CreateTextCommand. Dispose closes the connection and can be called more than once.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace ZALNERA.SSO.Management.Common
{
    /// <summary>
    /// Opens one connection when it is created and hands out commands and parameters on it.
    /// HasConnection is false when the connection could not be opened.
    /// </summary>
    public class DbConnectionHelper : IDisposable
    {
        public const string ProviderName = "System.Data.SqlClient";

        private readonly DbProviderFactory m_Factory;
        private DbConnection m_Connection;

        public DbConnectionHelper(string connectionString)
        {
            m_Factory = GetFactory();
            try
            {
                m_Connection = m_Factory.CreateConnection();
                m_Connection.ConnectionString = connectionString;
                m_Connection.Open();
            }
            catch (Exception)
            {
                if (m_Connection != null)
                {
                    m_Connection.Dispose();
                    m_Connection = null;
                }
            }
        }

        /// <summary>
        /// The factory the calling program registered as System.Data.SqlClient, else SqlClient's own.
        /// </summary>
        public static DbProviderFactory GetFactory()
        {
            DbProviderFactory factory;
            return DbProviderFactories.TryGetFactory(ProviderName, out factory) ? factory : SqlClientFactory.Instance;
        }

        public bool HasConnection
        {
            get { return m_Connection != null && m_Connection.State == ConnectionState.Open; }
        }

        public DbCommand CreateTextCommand(string commandText)
        {
            DbCommand cmd = m_Connection.CreateCommand();
            cmd.CommandText = commandText;
            cmd.CommandType = CommandType.Text;
            return cmd;
        }

        public DbParameter CreateParameter(string name, object value)
        {
            DbParameter parameter = m_Factory.CreateParameter();
            parameter.ParameterName = name;
            // A null value becomes DBNull.Value, so the parameter is sent as SQL NULL instead of
            // being treated as not supplied.
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        public void Dispose()
        {
            if (m_Connection != null)
            {
                m_Connection.Dispose();
                m_Connection = null;
            }
        }
    }
}
