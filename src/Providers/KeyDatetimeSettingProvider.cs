/*
 * Stores and reads key-time settings in Up_KeyDatetimeSetting. Add inserts a row and writes the
 * generated identity back into the entity, and Update rewrites a row by ID. GetModel fetches one
 * row by ID, and GetLastSetting fetches the newest setting referenced from UP_SystemUpgrade.
 * Delete, GetById and GetAll throw NotSupportedException. As in ConnectedSystemProvider, each call
 * opens and disposes its own connection and skips its work when HasConnection is false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZALNERA.SSO.Management.Common;
using ZALNERA.SSO.Management.DAL.Models;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    public class KeyDatetimeSettingProvider : DbBaseProvider<UpKeyDatetimeSetting>
    {
        public KeyDatetimeSettingProvider()
        {
        }

        /// <summary>
        /// 插入关键时间设置任务
        /// </summary>
        /// <param name="entity"></param>
        public override void Add(UpKeyDatetimeSetting entity)
        {
            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // The batch inserts the row and then selects it back by SCOPE_IDENTITY(),
                    // which returns the identity generated in this same scope, so concurrent
                    // inserts from other sessions do not change the returned ID.
                    string commandText = string.Format(@"INSERT INTO Up_KeyDatetimeSetting 
                    ( IsOpen,RunningDate,HourStart,HourEnd,CreateUserID ,CreateUserName,CreateTime) 
                    VALUES ( @IsOpen,@RunningDate,@HourStart,@HourEnd,@CreateUserID,@CreateUserName,@CreateTime); 
                    SELECT [ID] FROM Up_KeyDatetimeSetting WHERE ([ID] = SCOPE_IDENTITY())");

                    using (DbCommand command = conn.CreateTextCommand(commandText))
                    {
                        DbParameterCollection parm = command.Parameters;
                        parm.Add(conn.CreateParameter("@IsOpen", entity.IsOpen));
                        parm.Add(conn.CreateParameter("@RunningDate", entity.RunningDate));
                        parm.Add(conn.CreateParameter("@HourStart", entity.HourStart));
                        parm.Add(conn.CreateParameter("@HourEnd", entity.HourEnd));
                        parm.Add(conn.CreateParameter("@CreateUserID", entity.CreateUserID));
                        parm.Add(conn.CreateParameter("@CreateUserName", entity.CreateUserName));
                        parm.Add(conn.CreateParameter("@CreateTime", entity.CreateTime));
                        // ExecuteScalar returns the ID from the trailing SELECT; the (int)
                        // unboxing cast requires it to arrive as a 32-bit integer, and entity.ID
                        // is set only after the insert succeeds.
                        entity.ID = (int)command.ExecuteScalar();
                    }
                }
            }
        }

        /// <summary>
        /// 更新关键时间设置任务
        /// </summary>
        /// <param name="entity"></param>
        public override void Update(UpKeyDatetimeSetting entity)
        {
            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    // Every column except ID is overwritten, including CreateTime and the creator
                    // fields, so callers must pass the original values to keep them; RunningStaus
                    // is left untouched.
                    string commandText = string.Format(@"UPDATE Up_KeyDatetimeSetting 
                        SET IsOpen= @IsOpen , 
                        RunningDate= @RunningDate ,
                        HourStart=@HourStart,
                        HourEnd=@HourEnd,
                        CreateTime=@CreateTime, 
                        CreateUserID=@CreateUserID,
                        CreateUserName=@CreateUserName
                        WHERE ID = @ID");

                    using (DbCommand command = conn.CreateTextCommand(commandText))
                    {
                        DbParameterCollection parm = command.Parameters;
                        parm.Add(conn.CreateParameter("@IsOpen", entity.IsOpen));
                        parm.Add(conn.CreateParameter("@RunningDate", entity.RunningDate));
                        parm.Add(conn.CreateParameter("@HourStart", entity.HourStart));
                        parm.Add(conn.CreateParameter("@HourEnd", entity.HourEnd));
                        parm.Add(conn.CreateParameter("@CreateTime", entity.CreateTime));
                        parm.Add(conn.CreateParameter("@CreateUserID", entity.CreateUserID));
                        parm.Add(conn.CreateParameter("@CreateUserName", entity.CreateUserName));
                        parm.Add(conn.CreateParameter("@ID", entity.ID));
                        // An ID with no matching row updates nothing and raises no error.
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// This type supports only Add, Update and its two custom readers; these base operations
        /// throw NotSupportedException.
        /// </summary>
        public override void Delete(UpKeyDatetimeSetting entity)
        {
            throw new System.NotSupportedException();
        }

        public override UpKeyDatetimeSetting GetById(long Id)
        {
            throw new System.NotSupportedException();
        }

        public override UpKeyDatetimeSetting GetById(string Id)
        {
            throw new System.NotSupportedException();
        }

        public override List<UpKeyDatetimeSetting> GetAll()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// TOP 1 with ORDER BY ID DESC picks the highest ID among settings referenced by
        /// UP_SystemUpgrade rows with TaskType=1 and IsOpen=1, so the list holds at most one item
        /// and is empty when none qualify.
        /// </summary>
        public List<UpKeyDatetimeSetting> GetLastSetting()
        {
            List<UpKeyDatetimeSetting> list = new List<UpKeyDatetimeSetting>();

            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    using (DbCommand command = conn.CreateTextCommand(string.Format("SELECT top 1 [ID],[IsOpen] ,[RunningDate],[HourStart] ,[HourEnd],[RunningStaus],[CreateUserID] ,[CreateUserName],[CreateTime] FROM  [Up_KeyDatetimeSetting] where ID in ( select UpTimeID from dbo.UP_SystemUpgrade  where TaskType=1 and IsOpen=1) order by ID desc ")))
                    {
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                UpKeyDatetimeSetting r = new UpKeyDatetimeSetting();
                                r.ID = reader.GetInt32(0);
                                r.IsOpen = !reader.IsDBNull(1) && reader.GetBoolean(1);
                                // A null RunningDate or CreateTime becomes the current local time,
                                // so reading the same row twice can yield different values.
                                r.RunningDate = reader.IsDBNull(2) ? System.DateTime.Now : reader.GetDateTime(2);
                                // -1 marks a missing hour or status; for example, a row with
                                // HourStart null and HourEnd 18 reads as -1 and 18.
                                r.HourStart = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);
                                r.HourEnd = reader.IsDBNull(4) ? -1 : reader.GetInt32(4);
                                r.RunningStaus = reader.IsDBNull(5) ? -1 : reader.GetInt32(5);
                                r.CreateUserID = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
                                r.CreateUserName = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
                                r.CreateTime = reader.IsDBNull(8) ? System.DateTime.Now : reader.GetDateTime(8);
                                list.Add(r);
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns a new entity even when no row has this ID or no connection exists, with its
        /// properties left as the constructor set them; callers must check the fields rather than
        /// test for null.
        /// </summary>
        public UpKeyDatetimeSetting GetModel(int ID)
        {
            UpKeyDatetimeSetting r = new UpKeyDatetimeSetting();

            using (DbConnectionHelper conn = CreateConnection())
            {
                if (conn.HasConnection)
                {
                    using (DbCommand command = conn.CreateTextCommand("SELECT [ID],[IsOpen] ,[RunningDate],[HourStart] ,[HourEnd],[RunningStaus],[CreateUserID] ,[CreateUserName],[CreateTime] FROM  [Up_KeyDatetimeSetting]  WHERE ID=@ID"))
                    {
                        command.Parameters.Add(conn.CreateParameter("@ID", ID));
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            // The loop overwrites r for each row read, so if several rows shared
                            // the ID, the last one read would win.
                            while (reader.Read())
                            {
                                r.ID = reader.GetInt32(0);
                                r.IsOpen = !reader.IsDBNull(1) && reader.GetBoolean(1);
                                r.RunningDate = reader.IsDBNull(2) ? System.DateTime.Now : reader.GetDateTime(2);
                                r.HourStart = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);
                                r.HourEnd = reader.IsDBNull(4) ? -1 : reader.GetInt32(4);
                                r.RunningStaus = reader.IsDBNull(5) ? -1 : reader.GetInt32(5);
                                r.CreateUserID = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
                                r.CreateUserName = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
                                r.CreateTime = reader.IsDBNull(8) ? System.DateTime.Now : reader.GetDateTime(8);
                            }
                        }
                    }
                }
            }

            return r;
        }
    }
}
