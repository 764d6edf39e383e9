/*
 * Reads and writes TD_DictionaryTable rows for DictionaryInfo entities using parameterized SQL,
 * with one connection opened and disposed per call. Each method asks the base provider for a
 * connection and does nothing more when HasConnection is false. Otherwise it runs a single text
 * command built from a fixed SQL string. Writes turn null string properties into empty strings,
 * and reads turn NULL text columns back into empty strings, so callers see no null text in either
 * direction. Lookup by long key always throws, so reads go through the string overload of GetById,
 * GetAll or the type filter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZALNERA.SSO.Management.DAL.Models;

namespace ZALNERA.SSO.Management.DAL.Providers
{ 
    /// <summary>
    /// Gets its connection and command helpers from DbBaseProvider&lt;DictionaryInfo&gt; and
    /// declares no fields, so each call here stands alone.
    /// </summary>
    public class DictionaryTableProvider : DbBaseProvider<DictionaryInfo>
    {
        public DictionaryTableProvider() { }

        /// <summary>
        /// Inserts one row using the caller's ID as given, with no key generated here. If no
        /// connection is available, the call returns without inserting and without signalling it.
        /// </summary>
        public override void Add(DictionaryInfo entity)
        {
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string insertClause = string.Format(@"INSERT INTO TD_DictionaryTable (ID, DictionaryID, DictionaryName,DictionaryType,ParentID) 
                    VALUES (@ID, @DictionaryID, @DictionaryName,@DictionaryType,@ParentID)");
                    using (var cmd = conn.CreateTextCommand(insertClause))
                    {
                        var ps = cmd.Parameters;

                        ps.Add(conn.CreateParameter("@ID", entity.ID));
                        // A null string is written as an empty string. For example, a
                        // DictionaryType of null is stored as '', so GetDictionarysByType must be
                        // given string.Empty to find that row again.
                        ps.Add(conn.CreateParameter("@DictionaryID", entity.DictionaryID ?? string.Empty));
                        ps.Add(conn.CreateParameter("@DictionaryName", entity.DictionaryName ?? string.Empty));
                        ps.Add(conn.CreateParameter("@DictionaryType", entity.DictionaryType ?? string.Empty));
                        ps.Add(conn.CreateParameter("@ParentID", entity.ParentID));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites every non-key column of the row whose ID matches entity.ID. The count
        /// returned by ExecuteNonQuery is ignored, so a missing row updates nothing and raises no
        /// error.
        /// </summary>
        public override void Update(DictionaryInfo entity)
        {
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string updateClause = string.Format(@"UPDATE TD_DictionaryTable SET DictionaryID = @DictionaryID, DictionaryName= @DictionaryName , DictionaryType= @DictionaryType , ParentID=@ParentID WHERE ID = @ID");
                    using (var cmd = conn.CreateTextCommand(updateClause))
                    {
                        var ps = cmd.Parameters;

                        ps.Add(conn.CreateParameter("@ID", entity.ID));
                        ps.Add(conn.CreateParameter("@DictionaryID", entity.DictionaryID ?? string.Empty));
                        ps.Add(conn.CreateParameter("@DictionaryName", entity.DictionaryName ?? string.Empty));
                        ps.Add(conn.CreateParameter("@DictionaryType", entity.DictionaryType ?? string.Empty));
                        ps.Add(conn.CreateParameter("@ParentID", entity.ParentID));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Only entity.ID selects the row to remove; the other properties are not read.
        /// </summary>
        public override void Delete(DictionaryInfo entity)
        {
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string deleteClause = string.Format(@"DELETE FROM TD_DictionaryTable WHERE ID = @ID");
                    using (var cmd = conn.CreateTextCommand(deleteClause))
                    {
                        cmd.Parameters.Add(conn.CreateParameter("@ID", entity.ID));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Numeric lookup always throws NotSupportedException; callers must use the string
        /// overload.
        /// </summary>
        public override DictionaryInfo GetById(long Id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a fresh DictionaryInfo that is filled only when a row matches. A missing ID and
        /// an unavailable connection both yield an object with default property values rather than
        /// null, and the result does not tell the two cases apart.
        /// </summary>
        public override DictionaryInfo GetById(string Id)
        {
            DictionaryInfo result = new DictionaryInfo();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    var sql = string.Format(@"SELECT ID, DictionaryID, DictionaryName,DictionaryType,ParentID FROM TD_DictionaryTable WHERE ID = @ID");
                    using (var cmd = conn.CreateTextCommand(sql))
                    {
                        cmd.Parameters.Add(conn.CreateParameter("@ID", Id));
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // ID and ParentID are read with GetInt32 and no null check, so a
                                // NULL in either column makes the read throw. The three text
                                // columns fall back to empty strings.
                                result.ID = reader.GetInt32(0);
                                result.DictionaryID = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                result.DictionaryName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                result.DictionaryType = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                result.ParentID = reader.GetInt32(4);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns every row of the table with the same null-to-empty mapping as GetById. The list
        /// is empty, not null, when no connection is available or the table holds no rows.
        /// </summary>
        public override List<DictionaryInfo> GetAll()
        {
            List<DictionaryInfo> result = new List<DictionaryInfo>();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    var sql = string.Format(@"Select ID, DictionaryID, DictionaryName,DictionaryType,ParentID FROM TD_DictionaryTable");
                    using (var cmd = conn.CreateTextCommand(sql))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var m = new DictionaryInfo
                                {
                                    ID = reader.GetInt32(0),
                                                       DictionaryID = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                DictionaryName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                DictionaryType = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                                       ParentID = reader.GetInt32(4)
                            };
                                result.Add(m);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the rows whose DictionaryType equals the argument as the database compares it.
        /// An empty list means either no match or no connection.
        /// </summary>
        public List<DictionaryInfo> GetDictionarysByType(string dictionaryType)
        {
            List<DictionaryInfo> result = new List<DictionaryInfo>();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    var sql = string.Format(@"Select ID, DictionaryID, DictionaryName,DictionaryType,ParentID FROM TD_DictionaryTable Where DictionaryType=@DictionaryType");
                    using (var cmd = conn.CreateTextCommand(sql))
                    {
                        cmd.Parameters.Add(conn.CreateParameter("@DictionaryType", dictionaryType));
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var m = new DictionaryInfo
                                {
                                    ID = reader.GetInt32(0),
                                    DictionaryID = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                    DictionaryName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                    DictionaryType = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                    ParentID = reader.GetInt32(4)
                                };
                                result.Add(m);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
