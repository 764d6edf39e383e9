/*
 * Reads and writes system attachment records and system upgrade records through hand-written
 * parameterized SQL. Attachments live in UP_Attachment and are tied to an upgrade version number
 * through UP_SystemAttachmentRel. A caller stores a file with AddAttachment, links the returned ID
 * with AddAttachmentRel, and later finds it by version number, file name and target path. Each
 * method opens its own connection, skips its SQL when HasConnection is false, and turns reader
 * rows into models through one of two private column-name mappers. Removal is a soft delete that
 * only sets IsDeleted, and the version-based queries then filter that row out.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Management.DAL.Models;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    /// <summary>
    /// The generic base fixes the entity type to UpAttachment, but the class also reads
    /// UPSystemUpgrade rows through its own methods. Base CRUD members that don't fit this table
    /// throw NotSupportedException.
    /// </summary>
    public class SystemQuartzProvider : DbBaseProvider<UpAttachment>
    {
        /// <summary>
        /// 静态实例
        /// </summary>
        private static SystemQuartzProvider _instance = null;
        /// <summary>
        /// 单体模式
        /// </summary>
        public static SystemQuartzProvider Instance
        {
            // Creates the single instance on first access and hands back that same object on every
            // later call.
            get
            {
                if (_instance == null)
                {
                    _instance = new SystemQuartzProvider();
                }
                return _instance;
            }
        }

        #region 父类方法
        /// <summary>
        /// This override has an empty body, so calling the base Add writes nothing. AddAttachment
        /// is the method that inserts the row and returns its key.
        /// </summary>
        public override void Add(UpAttachment entity)
        {

        }
        /// <summary>
        /// 新增系统附件
        /// </summary>
        /// <param name="entity"></param>
        public Guid AddAttachment(UpAttachment entity)
        {
            using (var conn = CreateConnection())
            {
                // If HasConnection is false, the insert is skipped without an error, and the
                // entity's AttachmentID is still returned below.
                if (conn.HasConnection)
                {
                    // string.Format gets no arguments here and the text has no braces, so the SQL
                    // passes through unchanged. Every value is bound as a parameter.
                    string sql = string.Format(@"INSERT dbo.UP_Attachment( AttachmentID ,FileType ,FKTableName ,FKTableKeyValue ,FilePath ,[FileName] ,FileSize , SortNo ,ExtName ,IsDeleted ,CreateDate , CreateUserID ,ModifyTime ,ModifyUserID,TargetPath)
                    VALUES (@AttachmentID,@FileType,@FKTableName,@FKTableKeyValue,@FilePath,@FileName,@FileSize,@SortNo,@ExtName,@IsDeleted,@CreateDate,@CreateUserID,@ModifyTime,@ModifyUserID,@TargetPath)");
                    using (DbCommand cmd = conn.CreateTextCommand(sql))
                    {
                        DbParameterCollection dpc = cmd.Parameters;
                        dpc.Add(conn.CreateParameter("@AttachmentID", entity.AttachmentID));
                        dpc.Add(conn.CreateParameter("@FileType", entity.FileType));
                        // A null FKTableName or FilePath is stored as an empty string. The other
                        // string fields go in exactly as given.
                        dpc.Add(conn.CreateParameter("@FKTableName", entity.FKTableName ?? string.Empty));
                        dpc.Add(conn.CreateParameter("@FKTableKeyValue", entity.FKTableKeyValue));
                        dpc.Add(conn.CreateParameter("@FilePath", entity.FilePath ?? string.Empty));
                        dpc.Add(conn.CreateParameter("@FileName", entity.FileName));
                        dpc.Add(conn.CreateParameter("@FileSize", entity.FileSize));
                        dpc.Add(conn.CreateParameter("@SortNo", entity.SortNo));
                        dpc.Add(conn.CreateParameter("@ExtName", entity.ExtName));
                        dpc.Add(conn.CreateParameter("@IsDeleted", entity.IsDeleted));
                        dpc.Add(conn.CreateParameter("@CreateDate", entity.CreateDate));
                        dpc.Add(conn.CreateParameter("@CreateUserID", entity.CreateUserID));
                        // The entity property is ModifyDate, but the column and parameter are
                        // ModifyTime. ConvertToInfo maps the same pair back when reading.
                        dpc.Add(conn.CreateParameter("@ModifyTime", entity.ModifyDate));
                        dpc.Add(conn.CreateParameter("@ModifyUserID", entity.ModifyUserID));
                        dpc.Add(conn.CreateParameter("@TargetPath", entity.TargetPath));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            // The key comes from the caller's entity, not from the database, so it must be set
            // before this call. Returning it lets the caller pass it straight to AddAttachmentRel.
            return entity.AttachmentID;
        }

        /// <summary>
        /// 新增系统附件关系
        /// </summary>
        /// <param name="versionNo"></param>
        /// <param name="AttID"></param>
        /// <param name="type"></param>
        public void AddAttachmentRel(int versionNo, Guid AttID, int type)
        {
            // Links an attachment to an upgrade version with a type code. This runs on its own
            // connection, separate from the one AddAttachment uses, so this code does not join the
            // two inserts in one transaction. If this insert fails, the UP_Attachment row has no
            // link, and the version-based queries never return it.
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string sql = string.Format(@"INSERT INTO dbo.UP_SystemAttachmentRel( VersionNo ,AttachmentID ,UpAttachmentType)
                           VALUES (@VersionNo,@AttachmentID,@UpAttachmentType)");
                    using (DbCommand cmd = conn.CreateTextCommand(sql))
                    {
                        DbParameterCollection dpc = cmd.Parameters;
                        dpc.Add(conn.CreateParameter("@VersionNo", versionNo));
                        dpc.Add(conn.CreateParameter("@AttachmentID", AttID));
                        dpc.Add(conn.CreateParameter("@UpAttachmentType", type));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Update, Delete and the long and string GetById overloads all throw. Use
        /// UpdateAttStateToDelete to remove an attachment and GetById(Guid) to load one.
        /// </summary>
        public override void Update(UpAttachment entity)
        {
            throw new NotSupportedException();
        }

        public override void Delete(UpAttachment entity)
        {
            throw new NotSupportedException();
        }

        public override UpAttachment GetById(long Id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Of the three GetById overloads, a Guid argument binds to the working Guid version below.
        /// A long or string argument reaches an overload that throws.
        /// </summary>
        public override UpAttachment GetById(string Id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 通过主键ID获得系統附件實體
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public UpAttachment GetById(Guid Id)
        {
            // Stays null when there is no connection or no row matches the ID.
            UpAttachment upAttachment = null;
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // Unlike the version-based lookups, this query has no IsDeleted filter, so a
                    // soft-deleted attachment is still returned by its ID.
                    string sql = @"SELECT * FROM dbo.UP_Attachment";
                    sql += " WHERE AttachmentID=@Id";
                    using (DbCommand cmd = conn.CreateTextCommand(sql))
                    {
                        DbParameterCollection dpc = cmd.Parameters;
                        dpc.Add(conn.CreateParameter("@Id", Id));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                upAttachment = this.ConvertToInfo(rdr);
                            }
                        }
                    }
                }
            }
            return upAttachment;
        }

        /// <summary>
        /// 根据不通业务ID和文件名获取系统附件信息
        /// </summary>
        /// <param name="versionNo"></param>
        /// <param name="fileName"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public UpAttachment GetByFileName(int versionNo, string fileName, string targetPath)
        {
            // Returned as null when there is no connection or nothing matches.
            UpAttachment upAttachment = null;
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // Because of the join, only attachments linked through UP_SystemAttachmentRel
                    // can match, and IsDeleted=0 hides soft-deleted ones. If several rows match,
                    // only the first one read is returned, in whatever order the database
                    // produces.
                    string sql = @"SELECT b.* FROM dbo.UP_SystemAttachmentRel a INNER JOIN dbo.UP_Attachment b ON a.AttachmentID=b.AttachmentID 
  WHERE a.VersionNo=@VersionNo AND b.FileName=@FileName AND TargetPath=@TargetPath AND b.IsDeleted=0";
                    using (DbCommand cmd = conn.CreateTextCommand(sql))
                    {
                        DbParameterCollection dpc = cmd.Parameters;
                        dpc.Add(conn.CreateParameter("@VersionNo", versionNo));
                        // A null file name or target path becomes an empty string. It is not
                        // dropped as a filter, so it matches only rows whose column holds the
                        // empty string.
                        dpc.Add(conn.CreateParameter("@FileName", fileName ?? string.Empty));
                        dpc.Add(conn.CreateParameter("@TargetPath", targetPath ?? string.Empty));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                upAttachment = this.ConvertToInfo(rdr);
                            }
                        }
                    }
                }
            }
            return upAttachment;
        }

        /// <summary>
        /// 获得系統附件列表
        /// </summary>
        /// <param name="versionNo"></param>
        /// <returns></returns>
        public List<UpAttachment> GetAllAttListByVersionNo(int versionNo)
        {
            // The list is created up front. A missing connection, or a version with no live
            // attachments, therefore gives an empty list rather than null.
            List<UpAttachment> list = new List<UpAttachment>();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // An attachment linked to the same version by more than one relation row
                    // appears once for each of those rows.
                    string sql = @" SELECT b.* FROM dbo.UP_SystemAttachmentRel a INNER JOIN  dbo.UP_Attachment b 
                       ON a.AttachmentID=b.AttachmentID WHERE a.VersionNo=@VersionNo and b.IsDeleted=0";
                    using (DbCommand cmd = conn.CreateTextCommand(sql))
                    {
                        DbParameterCollection dpc = cmd.Parameters;
                        dpc.Add(conn.CreateParameter("@VersionNo", versionNo));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                UpAttachment upAttachment = this.ConvertToInfo(rdr);
                                list.Add(upAttachment);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 更新明细记录的状态为删除
        /// </summary>
        /// <param name="attID"></param>
        public void UpdateAttStateToDelete(Guid attID)
        {
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // Only the flag changes, and the attachment row and its UP_SystemAttachmentRel
                    // links remain. The attachment then drops out of GetByFileName and
                    // GetAllAttListByVersionNo, but GetById(Guid) still finds it. An unknown ID
                    // updates zero rows without an error.
                    string sql = @" UPDATE UP_Attachment SET IsDeleted=1 WHERE AttachmentID=@AttachmentID";
                    using (DbCommand cmd = conn.CreateTextCommand(sql))
                    {
                        DbParameterCollection dpc = cmd.Parameters;
                        dpc.Add(conn.CreateParameter("@AttachmentID", attID));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 获得所有系统升级记录
        /// </summary>
        /// <returns></returns>
        public List<UPSystemUpgrade> GetAllSystemUpgrade()
        {
            List<UPSystemUpgrade> list = new List<UPSystemUpgrade>();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // Reads every upgrade row with no filter or ORDER BY, so list order is
                    // whatever the database returns. The result is an empty list when there is no
                    // connection.
                    string sql = @"SELECT * FROM dbo.UP_SystemUpgrade";
                    using (DbCommand cmd = conn.CreateTextCommand(sql))
                    {
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                UPSystemUpgrade upSystemUpgrade = this.ConvertToUpSystemInfo(rdr);
                                list.Add(upSystemUpgrade);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 依据VersionNo获得系统升级记录
        /// </summary>
        /// <param name="versionNo"></param>
        /// <returns></returns>
        public UPSystemUpgrade GetSystemUpgradeByVersionID(int versionNo)
        {
            // Starts as a fresh model rather than null. A missing version, or no connection,
            // therefore yields an object holding default values, and a null check cannot detect
            // that case.
            UPSystemUpgrade upSystemUpgrade = new UPSystemUpgrade();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string sql = @"SELECT * FROM dbo.UP_SystemUpgrade where VersionNo=@VersionNo";
                    using (DbCommand cmd = conn.CreateTextCommand(sql))
                    {
                        DbParameterCollection dpc = cmd.Parameters;
                        dpc.Add(conn.CreateParameter("@VersionNo", versionNo));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            // Only the first matching row is mapped, and any further rows for the
                            // same version are ignored.
                            if (rdr.Read())
                            {
                                upSystemUpgrade = this.ConvertToUpSystemInfo(rdr);
                            }
                        }
                    }
                }
            }
            return upSystemUpgrade;
        }

        /// <summary>
        /// Listing every attachment is unsupported. GetAllAttListByVersionNo lists the live
        /// attachments for one version.
        /// </summary>
        public override List<UpAttachment> GetAll()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// 数据转换实体模型
        /// </summary>
        /// <param name="rdr"></param>
        /// <returns></returns>
        private UpAttachment ConvertToInfo(DbDataReader rdr)
        {
            // Properties are matched by column name rather than position, so the same mapper
            // serves both SELECT * and SELECT b.*. Columns missing from the switch are ignored,
            // and a case whose column is absent from the result leaves that property at the
            // model's default.
            UpAttachment sysAttInfo = new UpAttachment();
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                // A C# string switch compares exactly, including letter case. A column the reader
                // reports under a differently cased name falls through without setting anything.
                switch (rdr.GetName(i))
                {
                    case "AttachmentID":
                        // Each case replaces SQL NULL with a fixed fallback: Guid.Empty, 0, an
                        // empty string, or, for the date columns, one fixed DateTime built in
                        // code.
                        sysAttInfo.AttachmentID = rdr.IsDBNull(i) ? Guid.Empty : rdr.GetGuid(i);
                        break;

                    case "FileType":
                        sysAttInfo.FileType = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "FKTableName":
                        sysAttInfo.FKTableName = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "FKTableKeyValue":
                        sysAttInfo.FKTableKeyValue = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "FilePath":
                        sysAttInfo.FilePath = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "FileName":
                        sysAttInfo.FileName = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "FileSize":
                        sysAttInfo.FileSize = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "SortNo":
                        sysAttInfo.SortNo = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "ExtName":
                        sysAttInfo.ExtName = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "IsDeleted":
                        // A NULL IsDeleted is read as true, so the model treats that attachment as
                        // deleted. The version queries agree, since IsDeleted=0 is not true for
                        // NULL in SQL.
                        sysAttInfo.IsDeleted = rdr.IsDBNull(i) ? true : rdr.GetBoolean(i);
                        break;

                    case "CreateDate":
                        sysAttInfo.CreateDate = rdr.IsDBNull(i) ? new DateTime(1900, 1, 1) : rdr.GetDateTime(i);
                        break;

                    case "CreateUserID":
                        sysAttInfo.CreateUserID = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "ModifyTime":
                        // Reads the ModifyTime column into ModifyDate, mirroring the parameter
                        // mapping in AddAttachment.
                        sysAttInfo.ModifyDate = rdr.IsDBNull(i) ? new DateTime(1900, 1, 1) : rdr.GetDateTime(i);
                        break;

                    case "ModifyUserID":
                        sysAttInfo.ModifyUserID = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "TargetPath":
                        sysAttInfo.TargetPath = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;
                }
            }
            return sysAttInfo;
        }

        /// <summary>
        /// 数据转换实体模型
        /// </summary>
        /// <param name="rdr"></param>
        /// <returns></returns>
        private UPSystemUpgrade ConvertToUpSystemInfo(DbDataReader rdr)
        {
            // Uses the same name-matching loop as ConvertToInfo, applied to UP_SystemUpgrade
            // columns. Unknown columns are skipped, and absent ones keep the model's defaults.
            UPSystemUpgrade upSystemUpgrade = new UPSystemUpgrade();
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                switch (rdr.GetName(i))
                {
                    case "VersionNo":
                        upSystemUpgrade.VersionNo = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "VersionContent":
                        upSystemUpgrade.VersionContent = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "Flness":
                        upSystemUpgrade.Flness = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "TaskType":
                        upSystemUpgrade.TaskType = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "CreateTime":
                        upSystemUpgrade.CreateTime = rdr.IsDBNull(i) ? new DateTime(1900, 1, 1) : rdr.GetDateTime(i);
                        break;

                    case "CreateUserID":
                        upSystemUpgrade.CreateUserID = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "CreateUserName":
                        upSystemUpgrade.CreateUserName = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;

                    case "IsOpen":
                        // A NULL IsOpen becomes false, whereas a NULL IsDeleted on an attachment
                        // becomes true.
                        upSystemUpgrade.IsOpen = rdr.IsDBNull(i) ? false : rdr.GetBoolean(i);
                        break;

                    case "OptionType":
                        upSystemUpgrade.OptionType = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "UpTimeID":
                        upSystemUpgrade.UpTimeID = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "SystemSettingID":
                        upSystemUpgrade.SystemSettingID = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;

                    case "HistoryNO":
                        // HistoryNO is matched with that exact casing, like every other case in
                        // this switch.
                        upSystemUpgrade.HistoryNO = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;
                }
            }
            return upSystemUpgrade;
        }

    }
}
