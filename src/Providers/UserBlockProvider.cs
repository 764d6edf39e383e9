/*
 * Manages the TF_UserBlock table, which holds one UserID per row, through a single shared provider
 * instance. Writes and deletes come in pairs: the overrides return nothing, while Update2 and
 * Delete(string) run the same statements and return the affected-row count, or -1 when no
 * connection is available. Reads map rows onto UserBlock with MapToList in one of three ways: all
 * rows, one row by UserID, or one page from the GetRecordByPage stored procedure together with the
 * total count. Each method opens and disposes its own connection and returns its default result
 * when HasConnection is false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.Common;
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Management.DAL.Models;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    public class UserBlockProvider : DbBaseProvider<UserBlock>
    {
        /// <summary>
        /// Guards creation of the shared instance. Because the lock is taken on every read of
        /// Instance, two threads cannot construct separate providers.
        /// </summary>
        static object lockobj = new object();
        private static UserBlockProvider _instance = null;
        public static UserBlockProvider Instance
        {
            get
            {
                lock (lockobj)
                {
                    if (_instance == null)
                    {
                        _instance = new UserBlockProvider();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way for outside code to obtain a provider.
        /// </summary>
        private UserBlockProvider()
        {
        }

        public override void Add(UserBlock entity)
        {
            throw new NotSupportedException();
        }

        public override void Update(UserBlock entity)
        {
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return;
                // The IF NOT EXISTS batch inserts the UserID only when no row has it. If a row
                // exists, the UPDATE branch matches it by the same UserID and writes that same
                // value, so a second call for one user does not add another row.
                string sql = @"IF NOT EXISTS(SELECT * FROM TF_UserBlock WHERE UserID=@UserID) 
BEGIN
	INSERT INTO TF_UserBlock (UserID) 
	VALUES (@UserID)
END
ELSE
BEGIN
	UPDATE TF_UserBlock
	SET UserID=@UserID
	WHERE UserID=@UserID 
END";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID" , entity.UserID));
                     cmd.ExecuteNonQuery();
                 }
            }  
        }
        public int Update2(UserBlock entity)
        {
            // Stays -1 when there is no connection, so callers can tell that case apart from a
            // count of zero.
            int ret = -1;
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return ret;
                string sql = @"IF NOT EXISTS(SELECT * FROM TF_UserBlock WHERE UserID=@UserID) 
BEGIN
	INSERT INTO TF_UserBlock (UserID) 
	VALUES (@UserID)
END
ELSE
BEGIN
	UPDATE TF_UserBlock
	SET UserID=@UserID
	WHERE UserID=@UserID 
END";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", entity.UserID));
                    ret = cmd.ExecuteNonQuery();
                }
            }
            return ret;
        }

        public override void Delete(UserBlock entity)
        {
            using (var dbHelper = CreateConnection())
            {
         
                if (false == dbHelper.HasConnection) return;

                string sql = string.Format(@"DELETE FROM TF_UserBlock WHERE UserID=@UserID ");
                     
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    cmd.Parameters.Add(dbHelper.CreateParameter("@UserID", entity.UserID));
                    cmd.ExecuteNonQuery();
                }
            }
        }
        public int Delete(string userId)
        {
            int ret = -1;
            using (var dbHelper = CreateConnection())
            {

                if (false == dbHelper.HasConnection) return ret;

                string sql = string.Format(@"DELETE FROM TF_UserBlock WHERE UserID=@UserID ");

                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    cmd.Parameters.Add(dbHelper.CreateParameter("@UserID", userId));
                    // The count tells how many rows matched; for example, it is 0 when the user
                    // had no row.
                    ret = cmd.ExecuteNonQuery();
                }
            }
            return ret;
        }
        public override UserBlock GetById(long Id)
        {
            throw new NotSupportedException();
        }

        public override UserBlock GetById(string userId)
        {
            UserBlock entity = null;
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return entity;        
                string sql = "SELECT UserID FROM TF_UserBlock";
                sql += " WHERE UserID=@UserID";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", userId));
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Only the first mapped row is returned. Null means either the user has no
                        // row or there is no connection.
                        var list = reader.MapToList<UserBlock>();
                        if (list.Count > 0)
                        {
                            entity = list[0];
                        }
                    }
                }
            }
            return entity;
        }

        public override List<UserBlock> GetAll()
        {
            List<UserBlock> list = new List<UserBlock>();
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return list;
                string sql = "SELECT * FROM TF_UserBlock";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        list = reader.MapToList<UserBlock>();
                    }
                }
            }
            return list;
        }

        public List<UserBlock> GetAll(
           string userID,
           string orderBy, bool asc, int pageIndex, int pageSize, out int recordCount)
        {
            // Set before any work, so the out value is 0 and the list is empty when no connection
            // can be opened.
            recordCount = 0;
         
            //use PROCEDURE [dbo].[GetRecordByPage]
            List<UserBlock> list = new List<UserBlock>();
            string spName = "GetRecordByPage";
            {
                StringBuilder sbCondition = new StringBuilder();
                sbCondition.Append("(1=1)");
                if (!string.IsNullOrEmpty(userID))
                {
                    // The filter is inlined as a literal with single quotes doubled; for example,
                    // ab'c becomes AND (UserID = 'ab''c').
                    sbCondition.AppendFormat(" AND (UserID = '{0}')", userID.Replace("'", "''"));
                }
                
                string fldName = "UserID";

                string tblName = "TF_UserBlock";

                // An empty or null orderBy, or sort text with other characters, falls back to UserID.
                if (string.IsNullOrEmpty(orderBy) || !Regex.IsMatch(orderBy, @"^[\w.\[\]]+$"))
                {
                    // For example, "UserID desc" contains a space and fails the pattern, so
                    // sorting uses UserID, while "[UserID]" passes unchanged.
                    orderBy = "UserID";
                }
                // For example, orderBy UserID with asc false gives " UserID DESC" as the
                // @OrderFild value.
                string sortOrder = string.Format(" {0} {1}", orderBy, (asc ? "ASC" : "DESC"));
                using (var dbHelper = CreateConnection())
                {
                    
                    if (dbHelper.HasConnection)
                    {
                        using (var cmd = dbHelper.CreateTextCommand(spName))
                        {
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            var p = cmd.Parameters;
                            p.Add(dbHelper.CreateParameter("@TblName", tblName));
                            p.Add(dbHelper.CreateParameter("@FldName", fldName));
                            p.Add(dbHelper.CreateParameter("@SqlWhere", sbCondition.ToString()));
                            p.Add(dbHelper.CreateParameter("@OrderFild", sortOrder));
                            p.Add(dbHelper.CreateParameter("@PageIndex", pageIndex));
                            p.Add(dbHelper.CreateParameter("@PageSize", pageSize));
                            // The initial 0 is only a starting value. The next line turns the
                            // parameter into an output that the procedure fills with the total
                            // number of matching rows.
                            p.Add(dbHelper.CreateParameter("@RecordCount", recordCount));
                            cmd.Parameters["@RecordCount"].Direction = System.Data.ParameterDirection.Output;
                            using (var reader = cmd.ExecuteReader())
                            {
                                list = reader.MapToList<UserBlock>();
                            }
                            // Read after the reader is disposed, because ADO.NET populates output
                            // parameters only once the result set has been closed.
                            recordCount = Convert.ToInt32(cmd.Parameters["@RecordCount"].Value);
                        }
                    }
                }
            }
            return list;
        }
    }
}
