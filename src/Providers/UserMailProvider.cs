/*
 * Reads and writes user mailbox bindings in TF_UserMail, where each row ties a UserID to an Email,
 * a main-mail flag, a MailServerId and a PinTag; it also lists TF_MailServer. Lookups left-join
 * TF_User, TF_UserMail and TF_MailServer, so one UserMailInfo carries the user's name, the binding
 * and its server's details, with MapToList filling fields from the column aliases in each query.
 * Writes are keyed either by UserID alone (Update, Delete(entity)) or by UserID and Email together
 * (UpdateUserMail, Delete(userID, email)). The int-returning variants report ExecuteNonQuery's
 * count, or -1 when no connection exists. Each method opens and disposes its own connection.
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
    public class UserMailProvider :DbBaseProvider<UserMailInfo>
    {
        /// <summary>
        /// Same lazy, lock-guarded singleton as in UserBlockProvider. The lock is held on each read
        /// of Instance, and the constructor is private, so only one UserMailProvider is built.
        /// </summary>
        static object lockobj = new object();
        private static UserMailProvider _instance = null;
        public static UserMailProvider Instance
        {
            get
            {
                lock (lockobj )
                {
                    if (_instance == null)
                    {
                        _instance = new UserMailProvider();
                    }
                }

                return _instance;
            }
        }

        private UserMailProvider() 
        {
        }

        #region IDbBaseConfig<UserMail> 成员

        public override void Add(UserMailInfo entity)
        {
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return;
                // A plain insert with no existence check. Nothing in this statement prevents a
                // second row for the same UserID and Email.
                string sql = @"INSERT INTO [TF_UserMail]
           ([UserID]
           ,[Email]
           ,[IsMainMail]
           ,[MailServerId]
           ,[PinTag])
     VALUES
           (@UserID,@Email,@IsMainMail,@MailServerId,@PinTag)";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", entity.UserID));
                    // A null Email is stored as an empty string. UserID, IsMainMail, MailServerId
                    // and PinTag go through unchanged.
                    p.Add(dbHelper.CreateParameter("@Email", entity.Email??string.Empty));
                    p.Add(dbHelper.CreateParameter("@IsMainMail", entity.IsMainMail));
                    p.Add(dbHelper.CreateParameter("@MailServerId", entity.MailServerId));
                    p.Add(dbHelper.CreateParameter("@PinTag", entity.PinTag));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public override void Update(UserMailInfo entity)
        {
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return;
                // Keyed on UserID only. If the user has no binding, a row is inserted; otherwise
                // every TF_UserMail row of that user receives the same Email, flag, server and
                // PinTag, so a user with two mailboxes ends with two identical rows.
                string sql = @"
IF NOT EXISTS(SELECT * FROM [TF_UserMail]  WHERE 1=1 AND UserID=@UserID) 
BEGIN
	INSERT INTO [TF_UserMail]
           ([UserID],[Email],[IsMainMail],[MailServerId],[PinTag])
     VALUES
           (@UserID,@Email,@IsMainMail,@MailServerId,@PinTag)
END
ELSE
BEGIN
	UPDATE [TF_UserMail] 
        SET [Email]=@Email,
        [IsMainMail]=@IsMainMail,
        [MailServerId]=@MailServerId,
        [PinTag]=@PinTag
        WHERE [UserID]=@UserID
END";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", entity.UserID));
                    p.Add(dbHelper.CreateParameter("@Email", entity.Email??string.Empty));
                    p.Add(dbHelper.CreateParameter("@IsMainMail", entity.IsMainMail));
                    p.Add(dbHelper.CreateParameter("@MailServerId", entity.MailServerId));
                    p.Add(dbHelper.CreateParameter("@PinTag", entity.PinTag));
                    cmd.ExecuteNonQuery();
                }
            }
           
        }
        public int UpdateUserMail(UserMailInfo entity)
        {
            // -1 marks the no-connection case; otherwise the value is the count ExecuteNonQuery
            // reports for whichever branch ran.
            int ret = -1;
            using (var dbHelper = CreateConnection())
            {
                          
                if (false == dbHelper.HasConnection) return ret;
                // Keyed on UserID and Email, so only the binding for this exact address is
                // inserted or changed and the user's other mailboxes stay as they are. In the
                // UPDATE, Email is set to the value it was matched on, so the key does not change.
                string sql = @"
IF NOT EXISTS(SELECT * FROM [TF_UserMail]  WHERE 1=1 AND UserID=@UserID AND Email=@Email) 
BEGIN
	INSERT INTO [TF_UserMail]
           ([UserID],[Email],[IsMainMail],[MailServerId],[PinTag])
     VALUES
           (@UserID,@Email,@IsMainMail,@MailServerId,@PinTag)
END
ELSE
BEGIN
	UPDATE [TF_UserMail] 
        SET [Email]=@Email,
        [IsMainMail]=@IsMainMail,
        [MailServerId]=@MailServerId,
        [PinTag]=@PinTag
        WHERE [UserID]=@UserID AND Email=@Email
END";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", entity.UserID));
                    p.Add(dbHelper.CreateParameter("@Email", entity.Email ?? string.Empty));
                    p.Add(dbHelper.CreateParameter("@IsMainMail", entity.IsMainMail));
                    p.Add(dbHelper.CreateParameter("@MailServerId", entity.MailServerId));
                    p.Add(dbHelper.CreateParameter("@PinTag", entity.PinTag));
                    ret = cmd.ExecuteNonQuery();
                }
            }
            return ret;
        }

        public override void Delete(UserMailInfo entity)
        {
            using (var dbHelper = CreateConnection())
            {
                           
                if (false == dbHelper.HasConnection) return;
                // Removes every binding the user has, whatever its Email.
                string sql = string.Format(@"DELETE FROM TF_UserMail WHERE UserID=@UserID", 1);
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", entity.UserID));
                    cmd.ExecuteNonQuery();
                }
            }        
        }
        public int Delete(string userID, string email)
        {
            int ret = -1;
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return ret;
                // Removes only the row matching both UserID and Email. The returned count is 0
                // when no such binding exists.
                string sql = string.Format(@"DELETE FROM TF_UserMail WHERE UserID=@UserID AND Email=@Email", 1);
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID",  userID));
                    p.Add(dbHelper.CreateParameter("@Email",  email));
                    ret = cmd.ExecuteNonQuery();
                }
            }   
            return ret;
        }

        public override UserMailInfo GetById(long Id)
        {
            throw new NotSupportedException();
        }

        public override UserMailInfo GetById(string userID)
        {
            UserMailInfo entity = null;
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return entity;
                // Although TF_UserMail is left-joined, the WHERE test on TF_UserMail.IsMainMail
                // discards users without a binding, so such a user yields null rather than a row
                // with empty mail columns. TF_MailServer columns are still null when MailServerId
                // matches no server.
                string sql = @"SELECT TF_User.UserID AS UserID, 
TF_User.UserName AS EmployeeName, 
TF_User.RTXNo, 
TF_UserMail.Email, 
TF_UserMail.IsMainMail, 
TF_UserMail.MailServerId, 
TF_UserMail.PinTag, 
TF_MailServer.ServerType, 
TF_MailServer.Domain, 
TF_MailServer.WebLoginUrl, 
TF_MailServer.DisplayNameCN AS EmailDisplayNameCN, 
TF_MailServer.DisplayNameEN AS EmailDisplayNameEN, 
TF_MailServer.Description
FROM TF_User 
	LEFT OUTER JOIN TF_UserMail 
	ON TF_User.UserID = TF_UserMail.UserID 
LEFT OUTER JOIN TF_MailServer 
	ON TF_UserMail.MailServerId = TF_MailServer.ServerId
WHERE TF_User.UserID=@UserID AND TF_UserMail.IsMainMail=1";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", userID));
                    using (var reader = cmd.ExecuteReader())
                    {
                        var list = reader.MapToList<UserMailInfo>();
                        // If the user has more than one main-mail row, the first one the reader
                        // returns is used.
                        if (list.Count > 0)
                        {
                            entity = list[0];
                        }
                    }               
                }
            }
            return entity;
        }
        public UserMailInfo GetById(string userID,string email)
        {
            UserMailInfo entity = null;
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return entity;
                // Same joins and aliases as GetById(userID), filtered by Email instead of the
                // main-mail flag. The Email condition likewise excludes users who have no binding.
                string sql = @"SELECT TF_User.UserID AS UserID, 
TF_User.UserName AS EmployeeName, 
TF_User.RTXNo, 
TF_UserMail.Email, 
TF_UserMail.IsMainMail, 
TF_UserMail.MailServerId, 
TF_UserMail.PinTag, 
TF_MailServer.ServerType, 
TF_MailServer.Domain, 
TF_MailServer.WebLoginUrl, 
TF_MailServer.DisplayNameCN AS EmailDisplayNameCN, 
TF_MailServer.DisplayNameEN AS EmailDisplayNameEN, 
TF_MailServer.Description
FROM TF_User 
	LEFT OUTER JOIN TF_UserMail 
	ON TF_User.UserID = TF_UserMail.UserID 
LEFT OUTER JOIN TF_MailServer 
	ON TF_UserMail.MailServerId = TF_MailServer.ServerId
WHERE TF_User.UserID=@UserID AND TF_UserMail.Email=@Email";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", userID));
                    p.Add(dbHelper.CreateParameter("@Email", email));
                    using (var reader = cmd.ExecuteReader())
                    {
                        var list = reader.MapToList<UserMailInfo>();
                        if (list.Count > 0)
                        {
                            entity = list[0];
                        }
                    }
                }
            }
            return entity;
        }

        public UserMailInfo GetFromUserMail(string userID, string email)
        {
            UserMailInfo entity = null;
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return entity;
                // Starts from TF_UserMail rather than TF_User, so a binding whose UserID has no
                // TF_User row is still returned, with EmployeeName and RTXNo null. For the same
                // reason, UserID is taken from TF_UserMail.
                string sql = @"SELECT TF_UserMail.UserID AS UserID, 
TF_User.UserName AS EmployeeName, 
TF_User.RTXNo, 
TF_UserMail.Email, 
TF_UserMail.IsMainMail, 
TF_UserMail.MailServerId, 
TF_UserMail.PinTag, 
TF_MailServer.ServerType, 
TF_MailServer.Domain, 
TF_MailServer.WebLoginUrl, 
TF_MailServer.DisplayNameCN AS EmailDisplayNameCN, 
TF_MailServer.DisplayNameEN AS EmailDisplayNameEN, 
TF_MailServer.Description
FROM TF_UserMail
	LEFT OUTER JOIN TF_User 
	ON TF_User.UserID = TF_UserMail.UserID 
LEFT OUTER JOIN TF_MailServer 
	ON TF_UserMail.MailServerId = TF_MailServer.ServerId
WHERE 1=1
AND TF_UserMail.UserID=@UserID 
AND TF_UserMail.Email=@Email";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    var p = cmd.Parameters;
                    p.Add(dbHelper.CreateParameter("@UserID", userID));
                    p.Add(dbHelper.CreateParameter("@Email", email));
                    using (var reader = cmd.ExecuteReader())
                    {
                        var list = reader.MapToList<UserMailInfo>();
                        if (list.Count > 0)
                        {
                            entity = list[0];
                        }
                    }
                }
            }
            return entity;
        }

        /// <summary>
        /// One row per user, including users with no mailbox (mail columns null), and one row per
        /// binding for users with several.
        /// </summary>
        public override List<UserMailInfo> GetAll()
        {
            List<UserMailInfo> list = new List<UserMailInfo>();
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return list;
                // No WHERE clause, so the result holds every user and every binding. Server fields
                // are filled only where a binding's MailServerId matches a TF_MailServer row.
                string sql = @"SELECT TF_User.UserID AS UserID, 
TF_User.UserName AS EmployeeName, 
TF_User.RTXNo, 
TF_UserMail.Email, 
TF_UserMail.IsMainMail, 
TF_UserMail.MailServerId, 
TF_UserMail.PinTag, 
TF_MailServer.ServerType, 
TF_MailServer.Domain, 
TF_MailServer.WebLoginUrl, 
TF_MailServer.DisplayNameCN AS EmailDisplayNameCN, 
TF_MailServer.DisplayNameEN AS EmailDisplayNameEN, 
TF_MailServer.Description
FROM TF_User 
	LEFT OUTER JOIN TF_UserMail 
	ON TF_User.UserID = TF_UserMail.UserID 
LEFT OUTER JOIN TF_MailServer 
	ON TF_UserMail.MailServerId = TF_MailServer.ServerId";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        list = reader.MapToList<UserMailInfo>();
                    }
                }
            }
            return list;
        }

        public List<UserMailInfo> GetAll(
           string userID,
           string email,
           int mailServerId,
           string orderBy, bool asc, int pageIndex, int pageSize, out int recordCount)
        {
            // Zero stays the out value, and the empty list is returned, when no connection can be
            // opened.
            recordCount = 0;
            //use PROCEDURE [dbo].[GetRecordByPage]
            List<UserMailInfo> list = new List<UserMailInfo>();
            string spName = "GetRecordByPage";
            {
                StringBuilder sbCondition = new StringBuilder();
                sbCondition.Append("(1=1)");
                // The procedure receives TF_User left-joined to TF_UserMail, so this clause drops
                // users who have no binding and each returned row is an actual mailbox.
                sbCondition.Append(" AND (TF_UserMail.UserID IS NOT NULL)");
                if (!string.IsNullOrEmpty(userID))
                {
                    // Filters are inlined as literals with single quotes doubled; for example, the
                    // email a'b@x becomes AND (TF_UserMail.Email = 'a''b@x').
                    sbCondition.AppendFormat(" AND (TF_UserMail.UserID = '{0}')", userID.Replace("'", "''"));
                }
                if (!string.IsNullOrEmpty(email))
                {
                    sbCondition.AppendFormat(" AND (TF_UserMail.Email = '{0}')", email.Replace("'", "''"));
                }
                // Zero or a negative id means no server filter. An id of 3 adds AND
                // (TF_UserMail.MailServerId = '3'), a quoted literal compared against the column.
                if (mailServerId > 0)
                {
                    sbCondition.AppendFormat(" AND (TF_UserMail.MailServerId = '{0}')", mailServerId);
                }
                // Passed as @FldName. Unlike the single-row queries, this list also selects
                // TF_MailServer.ManageName and leaves out RTXNo.
                string fldName = @"TF_UserMail.UserID, 
TF_UserMail.Email, 
TF_UserMail.IsMainMail, 
TF_UserMail.MailServerId, 
TF_UserMail.PinTag, 
TF_User.UserName AS EmployeeName, 
TF_MailServer.ServerType, 
TF_MailServer.Domain, 
TF_MailServer.WebLoginUrl, 
TF_MailServer.DisplayNameCN AS EmailDisplayNameCN, 
TF_MailServer.DisplayNameEN AS EmailDisplayNameEN, 
TF_MailServer.ManageName, 
TF_MailServer.Description";

                // The whole join text is passed as @TblName in place of a single table name.
                string tblName = @"TF_User 
LEFT OUTER JOIN TF_UserMail ON TF_UserMail.UserID = TF_User.UserID 
LEFT OUTER JOIN TF_MailServer ON TF_UserMail.MailServerId = TF_MailServer.ServerId";

                // Known sort names are mapped to qualified columns, because the bare names would
                // be ambiguous across the joined tables. A null or empty orderBy sorts by UserID.
                if (string.IsNullOrEmpty(orderBy) || orderBy.Equals("UserID", StringComparison.CurrentCultureIgnoreCase))
                {
                    orderBy = "TF_UserMail.UserID";
                }
                else if (orderBy.Equals("Email", StringComparison.CurrentCultureIgnoreCase))
                {
                    orderBy = "TF_UserMail.Email";
                }
                else if (orderBy.Equals("IsMainMail", StringComparison.CurrentCultureIgnoreCase))
                {
                    orderBy = "TF_UserMail.IsMainMail";
                }
                else if (orderBy.Equals("MailServerId", StringComparison.CurrentCultureIgnoreCase))
                {
                    orderBy = "TF_UserMail.MailServerId";
                }
                else if (orderBy.Equals("UserName", StringComparison.CurrentCultureIgnoreCase))
                {
                    orderBy = "TF_User.UserName";
                }
                else if (!Regex.IsMatch(orderBy, @"^[\w.\[\]]+$"))
                {
                    // Any other name made only of word characters, dots and brackets passes
                    // through as written, for example TF_MailServer.Domain. Anything else, such as
                    // "Email DESC" with its space, falls back to TF_UserMail.UserID.
                    orderBy = "TF_UserMail.UserID";
                }
                // For example, orderBy "email" with asc false matches the Email case above,
                // ignoring case, and yields " TF_UserMail.Email DESC".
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
                            // 0 is only the starting value. The Direction set next makes the
                            // procedure return the total matching-row count in this parameter.
                            p.Add(dbHelper.CreateParameter("@RecordCount", recordCount));
                            cmd.Parameters["@RecordCount"].Direction = System.Data.ParameterDirection.Output;
                            using (var reader = cmd.ExecuteReader())
                            {
                                list = reader.MapToList<UserMailInfo>();
                            }
                            // Read after the reader is disposed, because output values are
                            // available only once the result set is closed. A recordCount larger
                            // than the list means further pages exist.
                            recordCount = Convert.ToInt32(cmd.Parameters["@RecordCount"].Value);
                        }
                    }
                }
            }
            return list;
        }

        #endregion

        #region MailServer

        /// <summary>
        /// Returns every TF_MailServer row mapped onto MailServerInfo, or an empty list when there
        /// is no connection.
        /// </summary>
        public List<MailServerInfo> GetAllMailServer()
        {
            List<MailServerInfo> list = new List<MailServerInfo>();
            using (var dbHelper = CreateConnection())
            {
                if (false == dbHelper.HasConnection) return list;
                string sql = "SELECT * FROM TF_MailServer";
                using (var cmd = dbHelper.CreateTextCommand(sql))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        list = reader.MapToList<MailServerInfo>();
                    }
                }
            }
            return list;
        }

        #endregion
    }
}
