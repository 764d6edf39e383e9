/*
 * Writes activity log rows into TA_ActivityLog, optionally on a separate database named by the
 * SSOLogConnectionString app setting. Add is the only supported operation; every read, update and
 * delete override throws NotSupportedException. Add opens its connection through GetConnection, so
 * entries go to the log database when that setting is present and to the default connection
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Utility;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    public class ActivityLogProvider : DbBaseProvider<ActivityLog>
    {
        public ActivityLogProvider()
        {

        }

        #region IDbBaseConfig<ActivityLog> 成员

        public override void Add(ActivityLog entity)
        {
            // Any exception from connecting or executing is caught and discarded, so a logging
            // failure never reaches the caller.
            try
            {
                using (var dbHelper = GetConnection())
                {
                    // With no usable connection the entry is dropped without raising an error.
                    if (false == dbHelper.HasConnection) return;
                    string sql = string.Format(@"INSERT INTO TA_ActivityLog 
 ([Id],[LogType],[UserID],[LogTime],[LoginIP],[Message]) 
 VALUES (@Id, @LogType, @UserID, @LogTime, @LoginIP, @Message)", 1);
                    using (var cmd = dbHelper.CreateTextCommand(sql))
                    {
                        var p = cmd.Parameters;
                        p.Add(dbHelper.CreateParameter("@Id", entity.Id));
                        p.Add(dbHelper.CreateParameter("@LogType", entity.LogType));
                        // Null UserID, LoginIP and Message are stored as empty strings, so this
                        // method never sends DBNull for those three columns.
                        p.Add(dbHelper.CreateParameter("@UserID", entity.UserID??string.Empty));
                        p.Add(dbHelper.CreateParameter("@LogTime", entity.LogTime));
                        p.Add(dbHelper.CreateParameter("@LoginIP", entity.LoginIP??string.Empty));
                        p.Add(dbHelper.CreateParameter("@Message", entity.Message??string.Empty));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception )
            {
                //ignore the exception
            }
        }

        public override void Update(ActivityLog entity)
        {
            throw new NotSupportedException();
        }

        public override void Delete(ActivityLog entity)
        {
            throw new NotSupportedException();
        }

        public override ActivityLog GetById(long Id)
        {
            throw new NotSupportedException();
        }

        public override ActivityLog GetById(string LogID)
        {
            throw new NotSupportedException();
        }

        public override List<ActivityLog> GetAll()
        {
            throw new NotSupportedException();
        }
        #endregion

        public DbConnectionHelper GetConnection()
        {
            string logConnectionString = ConfigSettings.GetAppSetting("SSOLogConnectionString");
            // An empty or missing setting falls back to the parameterless CreateConnection; for
            // example, with no SSOLogConnectionString key the log shares the default connection.
            if (string.IsNullOrEmpty(logConnectionString))
            {
                return CreateConnection();
            }
            else
            {
                return CreateConnection(logConnectionString);
            }
        }
    }
}
