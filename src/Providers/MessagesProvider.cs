/*
 * Stores and reads message rows in TSM_Messages, and through a separate overload writes
 * receiver/text pairs to dbo.SMSMessage. Add creates a row and assigns a Guid key when the entity
 * has none. GetAll returns the rows that are due now. Update records the outcome of an attempt: it
 * stamps SendTime, sets Status and counts the try. GetAll only picks Status 0 or 3 and MessageType
 * 1 or 2, so what Update writes decides whether a row comes back again. Delete and the numeric
 * lookup throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.Common;
namespace ZALNERA.SSO.Management.DAL.Providers
{
    public class MessagesProvider : DbBaseProvider<Messages>
    {
        public MessagesProvider() { }

        /// <summary>
        /// Inserts every column exactly as it is on the entity, with no null-to-empty conversion of
        /// the strings.
        /// </summary>
        public override void Add(Messages entity)
        {
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    string insertClause = string.Format(@"INSERT INTO TSM_Messages (MessageID, Target, Title,Content,Priority,MessageType,CreateTime,TargetTime,SendTime,Status,TryTimes,ErrorInfo) 
                    VALUES (@MessageID, @Target, @Title,@Content,@Priority,@MessageType,@CreateTime,@TargetTime,@SendTime,@Status,@TryTimes,@ErrorInfo)");
                    // An empty Guid is replaced before the insert and written back to the entity,
                    // so after the call the caller holds the key that was stored.
                    if (entity.MessageID == Guid.Empty)
                    {
                        entity.MessageID = Guid.NewGuid();
                    }
                    using (var cmd = conn.CreateTextCommand(insertClause))
                    {
                        var ps = cmd.Parameters;

                        ps.Add(conn.CreateParameter("@MessageID", entity.MessageID));
                        ps.Add(conn.CreateParameter("@Target", entity.Target));
                        ps.Add(conn.CreateParameter("@Title", entity.Title));
                        ps.Add(conn.CreateParameter("@Content", entity.Content));
                        ps.Add(conn.CreateParameter("@Priority", entity.Priority));
                        ps.Add(conn.CreateParameter("@MessageType", entity.MessageType));
                        ps.Add(conn.CreateParameter("@CreateTime", entity.CreateTime));
                        ps.Add(conn.CreateParameter("@TargetTime", entity.TargetTime));
                        ps.Add(conn.CreateParameter("@SendTime", entity.SendTime));
                        ps.Add(conn.CreateParameter("@Status", entity.Status));
                        ps.Add(conn.CreateParameter("@TryTimes", entity.TryTimes));
                        ps.Add(conn.CreateParameter("@ErrorInfo", entity.ErrorInfo));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }


        /// <summary>
        /// Inserts into dbo.SMSMessage through CreateConnection(Connection) rather than the
        /// parameterless CreateConnection used elsewhere. Like the other writes, it does nothing
        /// when HasConnection is false.
        /// </summary>
        public void Add(string Receiver,string message,string Connection)
        {
            using (var conn = CreateConnection(Connection))
            {
                if (conn.HasConnection)
                {
                    string insertClause = string.Format(@"insert into dbo.SMSMessage (Receiver,[Message]) 
                    VALUES (@Receiver, @Message)");
                    using (var cmd = conn.CreateTextCommand(insertClause))
                    {
                        var ps = cmd.Parameters;

                        ps.Add(conn.CreateParameter("@Receiver", Receiver));
                        ps.Add(conn.CreateParameter("@Message", message));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }


        public override void Update(Messages entity)
        {
            var sb = new StringBuilder();
            sb.Append("UPDATE TSM_Messages SET SendTime=@Now, Status=@Status, TryTimes=COALESCE(TryTimes,0)+1");
            // An empty or null ErrorInfo leaves the previous error text in place rather than
            // clearing it.
            if (!string.IsNullOrEmpty(entity.ErrorInfo))
            {
                sb.Append(", ErrorInfo=@ErrorInfo");
            }
            // DateTime.MinValue means an unset TargetTime, matching how GetAll maps a NULL column.
            // A Status 3 row stays selectable by GetAll, and the new TargetTime sets when it
            // becomes due.
            if (entity.Status == 3 && entity.TargetTime > DateTime.MinValue)
            {
                sb.Append(", TargetTime=@TargetTime");
            }

            sb.Append(" WHERE MessageID=@MessageID");

            // The SQL is assembled before the connection is opened. The parameter block below
            // repeats the same two conditions, and both places must change together so that every
            // placeholder gets a parameter.
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    var sql = sb.ToString();
                    using (var cmd = conn.CreateTextCommand(sql))
                    {
                        var ps = cmd.Parameters;

                        // SendTime takes the application's local clock, the same clock GetAll
                        // compares TargetTime against.
                        ps.Add(conn.CreateParameter("@Now", DateTime.Now));
                        ps.Add(conn.CreateParameter("@Status", entity.Status));
                        if (!string.IsNullOrEmpty(entity.ErrorInfo))
                        {
                            ps.Add(conn.CreateParameter("@ErrorInfo", entity.ErrorInfo));
                        }
                        if (entity.Status == 3 && entity.TargetTime > DateTime.MinValue)
                        {
                            ps.Add(conn.CreateParameter("@TargetTime", entity.TargetTime));
                        }
                        ps.Add(conn.CreateParameter("@MessageID", entity.MessageID));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Selects only the rows due now, not the whole table: Status 0 or 3, MessageType 1 or 2,
        /// and TargetTime NULL or no later than the current local time. Rows are sorted by TryTimes
        /// ascending, so rows tried fewer times come first.
        /// </summary>
        public override List<Messages> GetAll()
        {
            List<Messages> result = new List<Messages>();
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    var sql = string.Format(@"SELECT MessageID, Target, Title, Content, Priority, MessageType, CreateTime, TargetTime, SendTime, Status, TryTimes, ErrorInfo
 FROM TSM_Messages WHERE (Status in (0,3)) and (TargetTime is null or TargetTime <= @Now) and (MessageType in (1,2)) ORDER BY TryTimes");
                    using (var cmd = conn.CreateTextCommand(sql))
                    {
                        cmd.Parameters.Add(conn.CreateParameter("@Now", DateTime.Now));
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // CreateTime and SendTime are read without a null check, so a NULL
                                // in either column makes the read throw. The other columns default
                                // to an empty string, 0 or DateTime.MinValue.
                                var m = new Messages
                                {
                                    MessageID = reader.GetGuid(0),
                                    Target = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                    Title = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                    Content = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                    Priority = reader.IsDBNull(4) ? 0 : reader.GetInt32(4),
                                    MessageType = reader.IsDBNull(5) ? 0 : reader.GetInt32(5),
                                    CreateTime = reader.GetDateTime(6),
                                    TargetTime = reader.IsDBNull(7) ? DateTime.MinValue : reader.GetDateTime(7),
                                    SendTime = reader.GetDateTime(8),
                                    Status = reader.IsDBNull(9) ? 0 : reader.GetInt32(9),
                                    TryTimes = reader.IsDBNull(10) ? 0 : reader.GetInt32(10),
                                    ErrorInfo = reader.IsDBNull(11) ? string.Empty : reader.GetString(11)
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
        /// Messages cannot be deleted through this provider; the call always throws.
        /// </summary>
        public override void Delete(Messages entity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The string must parse as a Guid: new Guid throws before any connection is opened when it
        /// does not, or when it is null. An unmatched key or a missing connection returns a
        /// Messages object with default values, not null.
        /// </summary>
        public override Messages GetById(string ID)
        {
            Messages result = new Messages();
            Guid gid = new Guid(ID);
            using (var conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    var sql = string.Format(@"SELECT MessageID,Target,Title,Content,Priority,MessageType,CreateTime,TargetTime,SendTime,Status,TryTimes,ErrorInfo FROM TSM_Messages WHERE MessageID = @MessageID");
                    using (var cmd = conn.CreateTextCommand(sql))
                    {
                        cmd.Parameters.Add(conn.CreateParameter("@MessageID", gid));
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                result.MessageID = reader.GetGuid(0);
                                result.Target = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                result.Title = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                result.Content = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                // As in GetAll, a null TargetTime becomes DateTime.MinValue.
                                result.Priority = reader.IsDBNull(4) ? 0 : reader.GetInt32(4);
                                result.MessageType = reader.IsDBNull(5) ? 0 : reader.GetInt32(5);
                                result.CreateTime = reader.GetDateTime(6);
                                result.TargetTime = reader.IsDBNull(7) ? DateTime.MinValue : reader.GetDateTime(7);
                                result.SendTime = reader.GetDateTime(8);
                                result.Status = reader.IsDBNull(9) ? 0 : reader.GetInt32(9);
                                result.TryTimes = reader.IsDBNull(10) ? 0 : reader.GetInt32(10);
                                result.ErrorInfo = reader.IsDBNull(11) ? string.Empty : reader.GetString(11);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Messages are keyed by a Guid MessageID, so a numeric lookup always throws.
        /// </summary>
        public override Messages GetById(long Id)
        {
            throw new NotSupportedException();
        }
    }
}
