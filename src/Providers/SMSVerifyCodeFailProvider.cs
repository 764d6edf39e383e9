/*
 * Stores one SMS verification-failure record per user in a single table keyed by UserID, reached
 * through one lazily created shared instance. Update inserts or overwrites by UserID in one batch,
 * Delete removes by UserID, the string GetById returns the first matching row, and the paged
 * GetAll passes a filter and sort to a stored procedure and reads back the total count. Add, the
 * long GetById and the parameterless GetAll throw NotSupportedException, so callers must use the
 * user-keyed members. Each operation opens its own connection and skips its work when
 * HasConnection is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZALNERA.SSO.Management.DAL.Models;
using System.Data.Common;
using ZALNERA.SSO.Management.Common;
using System.Data;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    public class SMSVerifyCodeFailProvider : DbBaseProvider<SMSVerifyCodeFailInfo>
    {
        public const string TABLENAME = "TSM_SMSVerifyCodeFail";
        /// <summary>
        /// Guards creation of _instance so that concurrent first reads of Instance build only one
        /// provider.
        /// </summary>
        private static object lockobj = new object();
        private static SMSVerifyCodeFailProvider _instance = null;
        public static SMSVerifyCodeFailProvider Instance
        {
            get
            {
                // The lock is taken on every read, not just the first, so the null check and the
                // assignment happen together.
                lock (lockobj)
                {
                    if (_instance == null)
                    {
                        _instance = new SMSVerifyCodeFailProvider();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to obtain a provider.
        /// </summary>
        private SMSVerifyCodeFailProvider()
        {
        }
        public override void Add(SMSVerifyCodeFailInfo entity)
        {
            // Rows are created through Update's upsert instead.
            throw new NotSupportedException();
        }
        public override void Update(SMSVerifyCodeFailInfo entity)
        {
            using (DbConnectionHelper dbconn = CreateConnection())
            {
                if (dbconn.HasConnection)
                {
                    // For a UserID with no row, this inserts one. Otherwise it overwrites
                    // CreateTime, EffectiveTime and Deadline on every row with that UserID.
                    // Calling it twice for the same user therefore updates rather than adds.
                    string strSql = string.Format(@"IF NOT EXISTS(SELECT * FROM {0} WHERE 1=1 AND UserID=@UserID) 
BEGIN
	INSERT INTO {0} (UserID,CreateTime,EffectiveTime,Deadline) 
	VALUES (@UserID,@CreateTime,@EffectiveTime,@Deadline)
END
ELSE
BEGIN
	UPDATE {0}
	SET CreateTime=@CreateTime
		,EffectiveTime=@EffectiveTime
		,Deadline=@Deadline
	WHERE 1=1 AND UserID=@UserID 
END", TABLENAME);
                    using (DbCommand cmd = dbconn.CreateTextCommand(strSql))
                    {
                        DbParameterCollection dbParameCol = cmd.Parameters;
                        dbParameCol.Add(dbconn.CreateParameter("@UserID", entity.UserID));
                        dbParameCol.Add(dbconn.CreateParameter("@CreateTime", entity.CreateTime));
                        dbParameCol.Add(dbconn.CreateParameter("@EffectiveTime", entity.EffectiveTime));
                        dbParameCol.Add(dbconn.CreateParameter("@Deadline", entity.Deadline));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        public override void Delete(SMSVerifyCodeFailInfo entity)
        {
            using (DbConnectionHelper dbconn = CreateConnection())
            {
                if (dbconn.HasConnection)
                {
                    // Removes every row for the entity's UserID. It does nothing if there is none.
                    // The other fields of the entity are not used.
                    string strSql = string.Format(@"DELETE FROM {0} WHERE 1=1 AND UserID=@UserID", TABLENAME);
                    using (DbCommand cmd = dbconn.CreateTextCommand(strSql))
                    {
                        DbParameterCollection dbParameCol = cmd.Parameters;
                        dbParameCol.Add(dbconn.CreateParameter("@UserID", entity.UserID));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        public override SMSVerifyCodeFailInfo GetById(long Id)
        {
            // Records are looked up by user, so use the string overload.
            throw new NotSupportedException();
        }
        public override SMSVerifyCodeFailInfo GetById(string userId)
        {
            SMSVerifyCodeFailInfo entity = null;
            using (DbConnectionHelper dbconn = CreateConnection())
            {
                if (dbconn.HasConnection)
                {
                    // The UserID is passed as a parameter rather than formatted into the SQL. Only
                    // the table name comes from the constant.
                    string strSql = string.Format(@"SELECT Id,UserID,CreateTime,EffectiveTime,Deadline FROM {0}", TABLENAME);
                    strSql += " WHERE 1=1 AND UserID=@UserID";

                    using (DbCommand cmd = dbconn.CreateTextCommand(strSql))
                    {
                        DbParameterCollection dbParameCol = cmd.Parameters;
                        dbParameCol.Add(dbconn.CreateParameter("@UserID", userId));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            List<SMSVerifyCodeFailInfo> entitys = rdr.MapToList<SMSVerifyCodeFailInfo>();
                            // If several rows match, the first row in reader order is returned.
                            // The method returns null when nothing matches or there is no
                            // connection.
                            if (entitys.Count > 0)
                            {
                                entity = entitys[0];
                            }
                        }
                    }
                }
            }
            return entity;
        }
        public override List<SMSVerifyCodeFailInfo> GetAll()
        {
            throw new NotSupportedException();
        }
        public List<SMSVerifyCodeFailInfo> GetAll(string userID, string orderBy, bool asc, int pageIndex, int pageSize, out int recordCount)
        {
            // These defaults are what the caller gets back when no connection is available.
            recordCount = 0;
            List<SMSVerifyCodeFailInfo> entitys = new List<SMSVerifyCodeFailInfo>();

            string sproc = "GetRecordByPage";
            StringBuilder builder = new StringBuilder();
            builder.Append("(1=1)");
            // The user ID is embedded as a literal in the where text the procedure receives, with
            // single quotes doubled. For example, ab'c becomes (UserID = 'ab''c'). A null or empty
            // ID applies no user filter.
            if (!string.IsNullOrEmpty(userID))
            {
                builder.AppendFormat(" AND (UserID = '{0}')", userID.Replace("'", "''"));
            }
            string strFlds = "Id,UserID,CreateTime,EffectiveTime,Deadline";
            string strTabname = TABLENAME;
            string[] orderColumns = strFlds.Split(',');
            // orderBy is trimmed and matched case-insensitively against the selected columns, and
            // anything else falls back to Id. For example, " createtime " with asc false yields "
            // CreateTime DESC".
            string orderColumn = orderColumns.FirstOrDefault(c => string.Equals(c, (orderBy ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase)) ?? "Id";
            string strOrder = string.Format(" {0} {1}", orderColumn, asc ? "ASC" : "DESC");
            using (DbConnectionHelper dbconn = CreateConnection())
            {
                if (dbconn.HasConnection)
                {
                    // The procedure name is passed as the command text, and the next line switches
                    // the command to stored-procedure mode.
                    using (DbCommand cmd = dbconn.CreateTextCommand(sproc))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        DbParameterCollection dbParameCol = cmd.Parameters;
                        dbParameCol.Add(dbconn.CreateParameter("@TblName", strTabname));
                        dbParameCol.Add(dbconn.CreateParameter("@FldName", strFlds));
                        dbParameCol.Add(dbconn.CreateParameter("@SqlWhere", builder.ToString()));
                        dbParameCol.Add(dbconn.CreateParameter("@OrderFild", strOrder));
                        dbParameCol.Add(dbconn.CreateParameter("@PageIndex", pageIndex));
                        dbParameCol.Add(dbconn.CreateParameter("@PageSize", pageSize));
                        // Sent with its initial value 0, then marked as output so the procedure
                        // can return the total row count.
                        dbParameCol.Add(dbconn.CreateParameter("@RecordCount", recordCount));

                        cmd.Parameters["@RecordCount"].Direction = ParameterDirection.Output;
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            entitys = rdr.MapToList<SMSVerifyCodeFailInfo>();
                        }
                        // Read only after the reader is disposed, because ADO.NET providers fill
                        // output parameters once the result set has been closed.
                        recordCount = Convert.ToInt32(cmd.Parameters["@RecordCount"].Value);
                    }
                }
            }
            return entitys;
        }
        /// <summary>
        /// Builds an entity by matching lower-cased column names, so column order and letter case
        /// do not matter, and unknown columns are ignored. Any NULL column leaves a default
        /// instead.
        /// </summary>
        private SMSVerifyCodeFailInfo ConvertToInfo(DbDataReader rdr)
        {
            SMSVerifyCodeFailInfo entity = new SMSVerifyCodeFailInfo();

            for (int i = 0; i < rdr.FieldCount; i++)
            {
                string colName = rdr.GetName(i).ToLower();
                switch (colName.ToLower())
                {
                    case "id":
                        // A NULL Id or Deadline becomes 0 rather than throwing from GetInt32.
                        entity.Id = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;
                    case "deadline":
                        entity.Deadline = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;
                    case "userid":
                        // A NULL user ID becomes an empty string, so callers never see null here.
                        entity.UserID = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;
                    case "createtime":
                        // A NULL time becomes a fixed date in the year 1900 rather than
                        // DateTime.MinValue. Callers can test for that value.
                        entity.CreateTime = rdr.IsDBNull(i) ? new DateTime(1900, 1, 1) : rdr.GetDateTime(i);
                        break;
                    case "effectivetime":
                        entity.EffectiveTime = rdr.IsDBNull(i) ? new DateTime(1900, 1, 1) : rdr.GetDateTime(i);
                        break;
                }
            }
            return entity;
        }
    }
}
