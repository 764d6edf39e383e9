/*
 * Reads and writes group rows in TF_Group and user-to-group membership rows in TF_UserGroup,
 * building on DbBaseProvider<Group>. Each method opens its own connection with CreateConnection
 * and checks HasConnection. It then runs either a parameterized text command or a stored
 * procedure, and disposes both the command and the connection before it returns. No state is kept
 * between calls, so the methods can be called in any order. When no connection is available, each
 * method returns a default: empty lists, zero counts, false from DeleteGroupById, AddUserToGroup
 * and RemoveUserFromGroup, and true from the two existence checks, while Add writes nothing.
 */
namespace ZALNERA.SSO.Management.DAL.Providers
{
    using ZALNERA.SSO.Management.DAL.Models;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Text;
    using ZALNERA.SSO.Management.Common;
    using System.Data;
    using System.Data.Common;

    public class GroupProvider : DbBaseProvider<Group>
    {

        /// <summary>
        /// Inserts one group under a new id that is computed inside the same SQL batch, and takes
        /// only GroupName from the entity, so any GroupID it carries is ignored. The batch reads
        /// MAX(GroupID): an empty table gives 1, and a table whose highest id is 7 gives 8. If no
        /// connection is available, nothing is written and no error is raised.
        /// </summary>
        public override void Add(Group entity)
        {
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    // string.Format gets no arguments here and the text has no placeholders, so
                    // the SQL passes through unchanged. The group name reaches the statement only
                    // as the @GroupName parameter.
                    string comm = string.Format(@"DECLARE @MaxID INT; 
                                                   SELECT  @MaxID=CASE        WHEN MAX(GroupID) IS NULL THEN 1       ELSE MAX(GroupID)+1 END  FROM TF_Group;
                                                   INSERT INTO TF_Group  (GroupID, GroupName)  VALUES (@MaxID, @GroupName)");
                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(dbConn.CreateParameter("@GroupName", entity.GroupName));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the group with the given id from TF_Group only; this statement leaves membership
        /// rows in TF_UserGroup untouched. Returns true when at least one row was affected, and
        /// false when nothing matched or no connection was available.
        /// </summary>
        public bool DeleteGroupById(int groupId)
        {
            bool result = false;
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    string comm = string.Format("DELETE FROM TF_Group WHERE GroupID=@GroupID");
                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(dbConn.CreateParameter("@GroupID", groupId));
                        // ExecuteNonQuery returns the number of affected rows, and any count of
                        // one or more is treated as success.
                        int rs = cmd.ExecuteNonQuery();
                        if (rs >= 1)
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        public override void Update(Group entity)
        {
            throw new NotImplementedException();
        }

        public override void Delete(Group entity)
        {
            throw new NotImplementedException();
        }
        public override Group GetById(long Id)
        {
            throw new NotImplementedException();
        }

        public override Group GetById(string LogID)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Reads every group in the order the database returns them and maps columns by position:
        /// column 0 to GroupID and column 1 to GroupName. The SELECT column order must therefore
        /// stay in step with the ordinal reads. GroupName is read with GetString without a null
        /// check, so the column is expected to be non-NULL.
        /// </summary>
        public override List<Group> GetAll()
        {
            List<Group> result = new List<Group>();
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    string comm = string.Format("SELECT GroupID, GroupName FROM TF_Group");
                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Group musr = new Group
                                {
                                    GroupID = reader.GetInt32(0),
                                    GroupName = reader.GetString(1),
                                };
                                result.Add(musr);
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Runs the GetCountGroupByGroupName stored procedure and converts the first column of its
        /// first row to int. Convert.ToInt32 turns a null scalar into 0, and the method also
        /// returns 0 when no connection is available.
        /// </summary>
        public int GetCountGroupByGroupName(string groupName)
        {
            int result = 0;
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    string comm = "GetCountGroupByGroupName";

                    // CreateTextCommand is reused for a stored-procedure call. Once CommandType is
                    // switched to StoredProcedure, the command text is taken as the procedure
                    // name.
                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.Add(dbConn.CreateParameter("@GroupName", groupName));
                        result = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Returns one page of group and system rows from the QueryGroupBySystemCode procedure,
        /// passing fromRecord and toRecord through unchanged for the procedure to apply as bounds.
        /// Column 0 is read as GroupID, column 1 as GroupName and column 2 as SystemCode. A NULL
        /// GroupName or SystemCode becomes an empty string.
        /// </summary>
        public List<GroupConnectedSystem> QueryGroupConnectedSystemBySystemCode(string groupName, string systemCode, int fromRecord, int toRecord)
        {
            List<GroupConnectedSystem> result = new List<GroupConnectedSystem>();
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    string comm = "QueryGroupBySystemCode";

                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.Add(dbConn.CreateParameter("@GroupName", groupName));
                        cmd.Parameters.Add(dbConn.CreateParameter("@SystemCode", systemCode));
                        cmd.Parameters.Add(dbConn.CreateParameter("@fromRecord", fromRecord));
                        cmd.Parameters.Add(dbConn.CreateParameter("@toRecord", toRecord));

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Enable comes from the same column as SystemCode. A row with a
                                // non-NULL column 2 yields Enable true with that code; a NULL
                                // yields Enable false with an empty SystemCode.
                                GroupConnectedSystem musr = new GroupConnectedSystem
                                {
                                    GroupID = reader.GetInt32(0),
                                    GroupName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                    SystemCode = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                    Enable = !reader.IsDBNull(2),
                                };
                                result.Add(musr);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the TF_Group rows whose GroupName equals the argument, and returns false only
        /// when that count is below 1. Because the result starts as true, it stays true when no
        /// connection is available or the scalar comes back null.
        /// </summary>
        public bool IsExistsGroup(string groupName)
        {
            bool result = true;

            using (DbConnectionHelper dbConn = CreateConnection())
            {

                if (dbConn.HasConnection)
                {
                    string comm = "SELECT COUNT(*) FROM TF_Group WHERE  GroupName= @GroupName";
                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(dbConn.CreateParameter("@GroupName", groupName));
                        object obj = cmd.ExecuteScalar();
                        if (obj != null)
                        {
                            if (Convert.ToInt32(obj) < 1)
                            {
                                result = false;
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Returns the count from the stored procedure of the same name for the given group id and
        /// user name. The result is 0 when no connection is available or the scalar is null.
        /// </summary>
        public int GetCountUserOfGroupByUserNameAndGroupID(int groupId, string userName)
        {
            int result = 0;
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    string comm = "GetCountUserOfGroupByUserNameAndGroupID";

                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.Add(dbConn.CreateParameter("@GroupID", groupId));
                        cmd.Parameters.Add(dbConn.CreateParameter("@UserName", userName));
                        result = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Reads one page of users from the QueryGroupUserByGroupIDAndUserName procedure, taking
        /// the same group id and user name arguments as GetCountUserOfGroupByUserNameAndGroupID,
        /// with fromRecord and toRecord passed through as page bounds. Column 0 maps to UserID and
        /// column 1 to UserName, each replaced by an empty string when NULL. All other User fields
        /// keep their defaults.
        /// </summary>
        public List<User> QueryGroupUserByGroupIDAndUserName(int groupId, string userName, int fromRecord, int toRecord)
        {
            List<User> result = new List<User>();
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    string comm = "QueryGroupUserByGroupIDAndUserName";

                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.Add(dbConn.CreateParameter("@GroupID", groupId));
                        cmd.Parameters.Add(dbConn.CreateParameter("@UserName", userName));
                        cmd.Parameters.Add(dbConn.CreateParameter("@fromRecord", fromRecord));
                        cmd.Parameters.Add(dbConn.CreateParameter("@toRecord", toRecord));

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                User musr = new User
                                {
                                    UserID = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
                                    UserName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                };
                                result.Add(musr);
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Inserts one TF_UserGroup row linking the user to the group, and returns true only when
        /// exactly one row was inserted. It does not look for an existing membership first;
        /// IsExistsUserFromGroup answers that question separately.
        /// </summary>
        public bool AddUserToGroup(int groupId, string userId)
        {
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    string comm = @"INSERT INTO [TF_UserGroup]  ([UserID],[GroupID]) VALUES(@UserID ,@GroupID)";
                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        DbParameterCollection pc = cmd.Parameters;
                        pc.Add(dbConn.CreateParameter("@UserID", userId));
                        pc.Add(dbConn.CreateParameter("@GroupID", groupId));

                        // A single-row INSERT normally reports 1 affected row; any other count is
                        // returned as false.
                        int count = cmd.ExecuteNonQuery();
                        if (count == 1)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                // Reached only when HasConnection is false.
                return false;
            }
        }

        /// <summary>
        /// Deletes the membership row for this user and group pair. One deleted row returns true
        /// and zero rows return false. More than one row throws an ArgumentException whose message
        /// includes the row count, and that exception is raised only after the DELETE has already
        /// run.
        /// </summary>
        public bool RemoveUserFromGroup(int groupId, string userId)
        {
            using (DbConnectionHelper dbConn = CreateConnection())
            {
                if (dbConn.HasConnection)
                {
                    string comm = @"DELETE FROM [TF_UserGroup] WHERE UserID = @UserID AND GroupID = @GroupID ";
                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        DbParameterCollection pc = cmd.Parameters;
                        pc.Add(dbConn.CreateParameter("@UserID", userId));
                        pc.Add(dbConn.CreateParameter("@GroupID", groupId));

                        int rs = cmd.ExecuteNonQuery();
                        if (rs == 1)
                        {
                            return true;
                        }
                        else if (rs > 1)
                        {
                            throw new System.ArgumentException("删除了" + rs + "条数据");
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Follows the same pattern as IsExistsGroup but counts TF_UserGroup rows for the user and
        /// group pair. It returns false only when the count is below 1, and true in every other
        /// case, including when no connection is available.
        /// </summary>
        public bool IsExistsUserFromGroup(int groupId, string userId)
        {
            bool result = true;

            using (DbConnectionHelper dbConn = CreateConnection())
            {

                if (dbConn.HasConnection)
                {
                    string comm = "SELECT COUNT(*) FROM TF_UserGroup WHERE UserID = @UserID AND GroupID = @GroupID";
                    using (DbCommand cmd = dbConn.CreateTextCommand(comm))
                    {
                        DbParameterCollection prams = cmd.Parameters;
                        prams.Add(dbConn.CreateParameter("@UserID", userId));
                        prams.Add(dbConn.CreateParameter("@GroupID", groupId));
                        object obj = cmd.ExecuteScalar();
                        if (obj != null)
                        {
                            if (Convert.ToInt32(obj) < 1)
                            {
                                result = false;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
