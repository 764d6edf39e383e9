/*
 * Maps Policy entities to TP_Policy rows with parameterized insert, update, delete and read
 * commands, each on its own connection that is disposed when the call ends. Every method first
 * checks HasConnection. Without a connection it returns having done nothing, or with an empty
 * result. Null text properties are stored as empty strings, and NULL text columns are read back as
 * empty strings. The caller supplies the PolicyID key on insert, and it is the only column used to
 * find a row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZALNERA.SSO.Management.DAL.Models;

namespace ZALNERA.SSO.Management.DAL.Providers
{ 
    public class PolicyProvider : DbBaseProvider<Policy>
    {
        public PolicyProvider() { }

        /// <summary>
        /// Inserts with the caller-supplied PolicyID. Nothing here assigns or checks the key, so
        /// its uniqueness is left to the database.
        /// </summary>
        public override void Add(Policy entity)
        {
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string insertClause = string.Format(@"INSERT INTO TP_Policy (PolicyID, PolicyName, DisplayName,PolicyRule,Comment) 
                    VALUES (@PolicyID, @PolicyName, @DisplayName,@PolicyRule,@Comment)");
                    using (var cmd = conn.CreateTextCommand(insertClause))
                    {
                        var ps = cmd.Parameters;

                        ps.Add(conn.CreateParameter("@PolicyID", entity.PolicyID));
                        // Null text becomes an empty string, so a policy saved with a null Comment
                        // reads back with Comment equal to "".
                        ps.Add(conn.CreateParameter("@PolicyName", entity.PolicyName ?? string.Empty));
                        ps.Add(conn.CreateParameter("@DisplayName", entity.DisplayName ?? string.Empty));
                        ps.Add(conn.CreateParameter("@PolicyRule", entity.PolicyRule ?? string.Empty));
                        ps.Add(conn.CreateParameter("@Comment", entity.Comment ?? string.Empty));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the name, display name, rule and comment of the row with the matching PolicyID.
        /// PolicyID itself cannot change this way, and zero matching rows goes unreported.
        /// </summary>
        public override void Update(Policy entity)
        {
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string updateClause = string.Format(@"UPDATE TP_Policy SET PolicyName = @PolicyName, DisplayName= @DisplayName , PolicyRule= @PolicyRule , Comment=@Comment WHERE PolicyID = @PolicyID");
                    using (var cmd = conn.CreateTextCommand(updateClause))
                    {
                        var ps = cmd.Parameters;

                        ps.Add(conn.CreateParameter("@PolicyID", entity.PolicyID));
                        ps.Add(conn.CreateParameter("@PolicyName", entity.PolicyName ?? string.Empty));
                        ps.Add(conn.CreateParameter("@DisplayName", entity.DisplayName ?? string.Empty));
                        ps.Add(conn.CreateParameter("@PolicyRule", entity.PolicyRule ?? string.Empty));
                        ps.Add(conn.CreateParameter("@Comment", entity.Comment ?? string.Empty));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Only PolicyID picks the row to remove; the other properties are ignored.
        /// </summary>
        public override void Delete(Policy entity)
        {
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string deleteClause = string.Format(@"DELETE FROM TP_Policy WHERE PolicyID = @PolicyID");
                    using (var cmd = conn.CreateTextCommand(deleteClause))
                    {
                        cmd.Parameters.Add(conn.CreateParameter("@PolicyID", entity.PolicyID));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Always throws NotSupportedException; lookups go through the string overload.
        /// </summary>
        public override Policy GetById(long Id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a new Policy filled from the first matching row. When nothing matches or no
        /// connection is available, the Policy keeps its default values.
        /// </summary>
        public override Policy GetById(string Id)
        {
            Policy result = new Policy();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    var sql = string.Format(@"SELECT PolicyID, PolicyName, DisplayName,PolicyRule,Comment FROM TP_Policy WHERE PolicyID = @PolicyID");
                    using (var cmd = conn.CreateTextCommand(sql))
                    {
                        cmd.Parameters.Add(conn.CreateParameter("PolicyID", Id));
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // PolicyID is read with GetInt32 and no null check, so a NULL key
                                // or a non-int column type makes the read throw.
                                result.PolicyID = reader.GetInt32(0);
                                result.PolicyName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                result.DisplayName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                result.PolicyRule = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                result.Comment = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns every policy row with the same column mapping as GetById, or an empty list when
        /// there are no rows or no connection.
        /// </summary>
        public override List<Policy> GetAll()
        {
            List<Policy> result = new List<Policy>();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    var sql = string.Format(@"Select PolicyID, PolicyName, DisplayName,PolicyRule,Comment FROM TP_Policy");
                    using (var cmd = conn.CreateTextCommand(sql))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var m = new Policy
                            {
                                PolicyID = reader.GetInt32(0),
                                PolicyName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                DisplayName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                PolicyRule = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                Comment = reader.IsDBNull(4) ? string.Empty : reader.GetString(4)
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
