/*
 * Writes audit log rows into TA_Log and reads them back page by page through two stored
 * procedures. Every method gets its connection from GetConnection, which prefers the
 * "SSOLogConnectionString" app setting and otherwise uses the base provider's default connection,
 * so log data can sit in a separate database. Add never lets a database error escape. The two
 * GetLogPage overloads return the mapped rows for the requested range and hand back a count
 * through an output parameter. They differ only in the procedure called and the extra @ByUserID
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Management.DAL.Models;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    /// <summary>
    /// Define LogProvider
    /// </summary>
    public class LogProvider : DbBaseProvider<Log>
    {
        public LogProvider()
            : base()
        { }

        /// <summary>
        /// Add Log to databse
        /// </summary>
        /// <param name="entity">Log</param>
        public override void Add(Log entity)
        {
            // Any failure here, whether an open that fails, a rejected row or a bad parameter, is
            // swallowed by the catch below, so callers get no signal that the entry was lost.
            try
            {
                using (DbConnectionHelper dbHelper = GetConnection())
                {
                    if (dbHelper.HasConnection)
                    {
                        string cmdText = string.Format(CultureInfo.InvariantCulture, @"INSERT INTO TA_Log 
 (LogID, LogType, UserID, LogTime, SystemCode, LoginIP, AuthNum, AuthToke, AuthMAC, Message) 
 VALUES (@LogID, @LogType, @UserID, @LogTime, @SystemCode, @LoginIP, @AuthNum, @AuthToke, @AuthMAC, @Message)");
                        using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                        {
                            DbParameterCollection parameterCollection = dbCommand.Parameters;
                            // LogID, LogType and LogTime are passed as given, so the caller must
                            // set the key; the string fields that follow are coalesced so that a
                            // null property is stored as an empty string rather than NULL.
                            parameterCollection.Add(dbHelper.CreateParameter("@LogID", entity.LogID));
                            parameterCollection.Add(dbHelper.CreateParameter("@LogType", entity.LogType));
                            parameterCollection.Add(dbHelper.CreateParameter("@UserID", entity.UserID ?? string.Empty));
                            parameterCollection.Add(dbHelper.CreateParameter("@LogTime", entity.LogTime));
                            parameterCollection.Add(dbHelper.CreateParameter("@SystemCode", entity.SystemCode ?? string.Empty));
                            parameterCollection.Add(dbHelper.CreateParameter("@LoginIP", entity.LoginIP ?? string.Empty));
                            parameterCollection.Add(dbHelper.CreateParameter("@AuthNum", entity.AuthNum ?? string.Empty));
                            parameterCollection.Add(dbHelper.CreateParameter("@AuthToke", entity.AuthToke ?? string.Empty));
                            parameterCollection.Add(dbHelper.CreateParameter("@AuthMAC", entity.AuthMAC ?? string.Empty));
                            parameterCollection.Add(dbHelper.CreateParameter("@Message", entity.Message ?? string.Empty));

                            // The affected row count is ignored; a failed insert shows up only as
                            // an exception, which the catch discards.
                            dbCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception)
            {
                //don't throw excpetion when purpose is to save log.
            }
        }

        #region Gettings..
        /// <summary>
        /// Get all Log paging.
        /// </summary>
        /// <returns>All Log object in database.</returns>
        public List<Log> GetLogPage(string userID, int logType, DateTime startDateTime, DateTime endDateTime, int fromItem, int toItem, out int itemCount)
        {
            // itemCount is an out parameter and must be assigned before any return; it stays 0
            // when there is no connection.
            List<Log> result = new List<Log>();
            itemCount = 0;

            using (DbConnectionHelper dbHelper = GetConnection())
            {
                if (dbHelper.HasConnection)
                {
                    // CreateTextCommand builds the command, and the CommandType change below turns
                    // this string into the name of the stored procedure to call.
                    string cmdText = "GetLogPage";
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        parameterCollection.Add(dbHelper.CreateParameter("@UserID", userID));
                        parameterCollection.Add(dbHelper.CreateParameter("@LogType", logType));
                        parameterCollection.Add(dbHelper.CreateParameter("@StartLogTime", startDateTime));
                        parameterCollection.Add(dbHelper.CreateParameter("@EndLogTime", endDateTime));
                        parameterCollection.Add(dbHelper.CreateParameter("@FromItem", fromItem));
                        parameterCollection.Add(dbHelper.CreateParameter("@ToItem", toItem));
                        // The initial 0 only creates the parameter; once it is marked Output
                        // below, the procedure can write its count into it.
                        parameterCollection.Add(dbHelper.CreateParameter("@ItemCount", itemCount));
                        // Set output parameter direction
                        dbCommand.Parameters["@ItemCount"].Direction = System.Data.ParameterDirection.Output;

                        // The reader is disposed before @ItemCount is read below, because output
                        // parameter values are filled in only after the result set has been
                        // closed.
                        using (DbDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            // Columns are read by ordinal, so the procedure's result set must keep
                            // this order. LogType has no null check and a NULL there throws. A
                            // null LogID becomes a default Guid, a null LogTime becomes
                            // DateTime.MinValue and a null string becomes an empty string.
                            while (dataReader.Read())
                            {
                                Log log = new Log
                                {
                                    LogID = (!dataReader.IsDBNull(0) ? dataReader.GetGuid(0) : new Guid()),
                                    LogType = dataReader.GetInt32(1),
                                    UserID = (dataReader.IsDBNull(2) ? string.Empty : dataReader.GetString(2)),
                                    LogTime = (dataReader.IsDBNull(3) ? DateTime.MinValue : dataReader.GetDateTime(3)),
                                    SystemCode = (dataReader.IsDBNull(4) ? string.Empty : dataReader.GetString(4)),
                                    LoginIP = (dataReader.IsDBNull(5) ? string.Empty : dataReader.GetString(5)),
                                    AuthNum = (dataReader.IsDBNull(6) ? string.Empty : dataReader.GetString(6)),
                                    AuthToke = (dataReader.IsDBNull(7) ? string.Empty : dataReader.GetString(7)),
                                    AuthMAC = (dataReader.IsDBNull(8) ? string.Empty : dataReader.GetString(8)),
                                    Message = (dataReader.IsDBNull(9) ? string.Empty : dataReader.GetString(9))
                                };
                                // One Log is added per result row, so the list holds exactly what
                                // the procedure returned for the requested range.
                                result.Add(log);
                            }
                        }
                        // get out parameter value
                        itemCount = Convert.ToInt32(dbCommand.Parameters["@ItemCount"].Value);
                    }
                }
            }
            // An empty list comes back when there is no connection or no row matches.
            return result;
        }

        /// <summary>
        /// Get all Log paging.
        /// </summary>
        /// <returns>All Log object in database.</returns>
        public List<Log> GetLogPage(string userID, int logType, DateTime startDateTime, DateTime endDateTime, string byUserID, int fromItem, int toItem, out int itemCount)
        {
            // itemCount is assigned up front for the same out-parameter reason as in the other
            // overload.
            List<Log> result = new List<Log>();
            itemCount = 0;

            using (DbConnectionHelper dbHelper = GetConnection())
            {
                if (dbHelper.HasConnection)
                {
                    // Same flow as the other overload but calls GetLogPageAuthUser; the parameter
                    // names added below must match the ones that procedure declares.
                    string cmdText = "GetLogPageAuthUser";
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        parameterCollection.Add(dbHelper.CreateParameter("@UserID", userID));
                        parameterCollection.Add(dbHelper.CreateParameter("@LogType", logType));
                        parameterCollection.Add(dbHelper.CreateParameter("@StartLogTime", startDateTime));
                        parameterCollection.Add(dbHelper.CreateParameter("@EndLogTime", endDateTime));
                        // This is the only filter this overload adds; userID, logType and the date
                        // range are sent just as in the other overload.
                        parameterCollection.Add(dbHelper.CreateParameter("@ByUserID", byUserID));
                        parameterCollection.Add(dbHelper.CreateParameter("@FromItem", fromItem));
                        parameterCollection.Add(dbHelper.CreateParameter("@ToItem", toItem));
                        // Created with 0 and switched to Output below so that the procedure can
                        // return its count.
                        parameterCollection.Add(dbHelper.CreateParameter("@ItemCount", itemCount));
                        // Set output parameter direction
                        dbCommand.Parameters["@ItemCount"].Direction = System.Data.ParameterDirection.Output;

                        // As above, the output value is read only after this reader is disposed.
                        using (DbDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                // The mapping is identical to the other overload's, so a change in
                                // either procedure's column order needs both mappings kept in
                                // step.
                                Log log = new Log
                                {
                                    LogID = (!dataReader.IsDBNull(0) ? dataReader.GetGuid(0) : new Guid()),
                                    LogType = dataReader.GetInt32(1),
                                    UserID = (dataReader.IsDBNull(2) ? string.Empty : dataReader.GetString(2)),
                                    LogTime = (dataReader.IsDBNull(3) ? DateTime.MinValue : dataReader.GetDateTime(3)),
                                    SystemCode = (dataReader.IsDBNull(4) ? string.Empty : dataReader.GetString(4)),
                                    LoginIP = (dataReader.IsDBNull(5) ? string.Empty : dataReader.GetString(5)),
                                    AuthNum = (dataReader.IsDBNull(6) ? string.Empty : dataReader.GetString(6)),
                                    AuthToke = (dataReader.IsDBNull(7) ? string.Empty : dataReader.GetString(7)),
                                    AuthMAC = (dataReader.IsDBNull(8) ? string.Empty : dataReader.GetString(8)),
                                    Message = (dataReader.IsDBNull(9) ? string.Empty : dataReader.GetString(9))
                                };
                                result.Add(log);
                            }
                        }
                        // get out parameter value
                        itemCount = Convert.ToInt32(dbCommand.Parameters["@ItemCount"].Value);
                    }
                }
            }
            // Returns an empty list when there is no connection or no rows.
            return result;
        }

        #endregion

        #region Other helper
        public ZALNERA.SSO.Management.Common.DbConnectionHelper GetConnection()
        {
            // For example, if the setting is missing or empty, CreateConnection() opens the base
            // provider's default database; any other value is used whole as the connection string
            // for logging.
            string connStr = ZALNERA.SSO.Utility.ConfigSettings.GetAppSetting("SSOLogConnectionString");
            if (string.IsNullOrEmpty(connStr))
            {
                return CreateConnection();
            }
            else
            {
                return CreateConnection(connStr);
            }
        }
        #endregion
    }
}
