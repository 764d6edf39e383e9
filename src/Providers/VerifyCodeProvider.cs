/*
 * Stores and reads verification codes in TF_VerifyCodes, keyed by a BizCode and UserID pair,
 * together with their creation time, expiry time and a count of failed attempts. One shared
 * provider is handed out through Instance, but each method opens its own connection via
 * CreateConnection, so nothing is carried from one call to the next. Update inserts or refreshes a
 * code with an expiry set ConfigSettings.SMS_ExpireTimeOut minutes ahead, and the error-count
 * methods change ErrorCount afterwards. The Get overloads, GetById and both GetAll methods read
 * rows back through ConvertToInfo, which maps columns by name. Stored times come from the database
 * clock (Getdate), and GetCurrent returns that same clock to callers.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Utility;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    public class VerifyCodeProvider : DbBaseProvider<VerifyCodeInfo>
    {
        /// <summary>
        /// Guards the lazy creation of _instance, so that threads reading Instance for the first
        /// time at the same moment still produce only one provider.
        /// </summary>
        private static object lockobj = new object();
        private static VerifyCodeProvider _instance = null;
        /// <summary>
        /// Creates the provider on first use and returns the same object afterwards. Every read
        /// takes the lock, including reads after the instance already exists.
        /// </summary>
        public static VerifyCodeProvider Instance
        {
            get
            {
                lock (lockobj)
                {
                    if (_instance == null)
                    {
                        _instance = new VerifyCodeProvider();
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Private so that Instance is the only way to obtain a provider.
        /// </summary>
        private VerifyCodeProvider() { }

        #region 业务方法
        public override void Add(VerifyCodeInfo entity)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Upsert keyed on BizCode and UserID. A missing row is inserted with ErrorCount 0. An
        /// existing row gets the new SerialNo and VerifyCode, CreateTime reset to the database's
        /// current time, and ExpireTime moved to that time plus the configured minutes. The stored
        /// times always come from Getdate in the SQL, not from the entity's CreateTime or
        /// ExpireTime. Writing only through this method keeps at most one row per pair.
        /// </summary>
        public override void Update(VerifyCodeInfo entity)
        {
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
	                // The timeout is inserted into the SQL text as the minute count for DATEADD.
	                // With a value of 5, a code written at 10:00 server time expires at 10:05.
	                string expireTime=ConfigSettings.SMS_ExpireTimeOut.ToString();
                    // In the update branch, ErrorCount is kept only when the stored CreateTime
                    // falls on the current calendar day (DATEDIFF in days equals 0), and is reset
                    // to 0 otherwise. So failures add up across resends within one day: a code
                    // sent at 09:00 with ErrorCount 2 and resent at 15:00 keeps 2, but if it is
                    // resent the next morning it starts at 0. SQL Server evaluates every SET
                    // expression against the row's values from before the update, so the CASE
                    // compares with the old CreateTime even though CreateTime is set in the same
                    // statement.
                    string comm = @"IF NOT EXISTS(SELECT * FROM TF_VerifyCodes WHERE BizCode=@BizCode AND UserID=@UserID) 
BEGIN
	INSERT INTO TF_VerifyCodes (BizCode,UserID,SerialNo,VerifyCode,CreateTime,ExpireTime,ErrorCount) 
	VALUES (@BizCode,@UserID,@SerialNo,@VerifyCode,Getdate(),dateadd(MINUTE,"+ expireTime + @",Getdate()),0)
END
ELSE
BEGIN
	UPDATE TF_VerifyCodes
	SET SerialNo=@SerialNo
		,VerifyCode=@VerifyCode
		,CreateTime=Getdate()
		,ExpireTime=dateadd(MINUTE,"+ expireTime + @",Getdate()),ErrorCount=((CASE DateDiff(day,Getdate(),CreateTime) WHEN 0 THEN ErrorCount ELSE 0 END))
	WHERE BizCode=@BizCode AND UserID=@UserID 
END";
                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@BizCode", entity.BizCode));
                        prams.Add(db.CreateParameter("@UserID", entity.UserID));
                        prams.Add(db.CreateParameter("@SerialNo", entity.SerialNo));
                        prams.Add(db.CreateParameter("@VerifyCode", entity.VerifyCode));
                        prams.Add(db.CreateParameter("@CreateTime", entity.CreateTime));
                        prams.Add(db.CreateParameter("@ExpireTime", entity.ExpireTime));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// Adds one to ErrorCount for the BizCode and UserID row. If no row matches, nothing
        /// changes and nothing is reported back.
        /// </summary>
        public void AddErrorCount( int bizCode ,string userID)
        {
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @"UPDATE TF_VerifyCodes
	SET ErrorCount=ErrorCount+1
	WHERE BizCode=@BizCode AND UserID=@UserID";
                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@BizCode", bizCode));
                        prams.Add(db.CreateParameter("@UserID", userID));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites ErrorCount with the given value, for example 0 to clear failures. Returns the
        /// number of rows changed, which is 0 when no row matches or no connection is available.
        /// </summary>
        public int UpDateErrorCount(int bizCode, string userID, int errorCount)
        {
            int result = 0;
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @"UPDATE TF_VerifyCodes
	SET ErrorCount=@ErrorCount
	WHERE BizCode=@BizCode AND UserID=@UserID";
                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@BizCode", bizCode));
                        prams.Add(db.CreateParameter("@UserID", userID));
                        prams.Add(db.CreateParameter("@ErrorCount", errorCount));
                        result = cmd.ExecuteNonQuery();
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Removes the row for the entity's BizCode and UserID; no other entity field is used. The
        /// affected-row count is discarded, whereas the Delete(int, string) overload returns it.
        /// </summary>
        public override void Delete(VerifyCodeInfo entity)
        {
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = string.Format(@"DELETE FROM TF_VerifyCodes WHERE BizCode=@BizCode AND UserID=@UserID ");
                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        cmd.Parameters.Add(db.CreateParameter("@BizCode", entity.BizCode));
                        cmd.Parameters.Add(db.CreateParameter("@UserID", entity.UserID));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// The same delete by key, except that it returns the number of removed rows, so callers
        /// can tell whether a code existed.
        /// </summary>
        public int Delete(int bizCode, string userID)
        {
            int result = 0;
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @"DELETE FROM TF_VerifyCodes";

                    comm += @" WHERE BizCode=@BizCode AND UserID=@UserID";

                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@BizCode", bizCode));
                        prams.Add(db.CreateParameter("@UserID", userID));
                        result = cmd.ExecuteNonQuery();
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Reads the row with the given Id and returns null when none matches or no connection is
        /// available. Only the first row read is mapped.
        /// </summary>
        public override VerifyCodeInfo GetById(long Id)
        {
            VerifyCodeInfo result = null;
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @"SELECT Id,BizCode,UserID,SerialNo,VerifyCode,CreateTime,ExpireTime,ErrorCount FROM TF_VerifyCodes";

                    comm += @" WHERE Id=@Id";

                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@Id", Id));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                result = ConvertToInfo(rdr);
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// The same lookup as the long overload, except that the Id is bound as a string parameter.
        /// </summary>
        public override VerifyCodeInfo GetById(string Id)
        {
            VerifyCodeInfo result = null;
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @"SELECT Id,BizCode,UserID,SerialNo,VerifyCode,CreateTime,ExpireTime,ErrorCount FROM TF_VerifyCodes";

                    comm += @" WHERE Id=@Id";

                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@Id", Id));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                result = ConvertToInfo(rdr);
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Looks up the code for a BizCode and UserID pair and returns null when there is none. If
        /// several rows share the pair, only the first one the reader returns is mapped.
        /// </summary>
        public VerifyCodeInfo Get(int bizCode, string userID)
        {
            VerifyCodeInfo result = null;
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @"SELECT Id,BizCode,UserID,SerialNo,VerifyCode,CreateTime,ExpireTime,ErrorCount FROM TF_VerifyCodes";

                    comm += @" WHERE BizCode=@BizCode AND UserID=@UserID";

                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@BizCode", bizCode));
                        prams.Add(db.CreateParameter("@UserID", userID));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                result = ConvertToInfo(rdr);
                            }
                        }
                    }
                }
            }

            return result;
        }
		/// <summary>
		/// Returns the database server's current time, which is the clock Update uses for
		/// CreateTime and ExpireTime, so comparing it with a stored ExpireTime uses one clock on
		/// both sides. Falls back to the local DateTime.Now when no connection is available or no
		/// row is read.
		/// </summary>
		public DateTime GetCurrent()
        {
            DateTime result = DateTime.Now ;
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @" Select Getdate() ";
                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                result = rdr.GetDateTime(0);
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Works like Get(bizCode, userID) but matches only a row whose CreateTime falls on the
        /// same calendar day as createTime, because DATEDIFF in days must be 0. For example, a
        /// createTime of 14:00 matches a row created at 08:00 that day but not one created at 23:00
        /// the day before.
        /// </summary>
        public VerifyCodeInfo Get(int bizCode, string userID,DateTime createTime)
        {
            VerifyCodeInfo result = null;
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @"SELECT Id,BizCode,UserID,SerialNo,VerifyCode,CreateTime,ExpireTime,ErrorCount FROM TF_VerifyCodes";

                    comm += @" WHERE BizCode=@BizCode AND UserID=@UserID AND DateDiff(day,@CreateTime,CreateTime)=0";

                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@BizCode", bizCode));
                        prams.Add(db.CreateParameter("@UserID", userID));
                        prams.Add(db.CreateParameter("@CreateTime", createTime));
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                result = ConvertToInfo(rdr);
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Reads every row in the order the database returns it and maps each one through
        /// ConvertToInfo.
        /// </summary>
        public override List<VerifyCodeInfo> GetAll()
        {
            List<VerifyCodeInfo> result = new List<VerifyCodeInfo>();
            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    string comm = @"SELECT Id,BizCode,UserID,SerialNo,VerifyCode,CreateTime,ExpireTime,ErrorCount FROM TF_VerifyCodes";
                    using (DbCommand cmd = db.CreateTextCommand(comm))
                    {
                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                VerifyCodeInfo entity = ConvertToInfo(rdr);

                                if (entity != null) result.Add(entity);
                            }
                        }
                    }
                }
            }

            return result;
        }
        public List<VerifyCodeInfo> GetAll(string userID, int bizCode, int errorCount, string orderBy, bool asc, int pageIndex, int pageSize, out int recordCount)
        {
            recordCount = 0;
            List<VerifyCodeInfo> result = new List<VerifyCodeInfo>();

            string sp = "GetRecordByPage";
            System.Text.StringBuilder sqlWhere = new System.Text.StringBuilder();

            // The (1=1) seed gives each following " AND ..." clause something to attach to. This
            // keeps the fragment valid whether zero or several filters are added.
            sqlWhere.Append(@"(1=1)");

            if (!string.IsNullOrEmpty(userID))
            {
                // Single quotes in userID are doubled because the value is embedded as a string
                // literal in the filter text instead of being bound as a parameter. For example,
                // O'Neil becomes O''Neil.
                sqlWhere.AppendFormat(@" AND (UserID = '{0}')", userID.Replace("'", "''"));
            }
            if (bizCode > -1)
            {
                sqlWhere.AppendFormat(@" AND (BizCode = '{0}')", bizCode);
            }
            if (errorCount > -1)
            {
                sqlWhere.AppendFormat(@" AND (ErrorCount = '{0}')", errorCount);
            }

            string fldName = "Id,BizCode,UserID,SerialNo,VerifyCode,CreateTime,ExpireTime,ErrorCount";
            string tblName = "TF_VerifyCodes";
            // orderBy must equal one of the listed column names, ignoring case. Anything else,
            // including null or an empty string, falls back to Id, so only those column names
            // reach the sort clause.
            if (!Array.Exists(fldName.Split(','), f => string.Equals(f, orderBy, StringComparison.OrdinalIgnoreCase)))
            {
                orderBy = "Id";
            }
            // For example, orderBy "createtime" with asc false gives " createtime DESC", keeping
            // the caller's casing.
            string orderFild = string.Format(@" {0} {1}", orderBy, asc ? "ASC" : "DESC");

            using (DbConnectionHelper db = CreateConnection())
            {
                if (db.HasConnection)
                {
                    using (DbCommand cmd = db.CreateTextCommand(sp))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(db.CreateParameter("@TblName", tblName));
                        prams.Add(db.CreateParameter("@FldName", fldName));
                        prams.Add(db.CreateParameter("@SqlWhere", sqlWhere.ToString()));
                        prams.Add(db.CreateParameter("@OrderFild", orderFild));
                        prams.Add(db.CreateParameter("@PageIndex", pageIndex));
                        prams.Add(db.CreateParameter("@PageSize", pageSize));
                        // recordCount is still 0 here. That value only seeds the parameter before
                        // its direction is switched to Output on the next line.
                        prams.Add(db.CreateParameter("@RecordCount", recordCount));

                        cmd.Parameters["@RecordCount"].Direction = System.Data.ParameterDirection.Output;


                        using (DbDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                VerifyCodeInfo entity = ConvertToInfo(rdr);

                                if (entity != null) result.Add(entity);
                            }
                        }
                        // With ADO.NET providers such as SqlClient, output parameter values are
                        // filled in only after the reader is closed. This read must therefore stay
                        // after the reader's using block.
                        recordCount = Convert.ToInt32(cmd.Parameters["@RecordCount"].Value);

                    }
                }
            }

            return result;
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// Maps the current reader row to a VerifyCodeInfo by matching lowercased column names.
        /// Column order therefore does not matter, extra columns are ignored, and missing columns
        /// leave that property at its default. A NULL becomes 0, an empty string, or the fixed
        /// DateTime built in the code, depending on the property.
        /// </summary>
        private VerifyCodeInfo ConvertToInfo(DbDataReader  rdr)
        {
            VerifyCodeInfo result = new VerifyCodeInfo();

            for (int i = 0; i < rdr.FieldCount; i++)
            {
                switch (rdr.GetName(i).ToLower())
                {
                    // Id, BizCode and ErrorCount are read with GetInt32, so these columns are
                    // expected to hold int values.
                    case "id":
                        result.Id = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;
                    case "bizcode":
                        result.BizCode = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;
                    case "userid":
                        result.UserID = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;
                    case "serialno":
                        result.SerialNo = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;
                    case "verifycode":
                        result.VerifyCode = rdr.IsDBNull(i) ? string.Empty : rdr.GetString(i);
                        break;
                    case "createtime":
                        result.CreateTime = rdr.IsDBNull(i) ? new DateTime(1900, 01, 01) : rdr.GetDateTime(i);
                        break;
                    case "expiretime":
                        result.ExpireTime = rdr.IsDBNull(i) ? new DateTime(1900, 01, 01) : rdr.GetDateTime(i);
                        break;
                    case "errorcount":
                        result.ErrorCount = rdr.IsDBNull(i) ? 0 : rdr.GetInt32(i);
                        break;
                }
            }

            return result;
        }        
        #endregion

    }
}
