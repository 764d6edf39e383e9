/*
 * Maps ConnectedSystem entities to and from rows of the TS_ConnectedSystem table, with SystemCode
 * as the key for update, delete, lookup and count. Each data method opens its own connection
 * through CreateConnection and skips its work when HasConnection is false. In that case callers
 * get a default entity, an empty list, a zero count or a silent no-op instead of an exception. All
 * three readers select the same thirteen columns in the same order and map them with the same null
 * defaults. A column change therefore has to be made in every SELECT list and every mapping block
 * together.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Management.DAL.Models;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    /// <summary>
    /// Every operation creates and disposes its own connection helper, so the constructor needs no
    /// setup and instances hold no database state between calls.
    /// </summary>
    public class ConnectedSystemProvider : DbBaseProvider<ConnectedSystem>
    {
        public ConnectedSystemProvider()
        {
        }

        /// <summary>
        /// 插入接入应用
        /// </summary>
        /// <param name="entity"></param>
        public override void Add(ConnectedSystem entity)
        {
            // The using block disposes the helper even when ExecuteNonQuery throws.
            using (DbConnectionHelper conn = CreateConnection())
            {
                // When no connection can be obtained, the insert is skipped without error, so a
                // caller cannot tell from the return whether a row was written.
                if (conn.HasConnection)
                {
                    // string.Format is given no arguments here, so the text passes through
                    // unchanged; every value is bound as a named parameter matching its
                    // placeholder.
                    string commandText = string.Format(@"INSERT INTO TS_ConnectedSystem (SystemCode, SystemEnName, SystemChName,ShortName,SystemURL,Display,OrderIndex,IsForbidden,SystemType,RootDirectory,DefaultSystem,WebIP,IsClientLogoutBySSO) 
                    VALUES (@SystemCode, @SystemEnName,@SystemChName,@ShortName,@SystemURL,@Display,@OrderIndex,@IsForbidden,@SystemType,@RootDirectory,@DefaultSystem,@WebIP,@IsClientLogoutBySSO)");
                    using (DbCommand command = conn.CreateTextCommand(commandText))
                    {
                        DbParameterCollection parm = command.Parameters;
                        // A null SystemCode is stored as an empty string, and that empty string
                        // then becomes the key that Update, Delete and GetById match on.
                        parm.Add(conn.CreateParameter("@SystemCode", entity.SystemCode ?? string.Empty));
                        parm.Add(conn.CreateParameter("@SystemEnName", entity.SystemEnName ?? string.Empty));
                        parm.Add(conn.CreateParameter("@SystemChName", entity.SystemChName ?? string.Empty));
                        parm.Add(conn.CreateParameter("@ShortName", entity.ShortName ?? string.Empty));
                        parm.Add(conn.CreateParameter("@SystemURL", entity.SystemURL ?? string.Empty));
                        // These non-string fields are bound as they are, with no fallback value.
                        parm.Add(conn.CreateParameter("@Display", entity.Display));
                        parm.Add(conn.CreateParameter("@OrderIndex", entity.OrderIndex));
                        parm.Add(conn.CreateParameter("@IsForbidden", entity.IsForbidden));
                        parm.Add(conn.CreateParameter("@SystemType", entity.SystemType));
                        parm.Add(conn.CreateParameter("@RootDirectory", entity.RootDirectory ?? string.Empty));
                        parm.Add(conn.CreateParameter("@DefaultSystem", entity.DefaultSystem));
                        parm.Add(conn.CreateParameter("@WebIP", entity.WebIP ?? string.Empty));
                        parm.Add(conn.CreateParameter("@IsClientLogoutBySSO", entity.IsClientLogoutBySSO ));
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 更新接入应用
        /// </summary>
        /// <param name="entity"></param>
        public override void Update(ConnectedSystem entity)
        {
            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // SystemCode appears in both SET and WHERE with the same parameter, so the
                    // statement rewrites every other column of the matching row but can never
                    // change the code itself; if no row matches, nothing changes and no error is
                    // raised.
                    string commandText = string.Format(@"UPDATE TS_ConnectedSystem SET SystemCode = @SystemCode, SystemEnName= @SystemEnName , SystemChName= @SystemChName ,ShortName=@ShortName,SystemURL=@SystemURL, Display=@Display,OrderIndex=@OrderIndex,IsForbidden=@IsForbidden,SystemType=@SystemType,RootDirectory=@RootDirectory,DefaultSystem=@DefaultSystem,WebIP=@WebIP,IsClientLogoutBySSO=@IsClientLogoutBySSO WHERE SystemCode = @SystemCode");
                    using (DbCommand command = conn.CreateTextCommand(commandText))
                    {
                        DbParameterCollection parm = command.Parameters;
                        // The same null-to-empty fallback as in Add lets an entity with a null
                        // code reach a row that Add stored with an empty code.
                        parm.Add(conn.CreateParameter("@SystemCode", entity.SystemCode ?? string.Empty));
                        parm.Add(conn.CreateParameter("@SystemEnName", entity.SystemEnName ?? string.Empty));
                        parm.Add(conn.CreateParameter("@SystemChName", entity.SystemChName ?? string.Empty));
                        parm.Add(conn.CreateParameter("@ShortName", entity.ShortName ?? string.Empty));
                        parm.Add(conn.CreateParameter("@SystemURL", entity.SystemURL ?? string.Empty));
                        parm.Add(conn.CreateParameter("@Display", entity.Display));
                        parm.Add(conn.CreateParameter("@OrderIndex", entity.OrderIndex));
                        parm.Add(conn.CreateParameter("@IsForbidden", entity.IsForbidden));
                        parm.Add(conn.CreateParameter("@SystemType", entity.SystemType));
                        parm.Add(conn.CreateParameter("@RootDirectory", entity.RootDirectory));
                        parm.Add(conn.CreateParameter("@DefaultSystem", entity.DefaultSystem));
                        parm.Add(conn.CreateParameter("@WebIP", entity.WebIP ?? string.Empty));
                        parm.Add(conn.CreateParameter("@IsClientLogoutBySSO", entity.IsClientLogoutBySSO));
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 删除接入应用
        /// </summary>
        /// <param name="entity"></param>
        public override void Delete(ConnectedSystem entity)
        {
            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // Removes every row whose SystemCode matches; zero matches is not an error.
                    string commandText = string.Format(@"DELETE FROM TS_ConnectedSystem WHERE SystemCode = @SystemCode");
                    using (DbCommand command = conn.CreateTextCommand(commandText))
                    {
                        command.Parameters.Add(conn.CreateParameter("@SystemCode", entity.SystemCode));
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Lookups work by SystemCode only; numeric ids are rejected with NotSupportedException.
        /// </summary>
        public override ConnectedSystem GetById(long Id)
        {
            throw new System.NotSupportedException();
        }

        public override ConnectedSystem GetById(string Id)
        {
            // The entity is created before the query, so an unknown code or a missing connection
            // yields a default-constructed ConnectedSystem rather than null; callers must inspect
            // its fields, not test for null.
            ConnectedSystem r = new ConnectedSystem();

            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string commandText = string.Format(@"SELECT SystemCode, SystemEnName, SystemChName,ShortName,SystemURL,Display,OrderIndex,IsForbidden,SystemType,RootDirectory,DefaultSystem,WebIP,IsClientLogoutBySSO FROM TS_ConnectedSystem WHERE SystemCode = @SystemCode");
                    using (DbCommand command = conn.CreateTextCommand(commandText))
                    {
                        command.Parameters.Add(conn.CreateParameter("SystemCode", Id));
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            // Only the first matching row is read; any further rows with the same
                            // code are ignored.
                            if (reader.Read())
                            {
                                // SystemCode is read without a null check, so a null in this
                                // column makes GetString throw.
                                r.SystemCode = reader.GetString(0);
                                r.SystemEnName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                r.SystemChName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                r.ShortName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                r.SystemURL = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                                // A null Display, DefaultSystem or IsClientLogoutBySSO reads as
                                // false, while a null IsForbidden below reads as true.
                                r.Display = !reader.IsDBNull(5) && reader.GetBoolean(5);
                                // A null OrderIndex or SystemType becomes 0.
                                r.OrderIndex = reader.IsDBNull(6) ? 0 : reader.GetInt32(6);
                                // The || makes a null IsForbidden count as forbidden: IsDBNull
                                // returning true short-circuits to true, and GetBoolean runs only
                                // for a non-null value.
                                r.IsForbidden = reader.IsDBNull(7) || reader.GetBoolean(7);
                                r.SystemType = reader.IsDBNull(8) ? 0 : reader.GetInt32(8);
                                r.RootDirectory = reader.IsDBNull(9) ? string.Empty : reader.GetString(9);
                                r.DefaultSystem = !reader.IsDBNull(10) && reader.GetBoolean(10);
                                r.WebIP = reader.IsDBNull(11) ? string.Empty : reader.GetString(11);
                                r.IsClientLogoutBySSO = !reader.IsDBNull(12) && reader.GetBoolean(12);
                            }
                        }
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Returns all rows sorted ascending by OrderIndex; an empty table or a missing connection
        /// gives an empty list, never null.
        /// </summary>
        public override List<ConnectedSystem> GetAll()
        {
            List<ConnectedSystem> list = new List<ConnectedSystem>();

            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    using (DbCommand command = conn.CreateTextCommand(string.Format(@"SELECT SystemCode, SystemEnName, SystemChName,ShortName,SystemURL,Display,OrderIndex,IsForbidden,SystemType,RootDirectory,DefaultSystem,WebIP,IsClientLogoutBySSO FROM TS_ConnectedSystem Order By TS_ConnectedSystem.OrderIndex")))
                    {
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A fresh entity per row keeps the list items independent; the
                                // mapping and null defaults match GetById exactly.
                                ConnectedSystem r = new ConnectedSystem();
                                r.SystemCode = reader.GetString(0);
                                r.SystemEnName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                r.SystemChName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                r.ShortName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                r.SystemURL = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                                r.Display = !reader.IsDBNull(5) && reader.GetBoolean(5);
                                r.OrderIndex = reader.IsDBNull(6) ? 0 : reader.GetInt32(6);
                                r.IsForbidden = reader.IsDBNull(7) || reader.GetBoolean(7);
                                r.SystemType = reader.IsDBNull(8) ? 0 : reader.GetInt32(8);
                                r.RootDirectory = reader.IsDBNull(9) ? string.Empty : reader.GetString(9);
                                r.DefaultSystem = !reader.IsDBNull(10) && reader.GetBoolean(10);
                                r.WebIP = reader.IsDBNull(11) ? string.Empty : reader.GetString(11);
                                r.IsClientLogoutBySSO = !reader.IsDBNull(12) && reader.GetBoolean(12);
                                list.Add(r);
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// strWhere is appended verbatim after WHERE, so it must be a complete SQL condition over
        /// TS_ConnectedSystem columns; null or empty returns every row.
        /// </summary>
        public List<ConnectedSystem> GetConnectedSystemList(string strWhere)
        {
            List<ConnectedSystem> list = new List<ConnectedSystem>();

            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string strsql = @"SELECT SystemCode, SystemEnName, SystemChName,ShortName,SystemURL,Display,OrderIndex,IsForbidden,SystemType,RootDirectory,DefaultSystem,WebIP,IsClientLogoutBySSO FROM TS_ConnectedSystem ";
                    if (!string.IsNullOrEmpty(strWhere))
                    {
                        strsql = strsql + " where " + strWhere;
                    }
                    // The ordering is appended after the optional filter. For example, strWhere
                    // "IsForbidden = 0" gives "... FROM TS_ConnectedSystem  where IsForbidden = 0
                    // Order By TS_ConnectedSystem.OrderIndex", so the filter must not carry its
                    // own ORDER BY.
                    strsql += " Order By TS_ConnectedSystem.OrderIndex";

                    using (DbCommand command = conn.CreateTextCommand(strsql))
                    {
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ConnectedSystem r = new ConnectedSystem();
                                r.SystemCode = reader.GetString(0);
                                r.SystemEnName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                r.SystemChName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                r.ShortName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                r.SystemURL = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                                r.Display = !reader.IsDBNull(5) && reader.GetBoolean(5);
                                r.OrderIndex = reader.IsDBNull(6) ? 0 : reader.GetInt32(6);
                                r.IsForbidden = reader.IsDBNull(7) || reader.GetBoolean(7);
                                r.SystemType = reader.IsDBNull(8) ? 0 : reader.GetInt32(8);
                                r.RootDirectory = reader.IsDBNull(9) ? string.Empty : reader.GetString(9);
                                r.DefaultSystem = !reader.IsDBNull(10) && reader.GetBoolean(10);
                                r.WebIP = reader.IsDBNull(11) ? string.Empty : reader.GetString(11);
                                r.IsClientLogoutBySSO = !reader.IsDBNull(12) && reader.GetBoolean(12);
                                list.Add(r);
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Calls the stored procedure DeleteConnectedSystemBySystemCode instead of the inline
        /// DELETE used by Delete; what the procedure removes is defined in the database.
        /// </summary>
        public bool DeleteConnectedSystemBySystemCode(string systemCode)
        {
            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string sql = @"DeleteConnectedSystemBySystemCode";
                    using (DbCommand command = conn.CreateTextCommand(sql))
                    {
                        // CommandType must be switched after the text command is created;
                        // otherwise the procedure name would be sent as a SQL statement.
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add(conn.CreateParameter("@SystemCode", systemCode));
                        command.ExecuteNonQuery();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Counts rows with the given code, so a result above 0 means the code is already taken; 0
        /// is also returned when no connection is available.
        /// </summary>
        public int GetCount(string systemCode)
        {
            int iCount = 0;
            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string sql = "select Count(SystemCode) from TS_ConnectedSystem where TS_ConnectedSystem.SystemCode = @SystemCode";
                    using (DbCommand command = conn.CreateTextCommand(sql))
                    {
                        command.Parameters.Add(conn.CreateParameter("@SystemCode", systemCode));
                        // Convert.ToInt32 accepts whatever numeric type ExecuteScalar returns for
                        // COUNT.
                        iCount = System.Convert.ToInt32(command.ExecuteScalar());
                    }
                }
            }
            return iCount;
        }
    }
}
