/*
 * Stores and loads system setting records in TA_SystemSetting, each holding Key2, DB* and AD*
 * connection fields and a creation date. Add inserts a record and copies the generated ID back.
 * GetById and GetLastSetting each read a single record, and GetPage returns a date-filtered slice
 * through the GetSystemSettingPage procedure, with a count in an output parameter. All three
 * readers map the same twelve columns in the same ordinal order, so the SELECT lists and the
 * procedure's result set must stay aligned with that mapping. Each method opens its own
 * connection; without one, the readers return blanks and Add does nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using ZALNERA.SSO.Management.DAL.Models;
using System.Globalization;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    /// <summary>
    /// Define SystemSettingProvider
    /// </summary>
    public class SystemSettingProvider : DbBaseProvider<SystemSetting>
    {
        public SystemSettingProvider()
            : base()
        { }

        #region IDbEntityProvider<SystemSetting> Members

        /// <summary>
        /// Add SystemSetting to databse
        /// </summary>
        /// <param name="entity">SystemSetting</param>
        public override void Add(SystemSetting entity)
        {
            using (var dbHelper = CreateConnection())
            {
                if (dbHelper.HasConnection)
                {
                    // The insert and a SELECT on SCOPE_IDENTITY run in one batch, so ExecuteScalar
                    // returns the ID created by this insert in this scope.
                    string cmdText = string.Format(CultureInfo.InvariantCulture, @"INSERT INTO TA_SystemSetting 
 (Key2, DBDataSource, DBName, DBUserID, DBPassword, ADServer, ADDomain, ADDirectoryPath, ADUserName, ADPassword,CreateDate) 
 VALUES (@Key2, @DBDataSource, @DBName, @DBUserID, @DBPassword, @ADServer, @ADDomain, @ADDirectoryPath, @ADUserName, @ADPassword,@CreateDate);SELECT [ID] FROM TA_SystemSetting WHERE ([ID] = SCOPE_IDENTITY())");
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        // Each string field is coalesced, so a null property is stored as an empty
                        // string and this method never writes NULL to those columns.
                        parameterCollection.Add(dbHelper.CreateParameter("@Key2", entity.Key2 ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@DBDataSource", entity.DBDataSource ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@DBName", entity.DBName ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@DBUserID", entity.DBUserID ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@DBPassword", entity.DBPassword ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@ADServer", entity.ADServer ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@ADDomain", entity.ADDomain ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@ADDirectoryPath", entity.ADDirectoryPath ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@ADUserName", entity.ADUserName ?? string.Empty));
                        parameterCollection.Add(dbHelper.CreateParameter("@ADPassword", entity.ADPassword ?? string.Empty));
                        // CreateDate comes from the caller, not the database clock, so it must be
                        // set before Add is called.
                        parameterCollection.Add(dbHelper.CreateParameter("@CreateDate", entity.CreateDate));
                        // The (int) cast expects the ID column to be an int; the new ID is written
                        // back so the caller's entity matches the stored row.
                        entity.ID = (int)dbCommand.ExecuteScalar();
                    }
                }
            }
        }

        /// <summary>
        /// Get SystemSetting by Id.
        /// </summary>
        /// <param name="Id">SystemSetting Id</param>
        /// <returns>SystemSetting object is specific by Id.</returns>
        public override SystemSetting GetById(long Id)
        {
            // Starts blank, so a missing connection or an Id with no row returns an empty object
            // rather than null.
            SystemSetting SystemSettingEntity = new SystemSetting();
            using (var dbHelper = CreateConnection())
            {
                if (dbHelper.HasConnection)
                {
                    string cmdText = "SELECT [ID],[Key2],[DBDataSource],[DBName],[DBUserID],[DBPassword],[ADServer],[ADDomain],[ADDirectoryPath],[ADUserName],[ADPassword],[CreateDate] FROM [TA_SystemSetting] Where [ID]=@ID";
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        // The long Id is bound as given, while the column is read back with
                        // GetInt32, so stored IDs are expected to fit an int.
                        parameterCollection.Add(dbHelper.CreateParameter("@ID", Id));
                        using (DbDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            // The return inside the loop maps at most one row. ID is read without
                            // a null check; null strings become an empty string, and a null
                            // CreateDate becomes DateTime.MinValue.
                            while (dataReader.Read())
                            {
                                SystemSettingEntity = new SystemSetting
                                {
                                    ID = dataReader.GetInt32(0),
                                    Key2 = (dataReader.IsDBNull(1) ? string.Empty : dataReader.GetString(1)),
                                    DBDataSource = (dataReader.IsDBNull(2) ? string.Empty : dataReader.GetString(2)),
                                    DBName = (dataReader.IsDBNull(3) ? string.Empty : dataReader.GetString(3)),
                                    DBUserID = (dataReader.IsDBNull(4) ? string.Empty : dataReader.GetString(4)),
                                    DBPassword = (dataReader.IsDBNull(5) ? string.Empty : dataReader.GetString(5)),
                                    ADServer = (dataReader.IsDBNull(6) ? string.Empty : dataReader.GetString(6)),
                                    ADDomain = (dataReader.IsDBNull(7) ? string.Empty : dataReader.GetString(7)),
                                    ADDirectoryPath = (dataReader.IsDBNull(8) ? string.Empty : dataReader.GetString(8)),
                                    ADUserName = (dataReader.IsDBNull(9) ? string.Empty : dataReader.GetString(9)),
                                    ADPassword = (dataReader.IsDBNull(10) ? string.Empty : dataReader.GetString(10)),
                                    CreateDate = (dataReader.IsDBNull(11) ? DateTime.MinValue : dataReader.GetDateTime(11))
                                };
                                return SystemSettingEntity;
                            }
                        }
                    }
                }
            }
            // Reached only when no row was read or there was no connection.
            return SystemSettingEntity;
        }

        /// <summary>
        /// Get all SystemSetting paging.
        /// </summary>
        /// <returns>All SystemSetting object in database.</returns>
        public List<SystemSetting> GetPage(DateTime startDateTime, DateTime endDateTime, int fromItem, int toItem, out int itemCount)
        {
            // itemCount is an out parameter and is assigned first so that every path leaves it
            // set; it stays 0 without a connection.
            List<SystemSetting> result = new List<SystemSetting>();
            itemCount = 0;

            using (var dbHelper = CreateConnection())
            {
                if (dbHelper.HasConnection)
                {
                    // This is a procedure name; the CommandType change below makes the command
                    // execute it as a stored procedure.
                    string cmdText = "GetSystemSettingPage";
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        // The names here are @StartTime and @EndTime, unlike the log procedures'
                        // @StartLogTime and @EndLogTime; they must match what GetSystemSettingPage
                        // declares.
                        parameterCollection.Add(dbHelper.CreateParameter("@StartTime", startDateTime));
                        parameterCollection.Add(dbHelper.CreateParameter("@EndTime", endDateTime));
                        parameterCollection.Add(dbHelper.CreateParameter("@FromItem", fromItem));
                        parameterCollection.Add(dbHelper.CreateParameter("@ToItem", toItem));
                        // Created with the initial 0 and marked Output below so that the procedure
                        // can return its count.
                        parameterCollection.Add(dbHelper.CreateParameter("@ItemCount", itemCount));
                        // Set output parameter direction
                        dbCommand.Parameters["@ItemCount"].Direction = System.Data.ParameterDirection.Output;

                        // The reader is disposed before @ItemCount is read, because output values
                        // become available only once the result set is closed.
                        using (DbDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                // Same ordinal mapping as GetById; a change in the procedure's
                                // column order must be mirrored here.
                                SystemSetting SystemSettingEntity = new SystemSetting
                                {
                                    ID = dataReader.GetInt32(0),
                                    Key2 = (dataReader.IsDBNull(1) ? string.Empty : dataReader.GetString(1)),
                                    DBDataSource = (dataReader.IsDBNull(2) ? string.Empty : dataReader.GetString(2)),
                                    DBName = (dataReader.IsDBNull(3) ? string.Empty : dataReader.GetString(3)),
                                    DBUserID = (dataReader.IsDBNull(4) ? string.Empty : dataReader.GetString(4)),
                                    DBPassword = (dataReader.IsDBNull(5) ? string.Empty : dataReader.GetString(5)),
                                    ADServer = (dataReader.IsDBNull(6) ? string.Empty : dataReader.GetString(6)),
                                    ADDomain = (dataReader.IsDBNull(7) ? string.Empty : dataReader.GetString(7)),
                                    ADDirectoryPath = (dataReader.IsDBNull(8) ? string.Empty : dataReader.GetString(8)),
                                    ADUserName = (dataReader.IsDBNull(9) ? string.Empty : dataReader.GetString(9)),
                                    ADPassword = (dataReader.IsDBNull(10) ? string.Empty : dataReader.GetString(10)),
                                    CreateDate = (dataReader.IsDBNull(11) ? DateTime.MinValue : dataReader.GetDateTime(11))
                                };
                                // One entity is added per returned row, so the list size equals
                                // the number of rows the procedure produced.
                                result.Add(SystemSettingEntity);
                            }
                        }
                        // get out parameter value
                        itemCount = Convert.ToInt32(dbCommand.Parameters["@ItemCount"].Value);
                    }
                }
            }
            // An empty list comes back when there is no connection or no rows.
            return result;
        }

        /// <summary>
        /// Get SystemSetting latest create.
        /// </summary>
        /// <returns>Latest SystemSetting object.</returns>
        public SystemSetting GetLastSetting()
        {
            // Starts blank, so callers get an empty object, not null, when no record qualifies.
            SystemSetting SystemSettingEntity = new SystemSetting();
            using (var dbHelper = CreateConnection())
            {
                if (dbHelper.HasConnection)
                {
                    // Takes the highest ID among settings referenced by a UP_SystemUpgrade row
                    // with TaskType=1 and IsOpen=1, so "latest" means largest ID, not latest
                    // CreateDate. For example, if open rows point at IDs 3 and 7, ID 7 is returned
                    // even if 3 has the later CreateDate.
                    string cmdText = " SELECT Top 1 [ID],[Key2],[DBDataSource],[DBName],[DBUserID],[DBPassword],[ADServer],[ADDomain],[ADDirectoryPath],[ADUserName],[ADPassword],[CreateDate] FROM [TA_SystemSetting] where ID in ( select SystemSettingID from dbo.UP_SystemUpgrade  where TaskType=1 and IsOpen=1) Order By [ID] Desc ";
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        using (DbDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            // TOP 1 already limits the result to one row; the return inside the
                            // loop exits as soon as it is mapped.
                            while (dataReader.Read())
                            {
                                SystemSettingEntity = new SystemSetting
                                {
                                    ID = dataReader.GetInt32(0),
                                    Key2 = (dataReader.IsDBNull(1) ? string.Empty : dataReader.GetString(1)),
                                    DBDataSource = (dataReader.IsDBNull(2) ? string.Empty : dataReader.GetString(2)),
                                    DBName = (dataReader.IsDBNull(3) ? string.Empty : dataReader.GetString(3)),
                                    DBUserID = (dataReader.IsDBNull(4) ? string.Empty : dataReader.GetString(4)),
                                    DBPassword = (dataReader.IsDBNull(5) ? string.Empty : dataReader.GetString(5)),
                                    ADServer = (dataReader.IsDBNull(6) ? string.Empty : dataReader.GetString(6)),
                                    ADDomain = (dataReader.IsDBNull(7) ? string.Empty : dataReader.GetString(7)),
                                    ADDirectoryPath = (dataReader.IsDBNull(8) ? string.Empty : dataReader.GetString(8)),
                                    ADUserName = (dataReader.IsDBNull(9) ? string.Empty : dataReader.GetString(9)),
                                    ADPassword = (dataReader.IsDBNull(10) ? string.Empty : dataReader.GetString(10)),
                                    CreateDate = (dataReader.IsDBNull(11) ? DateTime.MinValue : dataReader.GetDateTime(11))
                                };
                                return SystemSettingEntity;
                            }
                        }
                    }
                }
            }
            // Reached when no setting is referenced by a matching upgrade row or no connection was
            // available.
            return SystemSettingEntity;
        }

        #endregion
    }
}
