/*
 * Reads and writes access grants that tie connected systems to organizations, groups, positions
 * and users, and turns the rows into model objects for the management layer. Every method opens a
 * connection helper inside a using block and checks HasConnection first. When there is no
 * connection it returns a default right away: an empty list, zero, null, false, or true for the
 * update and access methods. Some methods send inline parameterized SQL and others call stored
 * procedures by name. GetUserOrgGroupPositinSystemCodeByID is the only method that combines
 * results: it calls GetOrgGroupPositinSystemCodeByID and GetUserSystemCodeByID and merges them.
 */
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Management.DAL.Models;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace ZALNERA.SSO.Management.DAL.Providers
{
  /// <summary>
  /// Provider for the TS_AuthInfo grant table. It overrides the four base entity operations and
  /// adds lookups, paged queries, counts and enable/disable calls for each grant holder type. It
  /// keeps no state of its own between calls, so each method opens and disposes its own connection.
  /// </summary>
  public class AuthInfoProvider : DbBaseProvider<AuthInfo>
  {
    public AuthInfoProvider()
      : base()
    {
    }

    /// <summary>
    /// Inserts one grant row. When there is no connection nothing is written and the caller gets no
    /// signal, because the method returns void.
    /// </summary>
    public override void Add(AuthInfo entity)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return;
        // string.Format is given no arguments here, so the SQL text passes through unchanged. All
        // values reach the database only through the named parameters.
        string sql = string.Format("INSERT INTO TS_AuthInfo (SystemCode, OrgID, GroupID, PositionID, UserID,Enable) \r\n                    VALUES (@SystemCode, @OrgID, @GroupID, @PositionID, @UserID,@Enable)");
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          DbParameterCollection parameters = textCommand.Parameters;
          // A null SystemCode or UserID is stored as an empty string rather than NULL. Queries
          // elsewhere that test for an empty UserID therefore treat such a row the same as a
          // missing user.
          parameters.Add(connectionHelper.CreateParameter("@SystemCode", entity.SystemCode ?? string.Empty));
          // OrgID, GroupID and PositionID are bound as their decimal string forms, for example
          // OrgID 42 becomes "42". The database is left to convert them back to the column types.
          parameters.Add(connectionHelper.CreateParameter("@OrgID", entity.OrgID.ToString()));
          parameters.Add(connectionHelper.CreateParameter("@GroupID", entity.GroupID.ToString()));
          parameters.Add(connectionHelper.CreateParameter("@PositionID", entity.PositionID.ToString()));
          parameters.Add(connectionHelper.CreateParameter("@UserID", entity.UserID ?? string.Empty));
          parameters.Add(connectionHelper.CreateParameter("@Enable", entity.Enable));
          textCommand.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// The WHERE clause matches the grant row on SystemCode, OrgID, GroupID, PositionID and UserID,
    /// so only that grant receives the entity's Enable value; other grants of the system stay.
    /// </summary>
    public override void Update(AuthInfo entity)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return;
        // Every SET value is the same as its WHERE value, so a matching row keeps its keys. If no
        // row has these five keys, nothing is updated and nothing is inserted.
        string sql = string.Format("UPDATE TS_AuthInfo SET SystemCode = @SystemCode, OrgID= @OrgID , GroupID= @GroupID , PositionID= @PositionID , UserID= @UserID ,Enable=@Enable\r\n                    WHERE SystemCode = @SystemCode AND OrgID = @OrgID AND GroupID = @GroupID AND PositionID = @PositionID AND UserID = @UserID");
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          DbParameterCollection parameters = textCommand.Parameters;
          // The parameters are built exactly as in Add, including the empty-string substitution. A
          // grant stored through Add with a null UserID is therefore matched again here by its
          // empty string.
          parameters.Add(connectionHelper.CreateParameter("@SystemCode", entity.SystemCode ?? string.Empty));
          parameters.Add(connectionHelper.CreateParameter("@OrgID", entity.OrgID.ToString()));
          parameters.Add(connectionHelper.CreateParameter("@GroupID", entity.GroupID.ToString()));
          parameters.Add(connectionHelper.CreateParameter("@PositionID", entity.PositionID.ToString()));
          parameters.Add(connectionHelper.CreateParameter("@UserID", entity.UserID ?? string.Empty));
          parameters.Add(connectionHelper.CreateParameter("@Enable", entity.Enable));
          textCommand.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Removes every grant row whose SystemCode matches, whatever its OrgID, GroupID, PositionID,
    /// UserID or Enable values. The other fields of the entity are ignored.
    /// </summary>
    public override void Delete(AuthInfo entity)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return;
        string sql = string.Format("DELETE FROM TS_AuthInfo WHERE SystemCode = @SystemCode");
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          // Unlike Add and Update, SystemCode is bound as given, with no empty-string substitution
          // when it is null.
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", entity.SystemCode));
          textCommand.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Loads every grant row in the table with no filter. Columns are read by ordinal in SELECT
    /// order: OrgID as a 64-bit value and GroupID and PositionID as 32-bit values, matching the
    /// entity's fields.
    /// </summary>
    public override List<AuthInfo> GetAll()
    {
      List<AuthInfo> list = new List<AuthInfo>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(string.Format("SELECT SystemCode, OrgID, GroupID, PositionID, UserID,Enable FROM TS_AuthInfo")))
        {
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              AuthInfo authInfo = new AuthInfo();
              authInfo.SystemCode = dbDataReader.GetString(0);
              authInfo.OrgID = dbDataReader.GetInt64(1);
              authInfo.GroupID = dbDataReader.GetInt32(2);
              authInfo.PositionID = dbDataReader.GetInt32(3);
              authInfo.UserID = dbDataReader.GetString(4);
              authInfo.Enable = dbDataReader.GetBoolean(5);
              list.Add(authInfo);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Counts the grant rows held by one user for one system. Note that the arguments come in the
    /// order userID then systemCode, the reverse of how the SQL lists them. With no connection the
    /// result is 0.
    /// </summary>
    public int GetCountBySystemAndID(string userID, string systemCode)
    {
      int count = 0;
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return count;
        string sql = string.Format("SELECT COUNT(SystemCode) FROM TS_AuthInfo WHERE SystemCode=@SystemCode AND UserID=@UserID");
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          DbParameterCollection parameters = textCommand.Parameters;
          parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          // ExecuteScalar returns the single COUNT value, and Convert.ToInt32 turns that boxed
          // result into an int.
          count = Convert.ToInt32(textCommand.ExecuteScalar());
        }
        return count;
      }
    }

    /// <summary>
    /// Lists every user in the given organization together with that user's direct grant, if any,
    /// for one system. Only the grant table is consulted, so grants inherited through org, group or
    /// position are not taken into account.
    /// </summary>
    public List<UserConnectedSystem> GetUserConnectedSystemByOrgID1(long orgID, string systemCode)
    {
      List<UserConnectedSystem> list = new List<UserConnectedSystem>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        // The inner join to TF_UserOrg keeps only users who belong to @OrgID. The left join keeps
        // users who have no grant row for @SystemCode, and for them the SystemCode and Enable
        // columns come back NULL.
        string sql = "SELECT UserID, UserName, RTXNo, Email, Mobil, TUserOrg.OrgID as OrgID, TAuthInfo.SystemCode, TAuthInfo.[Enable] FROM TF_User TUser \tINNER JOIN ( \t\tselect TF_UserOrg.UserID as UserOrg_UserID,TF_UserOrg.OrgID from TF_UserOrg \t) as TUserOrg \ton TUser.UserID=TUserOrg.UserOrg_UserID \tLeft JOIN ( \t\tSELECT TS_AuthInfo.UserID as AuthInfo_UserID,TS_AuthInfo.SystemCode as SystemCode, [Enable]  \t\tFROM TS_AuthInfo  \t\twhere TS_AuthInfo.SystemCode=@SystemCode \t) TAuthInfo \tON TUser.UserID=TAuthInfo.AuthInfo_UserID where TUserOrg.OrgID=@OrgID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@OrgID", orgID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              UserConnectedSystem userConnectedSystem = new UserConnectedSystem();
              // Columns are read by ordinal. Column 5 (OrgID) is selected but not copied to the
              // result object.
              userConnectedSystem.UserID = dbDataReader.IsDBNull(0) ? string.Empty : dbDataReader.GetString(0);
              userConnectedSystem.UserName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              userConnectedSystem.RTXNo = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader.GetString(2);
              userConnectedSystem.Email = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              userConnectedSystem.Mobil = dbDataReader.IsDBNull(4) ? string.Empty : dbDataReader.GetString(4);
              userConnectedSystem.SystemCode = dbDataReader.IsDBNull(6) ? string.Empty : dbDataReader.GetString(6);
              // With no grant row, SystemCode is NULL, so Enable is false. With a grant row whose
              // Enable is NULL, Enable is true. Otherwise the stored flag is used; for example, a
              // row with Enable 0 gives false.
              userConnectedSystem.Enable = dbDataReader.IsDBNull(7) ? !dbDataReader.IsDBNull(6) : dbDataReader.GetBoolean(7);
              list.Add(userConnectedSystem);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Returns true when the user table holds at least one row with this UserID. With no connection
    /// it returns false.
    /// </summary>
    public bool ExistUser(string userID)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return false;
        string sql = "Select Count(UserID) From TF_User Where UserID=@UserID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          DbParameterCollection parameters = textCommand.Parameters;
          parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          return Convert.ToInt32(textCommand.ExecuteScalar()) > 0;
        }
      }
    }

    /// <summary>
    /// Runs the GetUserNotSystemCodeByID procedure and maps each result row to a ConnectedSystem.
    /// Column 0 is read as SystemCode with no null check. For the other columns, a null text
    /// becomes empty, a null Display becomes false, and a null OrderIndex becomes 0.
    /// </summary>
    public List<ConnectedSystem> GetUserNotSystemCodeByID(string userID)
    {
      List<ConnectedSystem> list = new List<ConnectedSystem>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "GetUserNotSystemCodeByID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          // CreateTextCommand builds a text command, so the type has to be switched here. Without
          // the switch, the procedure name alone would be sent as a SQL statement.
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              ConnectedSystem connectedSystem = new ConnectedSystem();
              connectedSystem.SystemCode = dbDataReader.GetString(0);
              connectedSystem.SystemEnName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              connectedSystem.SystemChName = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader.GetString(2);
              connectedSystem.ShortName = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              connectedSystem.SystemURL = dbDataReader.IsDBNull(4) ? string.Empty : dbDataReader.GetString(4);
              connectedSystem.Display = !dbDataReader.IsDBNull(5) && dbDataReader.GetBoolean(5);
              connectedSystem.OrderIndex = dbDataReader.IsDBNull(6) ? 0 : dbDataReader.GetInt32(6);
              list.Add(connectedSystem);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Builds the set of systems a user can reach, keyed by SystemCode. It starts from systems
    /// inherited through the user's orgs, groups and positions, then lets the user's own grants
    /// override them. Each of the two calls opens its own connection.
    /// </summary>
    public Dictionary<string, ConnectedSystem> GetUserOrgGroupPositinSystemCodeByID(string userID)
    {
      Dictionary<string, ConnectedSystem> dictionary = new Dictionary<string, ConnectedSystem>();
      List<ConnectedSystem> inheritedSystems = this.GetOrgGroupPositinSystemCodeByID(userID);
      List<ConnectedSystemEnable> directGrants = this.GetUserSystemCodeByID(userID);
      foreach (ConnectedSystem connectedSystem in inheritedSystems)
      {
        // When the inherited list holds the same SystemCode more than once, the first entry is
        // kept and later ones are skipped. This avoids the duplicate-key exception Dictionary.Add
        // would throw.
        if (!dictionary.ContainsKey(connectedSystem.SystemCode))
          dictionary.Add(connectedSystem.SystemCode, connectedSystem);
      }
      foreach (ConnectedSystemEnable connectedSystemEnable in directGrants)
      {
        // A direct grant wins over inheritance. For example, if A and B are inherited and the user
        // has A disabled and C enabled, the result is B and C. A direct grant with Enable true on
        // an inherited system leaves the inherited entry in place.
        if (dictionary.ContainsKey(connectedSystemEnable.SystemCode))
        {
          if (!connectedSystemEnable.Enable)
            dictionary.Remove(connectedSystemEnable.SystemCode);
        }
        else if (connectedSystemEnable.Enable)
          dictionary.Add(connectedSystemEnable.SystemCode, new ConnectedSystem()
          {
            SystemCode = connectedSystemEnable.SystemCode,
            SystemEnName = connectedSystemEnable.SystemEnName,
            SystemChName = connectedSystemEnable.SystemChName,
            ShortName = connectedSystemEnable.ShortName,
            SystemURL = connectedSystemEnable.SystemURL,
            Display = connectedSystemEnable.Display,
            OrderIndex = connectedSystemEnable.OrderIndex
          });
      }
      return dictionary;
    }

    /// <summary>
    /// Runs the GetOrgGroupPositinSystemCodeByID procedure for the user and maps the rows with the
    /// same column layout and null defaults as GetUserNotSystemCodeByID. Its result is the
    /// inherited side of the merge in GetUserOrgGroupPositinSystemCodeByID.
    /// </summary>
    public List<ConnectedSystem> GetOrgGroupPositinSystemCodeByID(string userID)
    {
      List<ConnectedSystem> list = new List<ConnectedSystem>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "GetOrgGroupPositinSystemCodeByID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              ConnectedSystem connectedSystem = new ConnectedSystem();
              connectedSystem.SystemCode = dbDataReader.GetString(0);
              connectedSystem.SystemEnName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              connectedSystem.SystemChName = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader.GetString(2);
              connectedSystem.ShortName = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              connectedSystem.SystemURL = dbDataReader.IsDBNull(4) ? string.Empty : dbDataReader.GetString(4);
              connectedSystem.Display = !dbDataReader.IsDBNull(5) && dbDataReader.GetBoolean(5);
              connectedSystem.OrderIndex = dbDataReader.IsDBNull(6) ? 0 : dbDataReader.GetInt32(6);
              list.Add(connectedSystem);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Gathers the orgs, positions and groups through which the user holds grant rows for one
    /// system. The WHERE clause matches rows whose OrgID, PositionID or GroupID is one of the
    /// user's memberships. It returns null when no row matches or there is no connection.
    /// </summary>
    public ConnectedSystem GetOrgGroupPositinSystemCodeByUserID(string systemCode, string userID)
    {
      ConnectedSystem entity = null;
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return entity;
        // The left joins supply the system, org, group and position names. When a referenced row
        // is absent, its name column comes back NULL and is mapped to an empty string below. The
        // Enable column is selected but not read.
        string sql = "SELECT     TS_AuthInfo.SystemCode, TS_ConnectedSystem.SystemEnName, TS_ConnectedSystem.SystemChName, TS_ConnectedSystem.SystemURL, \r\n                      TS_ConnectedSystem.ShortName, TS_AuthInfo.OrgID, TS_AuthInfo.GroupID, TS_AuthInfo.PositionID, TS_AuthInfo.UserID, \r\n                      TS_AuthInfo.Enable, TF_Organization.OrgName, TF_Group.GroupName, TF_Position.PositionName\r\nFROM         TS_AuthInfo LEFT OUTER JOIN\r\n                      TF_Position ON TS_AuthInfo.PositionID = TF_Position.PositionID LEFT OUTER JOIN\r\n                      TF_Group ON TS_AuthInfo.GroupID = TF_Group.GroupID LEFT OUTER JOIN\r\n                      TF_Organization ON TS_AuthInfo.OrgID = TF_Organization.OrgID LEFT OUTER JOIN\r\n                      TS_ConnectedSystem ON TS_AuthInfo.SystemCode = TS_ConnectedSystem.SystemCode\r\nWhere (TS_AuthInfo.OrgID in (select OrgID From TF_UserOrg Where UserID=@UserID)\r\n\t\t\tor TS_AuthInfo.PositionID in (select PositionID From TF_UserPosition Where UserID=@UserID)\r\n\t\t\tor TS_AuthInfo.GroupID in (select GroupID From TF_UserGroup Where UserID=@UserID))\r\nAND TS_AuthInfo.SystemCode=@SystemCode";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          DbParameterCollection parameters = textCommand.Parameters;
          parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              // The system fields are taken only from the first row, because every row shares the
              // same SystemCode. Columns are looked up by name through GetOrdinal, so the order of
              // the SELECT list does not matter here.
              if (entity == null)
                entity = new ConnectedSystem()
                {
                  SystemCode = dbDataReader.GetString(dbDataReader.GetOrdinal("SystemCode")),
                  SystemEnName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("SystemEnName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("SystemEnName")),
                  SystemChName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("SystemChName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("SystemChName")),
                  ShortName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("ShortName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("ShortName")),
                  SystemURL = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("SystemURL")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("SystemURL")),
                  Orgs = new List<Organization>(),
                  Positions = new List<Position>(),
                  Groups = new List<Group>()
                };
              // A NULL id is replaced by -1 so that the positive-value tests below reject it. An
              // id of 0 is rejected in the same way.
              long orgID = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("OrgID")) ? -1L : dbDataReader.GetInt64(dbDataReader.GetOrdinal("OrgID"));
              int positionID = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("PositionID")) ? -1 : dbDataReader.GetInt32(dbDataReader.GetOrdinal("PositionID"));
              int groupID = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("GroupID")) ? -1 : dbDataReader.GetInt32(dbDataReader.GetOrdinal("GroupID"));
              // Each row lands in exactly one list, chosen in the order org, then position, then
              // group. For example, a row with OrgID 5 and PositionID 8 adds only an Organization.
              // No check is made for repeats, so two rows for the same org add it twice.
              if (orgID > 0L)
              {
                entity.Orgs.Add(new Organization()
                {
                  OrgID = orgID,
                  OrgName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("OrgName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("OrgName"))
                });
              }
              else if (positionID > 0)
              {
                entity.Positions.Add(new Position()
                {
                  PositionID = positionID,
                  PositionName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("PositionName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("PositionName"))
                });
              }
              else if (groupID > 0)
              {
                entity.Groups.Add(new Group()
                {
                  GroupID = groupID,
                  GroupName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("GroupName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("GroupName"))
                });
              }
            }
          }
        }
        return entity;
      }
    }

    /// <summary>
    /// Runs the GetUserSystemCodeByID procedure and returns the user's own grants, each with its
    /// Enable flag in column 7; a null flag maps to false. The columns before it follow the same
    /// layout as the other ConnectedSystem readers. This list is the override side of the merge in
    /// GetUserOrgGroupPositinSystemCodeByID.
    /// </summary>
    public List<ConnectedSystemEnable> GetUserSystemCodeByID(string userID)
    {
      List<ConnectedSystemEnable> list = new List<ConnectedSystemEnable>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "GetUserSystemCodeByID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              ConnectedSystemEnable connectedSystemEnable = new ConnectedSystemEnable();
              connectedSystemEnable.SystemCode = dbDataReader.GetString(0);
              connectedSystemEnable.SystemEnName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              connectedSystemEnable.SystemChName = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader.GetString(2);
              connectedSystemEnable.ShortName = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              connectedSystemEnable.SystemURL = dbDataReader.IsDBNull(4) ? string.Empty : dbDataReader.GetString(4);
              connectedSystemEnable.Display = !dbDataReader.IsDBNull(5) && dbDataReader.GetBoolean(5);
              connectedSystemEnable.OrderIndex = dbDataReader.IsDBNull(6) ? 0 : dbDataReader.GetInt32(6);
              connectedSystemEnable.Enable = !dbDataReader.IsDBNull(7) && dbDataReader.GetBoolean(7);
              list.Add(connectedSystemEnable);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Returns one system together with the user rows that hold a grant to it whose Enable equals
    /// the enable argument. It returns null if there are no such rows. Users is filled, while Orgs,
    /// Positions and Groups are created empty and stay empty.
    /// </summary>
    public ConnectedSystem GetSystemCodeByUserID(string systemCode, string userID, bool enable)
    {
      ConnectedSystem entity = null;
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return entity;
        // The WHERE clause requires TS_AuthInfo.UserID to equal @UserID, so every matched row
        // carries that same user. The left join to TF_User only supplies the name, which is empty
        // if no user row exists.
        string sql = "SELECT TS_AuthInfo.SystemCode, TS_ConnectedSystem.SystemEnName, TS_ConnectedSystem.SystemChName, TS_ConnectedSystem.SystemURL, \r\n\tTS_ConnectedSystem.ShortName, TS_AuthInfo.OrgID, TS_AuthInfo.GroupID, TS_AuthInfo.PositionID, TS_AuthInfo.UserID, \r\n\tTS_AuthInfo.Enable, TF_User.UserName\r\nFROM TS_AuthInfo \r\nLEFT OUTER JOIN TS_ConnectedSystem ON TS_AuthInfo.SystemCode = TS_ConnectedSystem.SystemCode\r\nLEFT OUTER JOIN TF_User ON TS_AuthInfo.UserID = TF_User.UserID\r\nWhere TS_AuthInfo.UserID=@UserID\r\nAND TS_AuthInfo.SystemCode=@SystemCode\r\nAND TS_AuthInfo.Enable = @Enable";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          DbParameterCollection parameters = textCommand.Parameters;
          parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          parameters.Add(connectionHelper.CreateParameter("@Enable", enable));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              if (entity == null)
                entity = new ConnectedSystem()
                {
                  SystemCode = dbDataReader.GetString(dbDataReader.GetOrdinal("SystemCode")),
                  SystemEnName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("SystemEnName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("SystemEnName")),
                  SystemChName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("SystemChName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("SystemChName")),
                  ShortName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("ShortName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("ShortName")),
                  SystemURL = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("SystemURL")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("SystemURL")),
                  Users = new List<User>(),
                  Orgs = new List<Organization>(),
                  Positions = new List<Position>(),
                  Groups = new List<Group>()
                };
              // The userID argument is overwritten with each row's UserID. Rows whose UserID is
              // NULL or empty are skipped, so such grants do not appear in Users.
              userID = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("UserID")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("UserID"));
              if (!string.IsNullOrEmpty(userID))
              {
                entity.Users.Add(new User()
                {
                  UserID = userID,
                  UserName = dbDataReader.IsDBNull(dbDataReader.GetOrdinal("UserName")) ? string.Empty : dbDataReader.GetString(dbDataReader.GetOrdinal("UserName"))
                });
              }
            }
          }
        }
        return entity;
      }
    }

    /// <summary>
    /// Calls the UpdateOrgByOrgID procedure to set one org's Enable for a system. It returns true
    /// after execution, and also returns true when there was no connection, so the result does not
    /// tell the two apart.
    /// </summary>
    public bool UpdateConnectedSystemOrg(long orgID, string systemCode, bool enable)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return true;
        string commandText = "UpdateOrgByOrgID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@OrgID", orgID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@Enable", enable));
          textCommand.ExecuteNonQuery();
        }
        return true;
      }
    }

    /// <summary>
    /// Same call shape as UpdateConnectedSystemOrg, but it runs UpdateOrgAndChildByOrgID. The
    /// org-and-child scope is decided entirely inside the procedure.
    /// </summary>
    public bool UpdateConnectedSystemOrgAndChild(long orgID, string systemCode, bool enable)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return true;
        string commandText = "UpdateOrgAndChildByOrgID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@OrgID", orgID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@Enable", enable));
          textCommand.ExecuteNonQuery();
        }
        return true;
      }
    }

    /// <summary>
    /// Returns one page of orgs matching a name for a system. The fromRecord and toRecord bounds
    /// are passed straight to the procedure, and GetCountConnectedSystemOrgByOrgName gives the
    /// total to page against. A null parent id maps to 0.
    /// </summary>
    public List<Organization> QueryConnectedSystemOrgByOrgName(string orgName, string systemCode, int fromRecord, int toRecord)
    {
      List<Organization> list = new List<Organization>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "QueryConnectedSystemOrgByOrgName";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@OrgName", orgName));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@fromRecord", fromRecord));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@toRecord", toRecord));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              Organization organization = new Organization();
              organization.OrgID = dbDataReader.GetInt64(0);
              organization.OrgName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              organization.ParentOrgID = dbDataReader.IsDBNull(2) ? 0L : dbDataReader.GetInt64(2);
              // FullPath joins columns 3 and 4 with "&" after removing all trailing dashes from
              // each. For example, "Head-Sales-" and "1-5--" give "Head-Sales&1-5". If both
              // columns are NULL the result is just "&".
              organization.FullPath = (dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3).TrimEnd('-')) + "&" + (dbDataReader.IsDBNull(4) ? string.Empty : dbDataReader.GetString(4).TrimEnd('-'));
              list.Add(organization);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Returns the total number of rows that QueryConnectedSystemOrgByOrgName would page through
    /// for the same name and system. It returns 0 with no connection.
    /// </summary>
    public int GetCountConnectedSystemOrgByOrgName(string orgName, string systemCode)
    {
      int count = 0;
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return count;
        string commandText = "GetCountConnectedSystemOrgByOrgName";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@OrgName", orgName));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          count = Convert.ToInt32(textCommand.ExecuteScalar());
        }
        return count;
      }
    }

    /// <summary>
    /// Maps the GetParentOrgsByOrgID procedure rows to Organization objects. Unlike the paged org
    /// query, ParentOrgID is read without a null check and FullPath is kept as returned, with
    /// trailing dashes left in place.
    /// </summary>
    public List<Organization> GetParentOrgsByOrgID(long orgID)
    {
      List<Organization> list = new List<Organization>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "GetParentOrgsByOrgID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@OrgID", orgID));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              Organization organization = new Organization();
              organization.OrgID = dbDataReader.GetInt64(0);
              organization.OrgName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              organization.ParentOrgID = dbDataReader.GetInt64(2);
              organization.FullPath = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              list.Add(organization);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Same row mapping as GetParentOrgsByOrgID, but the procedure is keyed by user. The lookup of
    /// the user's orgs happens inside the procedure.
    /// </summary>
    public List<Organization> GetParentOrgsByUserID(string userID)
    {
      List<Organization> list = new List<Organization>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "GetParentOrgsByUserID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              Organization organization = new Organization();
              organization.OrgID = dbDataReader.GetInt64(0);
              organization.OrgName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              organization.ParentOrgID = dbDataReader.GetInt64(2);
              organization.FullPath = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              list.Add(organization);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Returns the count of positions matching a name, used as the total for
    /// QueryPositionConnectedSystemBySystemCode paging. It returns 0 with no connection.
    /// </summary>
    public int GetCountPositionByPositionName(string positionName)
    {
      int count = 0;
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return count;
        string commandText = "GetCountPositionByPositionName";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@PositionName", positionName));
          count = Convert.ToInt32(textCommand.ExecuteScalar());
        }
        return count;
      }
    }

    /// <summary>
    /// Returns one page of positions with their grant state for a system, using the same fromRecord
    /// and toRecord paging as the org query.
    /// </summary>
    public List<PositionConnectedSystem> QueryPositionConnectedSystemBySystemCode(string positionName, string systemCode, int fromRecord, int toRecord)
    {
      List<PositionConnectedSystem> list = new List<PositionConnectedSystem>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "QueryPositionBySystemCode";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@PositionName", positionName));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@fromRecord", fromRecord));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@toRecord", toRecord));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              PositionConnectedSystem positionConnectedSystem = new PositionConnectedSystem();
              positionConnectedSystem.PositionID = dbDataReader.GetInt32(0);
              positionConnectedSystem.PositionName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              positionConnectedSystem.SystemCode = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader.GetString(2);
              // Enable is not read from a flag column. It is true exactly when column 2
              // (SystemCode) is present, so a position listed with SystemCode "X" counts as
              // enabled, and one with NULL gets an empty code and false.
              positionConnectedSystem.Enable = !dbDataReader.IsDBNull(2);
              list.Add(positionConnectedSystem);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Calls UpdatePositionByPositionID with the position, system and flag. Like the other update
    /// methods it returns true whether or not a connection was available.
    /// </summary>
    public bool UpdateConnectedSystemPosition(int positionID, string systemCode, bool enable)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return true;
        string commandText = "UpdatePositionByPositionID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@PositionID", positionID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@Enable", enable));
          textCommand.ExecuteNonQuery();
        }
        return true;
      }
    }

    /// <summary>
    /// Counts positions whose id is at or below the given one, which is the id's 1-based rank in
    /// ascending id order. For example, with ids 3, 7 and 9, an input of 7 gives 2, and an input of
    /// 8 also gives 2 because the id need not exist.
    /// </summary>
    public int GetLocatePositionRecordOrderByPositionID(int positionID)
    {
      int count = 0;
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return count;
        string sql = "select Count(PositionID) from TF_Position where TF_Position.PositionID <= @PositionID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@PositionID", positionID));
          count = Convert.ToInt32(textCommand.ExecuteScalar());
        }
        return count;
      }
    }

    /// <summary>
    /// Returns the count of groups matching a name for the given user, which is the total for
    /// QueryGroupConnectedSystemBySystemCode paging. How the UserID narrows the groups is decided
    /// by the procedure.
    /// </summary>
    public int GetCountGroupByGroupName(string groupName, string userId)
    {
      int count = 0;
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return count;
        string commandText = "GetCountGroupByGroupName";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@GroupName", groupName));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userId));
          count = Convert.ToInt32(textCommand.ExecuteScalar());
        }
        return count;
      }
    }

    /// <summary>
    /// Returns one page of groups with their grant state for a system. It passes the same name and
    /// user filter as GetCountGroupByGroupName along with the record bounds.
    /// </summary>
    public List<GroupConnectedSystem> QueryGroupConnectedSystemBySystemCode(string groupName, string systemCode, string userId, int fromRecord, int toRecord)
    {
      List<GroupConnectedSystem> list = new List<GroupConnectedSystem>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "QueryGroupBySystemCode";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@GroupName", groupName));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userId));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@fromRecord", fromRecord));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@toRecord", toRecord));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              GroupConnectedSystem groupConnectedSystem = new GroupConnectedSystem();
              groupConnectedSystem.GroupID = dbDataReader.GetInt32(0);
              groupConnectedSystem.GroupName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              groupConnectedSystem.SystemCode = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader.GetString(2);
              // As with positions, a group counts as enabled exactly when the procedure returns a
              // non-NULL SystemCode in column 2.
              groupConnectedSystem.Enable = !dbDataReader.IsDBNull(2);
              list.Add(groupConnectedSystem);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Calls UpdateGroupByGroupID with the group, system and flag, and returns true after execution
    /// or when there was no connection.
    /// </summary>
    public bool UpdateConnectedSystemGroup(int groupID, string systemCode, bool enable)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return true;
        string commandText = "UpdateGroupByGroupID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@GroupID", groupID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@Enable", enable));
          textCommand.ExecuteNonQuery();
        }
        return true;
      }
    }

    /// <summary>
    /// Lists the users of an org for one system. Each user's effective Enable combines the direct
    /// grant with grants through the user's orgs, positions and groups. The list is not
    /// deduplicated, so a user appears once for each row the joins produce.
    /// </summary>
    public List<UserConnectedSystem> _GetUserConnectedSystemByOrgID(long orgID, string systemCode)
    {
      List<UserConnectedSystem> list = new List<UserConnectedSystem>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        // Each nested RIGHT OUTER JOIN pairs the user's org, position or group memberships with
        // grant rows for @SystemCode, and the outer LEFT JOIN keeps users who have none. Missing
        // grants therefore show up as NULL code and flag columns 8 to 13.
        string sql = "SELECT TUser.UserID, TUser.UserName, TUser.RTXNo, TUser.Email, TUser.Mobil, TUserOrg.OrgID as OrgID, TAuthInfo.SystemCode, TAuthInfo.[Enable], TOrgAuthInfo.SystemCode as OrgSystemCode, TOrgAuthInfo.[Enable] as OrgEnable, TPositionAuthInfo.SystemCode as PositionSystemCode, TPositionAuthInfo.[Enable] as PositionEnable, TGroupAuthInfo.SystemCode as GroupSystemCode, TGroupAuthInfo.[Enable] as GroupEnable FROM TF_User TUser     INNER JOIN (         select TF_UserOrg.UserID as UserOrg_UserID,TF_UserOrg.OrgID from TF_UserOrg     ) as TUserOrg     on TUser.UserID=TUserOrg.UserOrg_UserID     Left JOIN (         SELECT TS_AuthInfo.UserID as AuthInfo_UserID,TS_AuthInfo.SystemCode as SystemCode, [Enable]         FROM TS_AuthInfo          Where TS_AuthInfo.SystemCode=@SystemCode     ) TAuthInfo     ON TUser.UserID=TAuthInfo.AuthInfo_UserID     LEFT OUTER JOIN TS_AuthInfo AS TOrgAuthInfo     RIGHT OUTER JOIN TF_UserOrg ON TOrgAuthInfo.OrgID = TF_UserOrg.OrgID  ON      TUser.UserID = TF_UserOrg.UserID And TOrgAuthInfo.SystemCode=@SystemCode     LEFT OUTER JOIN TS_AuthInfo AS TPositionAuthInfo     RIGHT OUTER JOIN TF_UserPosition ON TPositionAuthInfo.PositionID = TF_UserPosition.PositionID ON      TUser.UserID = TF_UserPosition.UserID And TPositionAuthInfo.SystemCode=@SystemCode     LEFT OUTER JOIN TS_AuthInfo AS TGroupAuthInfo     RIGHT OUTER JOIN TF_UserGroup ON TGroupAuthInfo.GroupID = TF_UserGroup.GroupID ON      TUser.UserID = TF_UserGroup.UserID And TGroupAuthInfo.SystemCode=@SystemCode where TUserOrg.OrgID=@OrgID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(sql))
        {
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@OrgID", orgID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              UserConnectedSystem userConnectedSystem = new UserConnectedSystem();
              userConnectedSystem.UserID = dbDataReader.IsDBNull(0) ? string.Empty : dbDataReader.GetString(0);
              userConnectedSystem.UserName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              userConnectedSystem.RTXNo = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader.GetString(2);
              userConnectedSystem.Email = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              userConnectedSystem.Mobil = dbDataReader.IsDBNull(4) ? string.Empty : dbDataReader.GetString(4);
              // OrgID is read without a null check. The inner join on TF_UserOrg ensures each row
              // has a membership, filtered to @OrgID.
              userConnectedSystem.OrgID = dbDataReader.GetInt64(5);
              userConnectedSystem.SystemCode = dbDataReader.IsDBNull(6) ? string.Empty : dbDataReader.GetString(6);
              // The explicit user Enable in column 7 decides on its own when it is present.
              bool enable;
              // Each inherited source counts as enabled when its flag is true, or when its flag is
              // NULL but its SystemCode is present. For example, no direct row, org Enable false,
              // and a position with code "X" and NULL flag gives false OR false OR true, so true.
              // A direct flag of false overrides all inherited grants.
              if (dbDataReader.IsDBNull(7))
              {
                enable = !dbDataReader.IsDBNull(6);
                enable = enable || (dbDataReader.IsDBNull(9) ? !dbDataReader.IsDBNull(8) : dbDataReader.GetBoolean(9));
                enable = enable || (dbDataReader.IsDBNull(11) ? !dbDataReader.IsDBNull(10) : dbDataReader.GetBoolean(11));
                enable = enable || (dbDataReader.IsDBNull(13) ? !dbDataReader.IsDBNull(12) : dbDataReader.GetBoolean(13));
              }
              else
                enable = dbDataReader.GetBoolean(7);
              userConnectedSystem.Enable = enable;
              list.Add(userConnectedSystem);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Runs the QueryUserEnabledByOrgIDANDSystemCode procedure and maps its rows. A null OrgID maps
    /// to 0 and a null Enable to false, so the effective state is worked out inside the procedure,
    /// unlike _GetUserConnectedSystemByOrgID.
    /// </summary>
    public List<UserConnectedSystem> GetUserEnabledByOrgID(long orgID, string systemCode)
    {
      List<UserConnectedSystem> list = new List<UserConnectedSystem>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "QueryUserEnabledByOrgIDANDSystemCode";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@OrgID", orgID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              UserConnectedSystem userConnectedSystem = new UserConnectedSystem();
              userConnectedSystem.UserID = dbDataReader.IsDBNull(0) ? string.Empty : dbDataReader.GetString(0);
              userConnectedSystem.UserName = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              userConnectedSystem.OrgID = dbDataReader.IsDBNull(2) ? 0L : dbDataReader.GetInt64(2);
              userConnectedSystem.SystemCode = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              userConnectedSystem.Enable = !dbDataReader.IsDBNull(4) && dbDataReader.GetBoolean(4);
              list.Add(userConnectedSystem);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Calls UpdateUserByUserID to set one user's grant flag for a system. It returns true after
    /// execution or when there was no connection.
    /// </summary>
    public bool UpdateConnectedSystemUser(string userID, string systemCode, bool enable)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return true;
        string commandText = "UpdateUserByUserID";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@Enable", enable));
          textCommand.ExecuteNonQuery();
        }
        return true;
      }
    }

    /// <summary>
    /// Runs the AllowAccessSystemCode procedure for the user and system and discards any result. It
    /// returns true in every path that does not throw, so callers learn nothing from the value.
    /// </summary>
    public bool AllowAccessSystemCode(string userID, string systemCode)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return true;
        string commandText = "AllowAccessSystemCode";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.ExecuteNonQuery();
        }
        return true;
      }
    }

    /// <summary>
    /// Counterpart of AllowAccessSystemCode that runs NoAccessSystemCode, with the same parameters
    /// and the same always-true return.
    /// </summary>
    public bool NoAccessSystemCode(string userID, string systemCode)
    {
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return true;
        string commandText = "NoAccessSystemCode";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@UserID", userID));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.ExecuteNonQuery();
        }
        return true;
      }
    }

    /// <summary>
    /// Returns one page of authorization objects for a system, bounded by fromRecord and toRecord.
    /// GetSystemObjectCountBySystemCode gives the matching total. Every text column maps NULL to an
    /// empty string, so the EndsWith checks below never see null.
    /// </summary>
    public List<AuthorizationObject> QuerySystemObjectBySystemCode(string systemCode, int fromRecord, int toRecord)
    {
      List<AuthorizationObject> list = new List<AuthorizationObject>();
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return list;
        string commandText = "QuerySystemObjectBySystemCode";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@fromRecord", fromRecord));
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@toRecord", toRecord));
          using (DbDataReader dbDataReader = textCommand.ExecuteReader())
          {
            while (dbDataReader.Read())
            {
              AuthorizationObject authorizationObject = new AuthorizationObject();
              authorizationObject.SystemCode = dbDataReader.IsDBNull(0) ? string.Empty : dbDataReader.GetString(0);
              authorizationObject.ObjectID = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader.GetString(1);
              authorizationObject.ObjectName = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader.GetString(2);
              authorizationObject.ObjectType = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader.GetString(3);
              authorizationObject.FullPath = dbDataReader.IsDBNull(4) ? string.Empty : dbDataReader.GetString(4);
              authorizationObject.FullID = dbDataReader.IsDBNull(5) ? string.Empty : dbDataReader.GetString(5);
              // Only one trailing dash is removed, unlike TrimEnd in the org query. For example,
              // "Root-Menu-" becomes "Root-Menu", while "a--" becomes "a-".
              if (authorizationObject.FullPath.EndsWith("-"))
                authorizationObject.FullPath = authorizationObject.FullPath.Remove(authorizationObject.FullPath.Length - 1);
              if (authorizationObject.FullID.EndsWith("-"))
                authorizationObject.FullID = authorizationObject.FullID.Remove(authorizationObject.FullID.Length - 1);
              list.Add(authorizationObject);
            }
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Returns the number of authorization objects for the system, the total used to page
    /// QuerySystemObjectBySystemCode. It returns 0 with no connection.
    /// </summary>
    public int GetSystemObjectCountBySystemCode(string systemCode)
    {
      int count = 0;
      using (DbConnectionHelper connectionHelper = CreateConnection())
      {
        if (!connectionHelper.HasConnection)
          return count;
        string commandText = "GetCountSystemObjectBySystemCode";
        using (DbCommand textCommand = connectionHelper.CreateTextCommand(commandText))
        {
          textCommand.CommandType = System.Data.CommandType.StoredProcedure;
          textCommand.Parameters.Add(connectionHelper.CreateParameter("@SystemCode", systemCode));
          count = Convert.ToInt32(textCommand.ExecuteScalar());
        }
        return count;
      }
    }
  }
}
