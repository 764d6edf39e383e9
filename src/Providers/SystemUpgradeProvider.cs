/*
 * Stores, reads and changes two linked sets of upgrade records: UP_SystemUpgrade rows keyed by
 * VersionNo, and UP_SystemVersionUpgrade rows that refer back to a VersionNo and carry per-system
 * progress. Each method opens its own connection through CreateConnection, runs its command only
 * when HasConnection is true, and disposes the command and connection on exit, so calls share no
 * state and need no set order. Reads turn each row into a model object and replace database nulls
 * with fixed defaults. The strWhere methods append the caller's text after WHERE and run through
 * the static DbHelperSQL helper rather than the provider's own connection.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using ZALNERA.SSO.Management.DAL.Models;

using ZALNERA.SSO.Management.Common;
namespace ZALNERA.SSO.Management.DAL.Providers
{
    /// <summary>
    /// Provider for UP_SystemUpgrade that overrides the base Add, Update and Delete, and adds
    /// methods for the linked UP_SystemVersionUpgrade rows, for open and flag switches, for paging
    /// and for condition-based queries.
    /// </summary>
    public class SystemUpgradeProvider : DbBaseProvider<UPSystemUpgrade>
    {
        public SystemUpgradeProvider()
        { }

        #region DbBaseProvider<UPSystemUpgrade> 成员

        /// <summary>
        ///  添加系统升级任务的实现
        /// </summary>
        /// <param name="entity">系统升级任务实体</param>
        public override void Add(UPSystemUpgrade entity)
        {
            // The using block disposes the helper, and with it the connection, even when a command
            // throws.
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                // Without a connection the method simply returns: no exception is raised and
                // entity.VersionNo keeps its earlier value, so callers cannot tell this case from
                // a failed insert by the return alone.
                if (helper.HasConnection)
                {
                    // The batch inserts the row and then selects it back by SCOPE_IDENTITY(), the
                    // identity produced by this insert in this scope, so the single scalar
                    // returned is the new VersionNo; VersionNo and HistoryNO are not in the column
                    // list and get the table's own values.
                    string strSql = @"INSERT INTO UP_SystemUpgrade 
                    ( VersionContent, Flness,TaskType,CreateTime,CreateUserID,CreateUserName,IsOpen,OptionType,UpTimeID,SystemSettingID) 
                    VALUES ( @VersionContent,@Flness,@TaskType,@CreateTime,@CreateUserID,@CreateUserName,@IsOpen,@OptionType,@UpTimeID,@SystemSettingID) ;
                    SELECT [VersionNo] FROM UP_SystemUpgrade WHERE ([VersionNo] = SCOPE_IDENTITY())";
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        DbParameterCollection pc = cmd.Parameters;
                        // Only VersionContent has a null guard; the other values are passed to
                        // CreateParameter exactly as the entity holds them.
                        pc.Add(helper.CreateParameter("@VersionContent", entity.VersionContent ?? string.Empty));
                        pc.Add(helper.CreateParameter("@Flness", entity.Flness));
                        pc.Add(helper.CreateParameter("@TaskType", entity.TaskType));
                        pc.Add(helper.CreateParameter("@CreateTime", entity.CreateTime));
                        pc.Add(helper.CreateParameter("@CreateUserID", entity.CreateUserID));
                        pc.Add(helper.CreateParameter("@CreateUserName", entity.CreateUserName));
                        pc.Add(helper.CreateParameter("@IsOpen", entity.IsOpen));
                        pc.Add(helper.CreateParameter("@OptionType", entity.OptionType));
                        pc.Add(helper.CreateParameter("@UpTimeID", entity.UpTimeID));
                        pc.Add(helper.CreateParameter("@SystemSettingID", entity.SystemSettingID));

                        // The unboxing cast requires the scalar to be a boxed Int32, so a null
                        // result would throw here rather than leave VersionNo unset; on success
                        // the caller's entity now carries its database key.
                        entity.VersionNo = (int)cmd.ExecuteScalar();
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites every stored column of the row whose VersionNo matches, including CreateTime
        /// and HistoryNO, so the entity must be fully loaded first or those columns are replaced
        /// with whatever defaults it holds; no matching row means no change and no error.
        /// </summary>
        public override void Update(UPSystemUpgrade entity)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    string strSql = @"UPDATE UP_SystemUpgrade 
                        SET VersionContent= @VersionContent , 
                        Flness= @Flness ,
                        TaskType=@TaskType,
                        CreateTime=@CreateTime, 
                        CreateUserID=@CreateUserID,
                        CreateUserName=@CreateUserName,
                        IsOpen=@IsOpen,
                        OptionType=@OptionType,
                        UpTimeID=@UpTimeID,
                        SystemSettingID=@SystemSettingID,
                        HistoryNO =@HistoryNO
                        WHERE VersionNo = @VersionNo";
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        DbParameterCollection pc = cmd.Parameters;
                        // The key parameter is added first, but the SQL binds parameters by name,
                        // so its place in the collection does not matter.
                        pc.Add(helper.CreateParameter("@VersionNo", entity.VersionNo));
                        pc.Add(helper.CreateParameter("@VersionContent", entity.VersionContent ?? string.Empty));
                        pc.Add(helper.CreateParameter("@Flness", entity.Flness));
                        pc.Add(helper.CreateParameter("@TaskType", entity.TaskType));
                        pc.Add(helper.CreateParameter("@CreateTime", entity.CreateTime));
                        pc.Add(helper.CreateParameter("@CreateUserID", entity.CreateUserID));
                        pc.Add(helper.CreateParameter("@CreateUserName", entity.CreateUserName));
                        pc.Add(helper.CreateParameter("@IsOpen", entity.IsOpen));
                        pc.Add(helper.CreateParameter("@OptionType", entity.OptionType));
                        pc.Add(helper.CreateParameter("@UpTimeID", entity.UpTimeID));
                        pc.Add(helper.CreateParameter("@SystemSettingID", entity.SystemSettingID));
                        // HistoryNO can be written here even though Add never inserts it.
                        pc.Add(helper.CreateParameter("@HistoryNO", entity.HistoryNO));

                        // The affected-row count is discarded, so a missing VersionNo goes
                        // unnoticed.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 删除系统升级任务的实现
        /// </summary>
        /// <param name="entity">系统升级任务实体</param>
        public override void Delete(UPSystemUpgrade entity)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // Removes only the UP_SystemUpgrade row; its UP_SystemVersionUpgrade rows and
                    // attachments stay in place, unlike DelSystemUpgrade, which clears all three
                    // in one batch.
                    string strSql = @"DELETE FROM UP_SystemUpgrade WHERE VersionNo = @VersionNo";
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        cmd.Parameters.Add(helper.CreateParameter("@VersionNo", entity.VersionNo));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion







        /// <summary>
        /// Inserts one per-system row for an upgrade version; nothing reads back the new ID, so the
        /// entity's ID is not updated and must be fetched by a later query if needed.
        /// </summary>
        public void CreateUPSystemVersionUpgrade(UPSystemVersionUpgrade entity)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    string strSql = @"INSERT INTO UP_SystemVersionUpgrade 
                    (SystemCode, SystemName, SysURL,VersionNo,CompletedState,[Message],OptionTime,RootDirectory,HistoryNO) 
                    VALUES (@SystemCode, @SystemName,@SysURL,@VersionNo,@CompletedState,@Message,@OptionTime,@RootDirectory,@HistoryNO)";
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        DbParameterCollection pc = cmd.Parameters;
                        // The four text fields and Message fall back to empty strings; VersionNo,
                        // CompletedState, OptionTime and HistoryNO go in as given.
                        pc.Add(helper.CreateParameter("@SystemCode", entity.SystemCode ?? string.Empty));
                        pc.Add(helper.CreateParameter("@SystemName", entity.SystemName ?? string.Empty));
                        pc.Add(helper.CreateParameter("@SysURL", entity.SysURL ?? string.Empty));
                        pc.Add(helper.CreateParameter("@VersionNo", entity.VersionNo));
                        pc.Add(helper.CreateParameter("@CompletedState", entity.CompletedState));
                        pc.Add(helper.CreateParameter("@Message", entity.Message ?? string.Empty));
                        pc.Add(helper.CreateParameter("@OptionTime", entity.OptionTime));
                        pc.Add(helper.CreateParameter("@RootDirectory", entity.RootDirectory ?? string.Empty));
                        pc.Add(helper.CreateParameter("@HistoryNO", entity.HistoryNO));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 根据升级系统的类型获取最新的系统升级任务
        /// </summary>
        public List<UPSystemVersionUpgrade> GetLastSYSUpgrade(int TaskType)
        {
            // Starts empty and is returned as it is when there is no connection or no match, so
            // the result is never null.
            List<UPSystemVersionUpgrade> linstSystemVersionUpgrade = new List<UPSystemVersionUpgrade>();

            using (DbConnectionHelper helper = CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // Picks per-system rows still marked not completed (CompletedState = 0) whose
                    // parent upgrade has the given TaskType and IsOpen = 1. The integer is joined
                    // into the text, and string.Format gets no arguments; because the text has no
                    // braces it comes back unchanged. For TaskType 2 the subquery reads "where
                    // TaskType=2 and IsOpen=1".
                    using (DbCommand cmd = helper.CreateTextCommand(string.Format(@"select ID, SystemCode, SystemName, SysURL, VersionNo, CompletedState, [Message], OptionTime, RootDirectory from dbo.UP_SystemVersionUpgrade where CompletedState = 0 and VersionNo in ( 	select VersionNo from dbo.UP_SystemUpgrade  where TaskType=" + TaskType + " and IsOpen=1) ")))
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Columns are read by position in the SELECT order, and ID has no
                                // null check, so a null ID would throw. Other nulls map to
                                // defaults: empty strings, VersionNo -1, CompletedState false,
                                // OptionTime the current local time. HistoryNO is not selected and
                                // keeps the model's own initial value.
                                UPSystemVersionUpgrade entity = new UPSystemVersionUpgrade
                                {
                                    ID = reader.GetInt32(0),
                                    SystemCode = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                    SystemName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                    SysURL = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                    VersionNo = reader.IsDBNull(4) ? -1 : reader.GetInt32(4),
                                    CompletedState = !reader.IsDBNull(5) && reader.GetBoolean(5),
                                    Message = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
                                    OptionTime = reader.IsDBNull(7) ? DateTime.Now : reader.GetDateTime(7),
                                    RootDirectory = reader.IsDBNull(8) ? string.Empty : reader.GetString(8)
                                };
                                linstSystemVersionUpgrade.Add(entity);
                            }
                        }
                    }
                }
            }
            return linstSystemVersionUpgrade;
        }

        /// <summary>
        /// 通过versionID获取升级信息
        /// </summary>
        public List<UPSystemVersionUpgrade> GetUPSystemVersionUpgradeByVersionID(int versionID)
        {
            // Returns every per-system row for the version whatever its completion state; the
            // result matches that of GetListByVersionNo for the same number.
            List<UPSystemVersionUpgrade> linstSystemVersionUpgrade = new List<UPSystemVersionUpgrade>();

            using (DbConnectionHelper helper = CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // The int is placed into the {0} slot by string.Format, so versionID 12 gives
                    // "WHERE VersionNo=12".
                    using (DbCommand cmd = helper.CreateTextCommand(string.Format(@"SELECT ID,SystemCode,SystemName,SysURL,VersionNo,CompletedState,[Message],OptionTime,RootDirectory,HistoryNO FROM dbo.UP_SystemVersionUpgrade WHERE VersionNo={0}", versionID)))
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                UPSystemVersionUpgrade entity = new UPSystemVersionUpgrade
                                {
                                    ID = reader.GetInt32(0),
                                    SystemCode = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                    SystemName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                    SysURL = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                    VersionNo = reader.IsDBNull(4) ? -1 : reader.GetInt32(4),
                                    CompletedState = !reader.IsDBNull(5) && reader.GetBoolean(5),
                                    Message = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
                                    OptionTime = reader.IsDBNull(7) ? DateTime.Now : reader.GetDateTime(7),
                                    RootDirectory = reader.IsDBNull(8) ? string.Empty : reader.GetString(8),
                                    HistoryNO = reader.IsDBNull(9) ? 0 : reader.GetInt32(9)
                                };
                                linstSystemVersionUpgrade.Add(entity);
                            }
                        }
                    }
                }
            }
            // Empty list, not null, when nothing is found or no connection exists.
            return linstSystemVersionUpgrade;
        }


        /// <summary>
        /// 更新系统升级/系统版本升级
        /// </summary>
        public void UpdateUPSystemVersionUpgrade(UPSystemVersionUpgrade entity)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // string.Format is called without arguments, so the text passes through
                    // unchanged and all values bind as named parameters.
                    string strSql = string.Format(@" UPDATE UP_SystemVersionUpgrade 
                    set SystemCode = @SystemCode, 
                    SystemName= @SystemName, 
                    SysURL = @SysURL,
                    VersionNo = @VersionNo,
                    CompletedState = @CompletedState,
                    [Message] = @Message,
                    OptionTime = @OptionTime,
                    RootDirectory = @RootDirectory,
                    HistoryNO = @HistoryNO
                    where ID = @ID ");
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        DbParameterCollection pc = cmd.Parameters;
                        // The row is found by ID, so VersionNo is one of the columns being set:
                        // passing a different VersionNo moves this row under another upgrade.
                        pc.Add(helper.CreateParameter("@ID", entity.ID));
                        pc.Add(helper.CreateParameter("@SystemCode", entity.SystemCode ?? string.Empty));
                        pc.Add(helper.CreateParameter("@SystemName", entity.SystemName ?? string.Empty));
                        pc.Add(helper.CreateParameter("@SysURL", entity.SysURL ?? string.Empty));
                        pc.Add(helper.CreateParameter("@VersionNo", entity.VersionNo));
                        pc.Add(helper.CreateParameter("@CompletedState", entity.CompletedState));
                        pc.Add(helper.CreateParameter("@Message", entity.Message ?? string.Empty));
                        pc.Add(helper.CreateParameter("@OptionTime", entity.OptionTime));
                        pc.Add(helper.CreateParameter("@RootDirectory", entity.RootDirectory ?? string.Empty));
                        pc.Add(helper.CreateParameter("@HistoryNO", entity.HistoryNO));
                        // Every listed column is overwritten; an entity loaded by
                        // GetLastSYSUpgrade carries no HistoryNO from the database, so saving it
                        // writes whatever value the model holds.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }


        /// <summary>
        /// 更新系统为最新升级任务
        /// </summary>
        public void UpdateUpSystemVersionIsOpen(int ID, int IsOpen)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // The ID argument is matched against VersionNo, and IsOpen is written as
                    // given, so (5, 1) produces "UPDATE dbo.UP_SystemUpgrade SET IsOpen=1 WHERE
                    // VersionNo=5".
                    string strSql = string.Format(@" UPDATE dbo.UP_SystemUpgrade SET IsOpen={0} WHERE VersionNo={1} ", IsOpen, ID);
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// 根据SettingID更新升级任务
        /// </summary>
        public void UpdateUpSystemVersionIsOpenBySettingID(int SystemSettingID, int IsOpen)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // Every upgrade row sharing the SystemSettingID is switched, so one call can
                    // change many rows.
                    string strSql = string.Format(@" UPDATE dbo.UP_SystemUpgrade SET IsOpen={0} WHERE SystemSettingID={1} ", IsOpen, SystemSettingID);
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// 更新任务完成
        /// </summary>
        public void UpdateSystemUpgradeFlness(int taskType)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // Only rows with Flness exactly 1 for the task type are set to 0; rows holding
                    // any other Flness value are left alone.
                    string strSql = string.Format(@"UPDATE UP_SystemUpgrade SET Flness=0 where Flness=1 and TaskType={0}", taskType);
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// 更新任务状态为关闭
        /// </summary>
        public void UpdateSystemUpgradeIsOpen(int taskType)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // Sets IsOpen to 0 on every open row of the task type, which removes them from
                    // what GetLastSYSUpgrade returns.
                    string strSql = string.Format(@"UPDATE UP_SystemUpgrade SET IsOpen=0 where IsOpen=1 and TaskType={0}", taskType);
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// 分页获取系统升级记录
        /// </summary>
        public List<UPSystemUpgrade> GetPage(DateTime startDateTime, DateTime endDateTime, int fromItem, int toItem, out int itemCount)
        {
            List<UPSystemUpgrade> list = new List<UPSystemUpgrade>();
            // An out parameter must be set before returning; 0 is also the result when there is no
            // connection, and it seeds the @ItemCount parameter below.
            itemCount = 0;
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    string query = "GetUPSystemUpgradePage";
                    // The text command is changed to StoredProcedure on the next line, so the
                    // string is used as the procedure name, not as SQL.
                    using (DbCommand cmd = helper.CreateTextCommand(query))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        DbParameterCollection pc = cmd.Parameters;
                        pc.Add(helper.CreateParameter("@StartTime", startDateTime));
                        pc.Add(helper.CreateParameter("@EndTime", endDateTime));
                        pc.Add(helper.CreateParameter("@FromItem", fromItem));
                        pc.Add(helper.CreateParameter("@ToItem", toItem));
                        pc.Add(helper.CreateParameter("@ItemCount", itemCount));

                        // The direction must be set before execution so the procedure can write
                        // the total count back into this parameter.
                        cmd.Parameters["@ItemCount"].Direction = ParameterDirection.Output;

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    UPSystemUpgrade info = new UPSystemUpgrade();
                                    // The procedure must return VersionNo, VersionContent, Flness,
                                    // TaskType, CreateTime, CreateUserID, CreateUserName in that
                                    // order. VersionNo and Flness are read without null checks,
                                    // and IsOpen, OptionType and the other columns are not mapped.
                                    info.VersionNo = reader.GetInt32(0);
                                    info.VersionContent = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                    info.Flness = reader.GetInt32(2);
                                    info.TaskType = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);
                                    info.CreateTime = reader.IsDBNull(4) ? DateTime.MinValue : reader.GetDateTime(4);
                                    info.CreateUserID = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
                                    info.CreateUserName = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
                                    list.Add(info);
                                }
                            }
                        }
                        // Read after the reader's using block closes it, because output parameter
                        // values are only filled in once the reader is closed; reading inside the
                        // loop would see the input value.
                        itemCount = Convert.ToInt32(cmd.Parameters["@ItemCount"].Value);
                    }
                }
            }
            return list;
        }

        public List<UPSystemVersionUpgrade> GetListByVersionNo(int VersionNo)
        {
            List<UPSystemVersionUpgrade> linstSystemVersionUpgrade = new List<UPSystemVersionUpgrade>();
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // Same result as GetUPSystemVersionUpgradeByVersionID; here the number is
                    // joined into the string and string.Format is given no arguments, which leaves
                    // the brace-free text unchanged.
                    using (DbCommand cmd = helper.CreateTextCommand(string.Format(@"SELECT  [ID],[SystemCode],[SystemName],[SysURL] ,[VersionNo],[CompletedState],[Message],[OptionTime],[RootDirectory],HistoryNO FROM [UP_SystemVersionUpgrade] where VersionNo=" + VersionNo + " ")))
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Same positional mapping and null defaults as the other readers,
                                // including HistoryNO falling back to 0.
                                UPSystemVersionUpgrade entity = new UPSystemVersionUpgrade
                                {
                                    ID = reader.GetInt32(0),
                                    SystemCode = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                    SystemName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                    SysURL = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                    VersionNo = reader.IsDBNull(4) ? -1 : reader.GetInt32(4),
                                    CompletedState = !reader.IsDBNull(5) && reader.GetBoolean(5),
                                    Message = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
                                    OptionTime = reader.IsDBNull(7) ? DateTime.Now : reader.GetDateTime(7),
                                    RootDirectory = reader.IsDBNull(8) ? string.Empty : reader.GetString(8),
                                    HistoryNO = reader.IsDBNull(9) ? 0 : reader.GetInt32(9)
                                };
                                linstSystemVersionUpgrade.Add(entity);
                            }
                        }
                    }
                }
            }
            return linstSystemVersionUpgrade;

        }
        /// <summary>
        /// 删除系统升级记录
        /// </summary>
        /// <param name="versionno">版本号</param>
        public void DelSystemUpgrade(int versionno)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // One batch with three statements, all using the same number, so versionno 7
                    // yields three "= 7" tests. It deletes the upgrade row and its per-system
                    // rows, and marks linked attachments deleted with the server time. The
                    // UP_SystemAttachmentRel rows are kept, which is why the third statement can
                    // still find the attachment IDs after the first two have run.
                    string strSql = string.Format(" delete UP_SystemUpgrade where VersionNo = {0};  delete UP_SystemVersionUpgrade  where  VersionNo = {1} ; update UP_Attachment SET IsDeleted=1, ModifyTime = getdate()  WHERE AttachmentID in ( select AttachmentID from UP_SystemAttachmentRel where VersionNo={2})", versionno, versionno, versionno);
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// 删除系统版本升级记录
        /// </summary>
        /// <param name="versionno">版本号</param>
        /// <param name="systemCode">系统编码</param>
        public void DelSystemVersionUpgrade(int versionno, string systemCode)
        {
            using (DbConnectionHelper helper = this.CreateConnection())
            {
                if (helper.HasConnection)
                {
                    // Mixes two styles: the version number is formatted into the text, while the
                    // system code binds as @SystemCode. A null code becomes an empty string, so it
                    // matches only rows whose SystemCode is empty.
                    string strSql = string.Format(@" delete from UP_SystemVersionUpgrade  where  VersionNo = {0} and SystemCode=@SystemCode  ", versionno);
                    using (DbCommand cmd = helper.CreateTextCommand(strSql))
                    {
                        cmd.Parameters.Add(helper.CreateParameter("@SystemCode", systemCode ?? string.Empty));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 删除单个升级信息
        /// </summary>
        public bool DeleteSystemVersionUpgrade(string strWhere)
        {
            // The WHERE keyword is always appended, so strWhere must hold a complete condition; it
            // goes into the SQL text exactly as given.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from UP_SystemVersionUpgrade ");
            strSql.Append(" where " + strWhere);
            // Runs through the static DbHelperSQL helper, so the HasConnection check used
            // elsewhere does not apply here.
            int rows = DbHelperSQL.ExecuteSql(strSql.ToString());
            // True when at least one row was deleted; zero rows gives false.
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetSystemUpgradeList(string strWhere)
        {
            // Returns the raw rows as a DataSet, with columns in the order listed, instead of
            // model objects.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select VersionNo,VersionContent,Flness,TaskType,CreateTime,CreateUserID,CreateUserName,IsOpen,OptionType,UpTimeID,SystemSettingID,HistoryNO ");
            strSql.Append(" FROM UP_SystemUpgrade ");
            // strWhere must not be null, since Trim is called on it; an empty or all-whitespace
            // string skips the WHERE clause and returns every row.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return DbHelperSQL.Query(strSql.ToString());
        }
        /// <summary>
        /// 获得单个升级信息
        /// </summary>
        public DataSet GetSystemVersionUpgradeList(string strWhere)
        {
            // Same pattern as GetSystemUpgradeList, applied to the per-system table: blank
            // strWhere lists all rows, and a null one throws at Trim.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select [ID],[SystemCode],[SystemName],[SysURL],[VersionNo] ,[CompletedState],[Message],[OptionTime],[RootDirectory],[HistoryNO] ");
            strSql.Append(" FROM UP_SystemVersionUpgrade ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return DbHelperSQL.Query(strSql.ToString());
        }
        /// <summary>
        /// 系统升级查询条件
        /// </summary>
        public bool ExistsInSystemVersionUpgrade(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from UP_SystemVersionUpgrade");
            // IsNullOrEmpty accepts null here, unlike the two list methods, but a whitespace-only
            // string still adds " where " followed by the blank text.
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql.Append(" where " + strWhere);
            }
            // The count(1) query is handed to DbHelperSQL.Exists, which produces the boolean from
            // it.
            return DbHelperSQL.Exists(strSql.ToString());
        }

    }
}
