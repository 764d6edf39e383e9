/*
 * Reads and writes rows of the TF_User table and maps them to and from User objects. Each method
 * opens its own connection through CreateConnection inside a using block and checks HasConnection
 * first; when that is false it returns a default without touching the database: nothing, an empty
 * User, an empty list, 0, false or null depending on the method. Single-row lookups and updates
 * use parameterised text commands. The paged searches call stored procedures and read a
 * total-count output parameter once the result rows are consumed. The last region instead hands
 * SqlParameter arrays to DbHelperSQL.RunProcedure and returns a DataSet.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.Common;

namespace ZALNERA.SSO.Management.DAL.Providers
{
	/// <summary>
	/// Data-access class for User that overrides the base Add, Update, Delete, GetById and GetAll,
	/// and adds name searches, paged searches, permission checks, password changes and
	/// account-status updates.
	/// </summary>
	public class UserProvider : DbBaseProvider<User>
	{
		#region 构造函数

		/// <summary>
		/// Relies entirely on the base constructor; the class declares no fields of its own, so
		/// calls never share state here.
		/// </summary>
		public UserProvider()
			: base()
		{
		}

		#endregion

		#region 基本方法

		/// <summary>
		/// Inserts one row holding only the five contact columns; password, date and status columns
		/// get whatever the table gives them by default. Null strings become empty strings, so this
		/// path never writes NULL into those four columns, but UserID gets no such substitute.
		/// </summary>
		public override void Add(User entity)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				// Returns silently when no connection was made, so a caller cannot tell an insert
				// that never ran from one that succeeded.
				if (!DBHelper.HasConnection)
					return;

				string sql = string.Format(@"INSERT INTO TF_User (UserID, UserName, RTXNo,Email,Mobil) 
                    VALUES (@UserID, @UserName, @RTXNo,@Email,@Mobil)");

				using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
				{
					DbParameterCollection paramCollection = cmd.Parameters;
					paramCollection.Add(DBHelper.CreateParameter("@UserID", entity.UserID));
					paramCollection.Add(DBHelper.CreateParameter("@UserName", entity.UserName ?? string.Empty));
					paramCollection.Add(DBHelper.CreateParameter("@RTXNo", entity.RTXNo ?? string.Empty));
					paramCollection.Add(DBHelper.CreateParameter("@Email", entity.Email ?? string.Empty));
					paramCollection.Add(DBHelper.CreateParameter("@Mobil", entity.Mobil ?? string.Empty));

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Rewrites only the four contact columns of the row whose UserID matches; password and
		/// account-status columns are changed by the dedicated methods further down. A UserID with
		/// no row updates nothing and raises no error.
		/// </summary>
		public override void Update(User entity)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (!DBHelper.HasConnection)
					return;

				string sql = string.Format(@"UPDATE TF_User SET UserName= @UserName , RTXNo= @RTXNo , 
                    Email=@Email , Mobil=@Mobil WHERE UserID = @UserID");

				using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
				{
					DbParameterCollection paramCollection = cmd.Parameters;
					paramCollection.Add(DBHelper.CreateParameter("@UserID", entity.UserID));
					paramCollection.Add(DBHelper.CreateParameter("@UserName", entity.UserName ?? string.Empty));
					paramCollection.Add(DBHelper.CreateParameter("@RTXNo", entity.RTXNo ?? string.Empty));
					paramCollection.Add(DBHelper.CreateParameter("@Email", entity.Email ?? string.Empty));
					paramCollection.Add(DBHelper.CreateParameter("@Mobil", entity.Mobil ?? string.Empty));

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Only entity.UserID is used to pick the row; every other field of the entity is ignored.
		/// </summary>
		public override void Delete(User entity)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (!DBHelper.HasConnection)
					return;

				string sql = string.Format(@"DELETE FROM TF_User WHERE UserID = @UserID");

				using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
				{
					cmd.Parameters.Add(DBHelper.CreateParameter("@UserID", entity.UserID));
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// 按ID读取指定的记录
		/// </summary>
		/// <param name="userID"></param>
		public override User GetById(string userID)
		{
			// Created up front so the caller always gets an object: with no connection or no
			// matching row the result is this blank User rather than null, unlike GetUser below,
			// which returns null.
			User user = new User();

			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (!DBHelper.HasConnection)
					return user;

				string sql = string.Format(@"SELECT UserID, UserName, RTXNo,Email,Mobil FROM TF_User WHERE UserID = @UserID");

				using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
				{
					cmd.Parameters.Add(DBHelper.CreateParameter("@UserID", userID));

					using (DbDataReader reader = cmd.ExecuteReader())
					{
						// Only the first row is mapped; if several rows shared the ID, the rest
						// would be ignored.
						if (reader.Read())
						{
							// NULL columns become empty strings, so a caller cannot tell a stored
							// empty value from a NULL.
							user.UserID = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
							user.UserName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
							user.RTXNo = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
							user.Email = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
							user.Mobil = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
						}
					}
				}
			}

			return user;
		}

		/// <summary>
		/// 读取所有的记录
		/// </summary>
		public override List<User> GetAll()
		{
			List<User> list = new List<User>();
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (!DBHelper.HasConnection)
					return list;

				// Unlike GetById, this query also reads the password-date and status columns at
				// ordinals 5 to 7, so the ordinals in the initializer below must follow this
				// column list exactly.
				using (DbCommand cmd = DBHelper.CreateTextCommand(string.Format(@"Select UserID, UserName, RTXNo,Email,Mobil,PwdLastSet, UserAccountControl, PwdExpires FROM TF_User")))
				{
					using (DbDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							// NULL dates are replaced by the SqlDateTime bounds: a missing
							// PwdLastSet becomes SqlDateTime.MinValue (1753-01-01) and a missing
							// PwdExpires becomes SqlDateTime.MaxValue (9999-12-31), while a NULL
							// UserAccountControl becomes 0.
							User user = new User()
							{
								UserID = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
								UserName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
								RTXNo = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
								Email = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
								Mobil = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
								PwdLastSet = reader.IsDBNull(5) ? SqlDateTime.MinValue.Value : reader.GetDateTime(5),
								UserAccountControl = reader.IsDBNull(6) ? 0 : reader.GetInt32(6),
								PwdExpires = reader.IsDBNull(7) ? SqlDateTime.MaxValue.Value : reader.GetDateTime(7),

							};
							list.Add(user);
						}
					}
				}
			}

			return list;
		}

		/// <summary>
		/// 按正式域名读取对应的用户ID列表
		/// </summary>
		public List<string> GetUserIDsByUserName(string userName)
		{
			List<string> list = new List<string>();
			// A null or empty name returns the empty list before any connection is opened.
			if (string.IsNullOrEmpty(userName)) return list;


			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					// Exact match on the name column; several rows may share a name, so the result
					// can hold more than one ID.
					string sql = @"SELECT TF_User.UserID FROM TF_User WHERE TF_User.UserName=@UserName";
					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection dpc = cmd.Parameters;
						dpc.Add(DBHelper.CreateParameter("@UserName", userName));

						using (DbDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								string userPin = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
								// Null and empty IDs are dropped, so the list only ever holds
								// non-empty IDs.
								if (!string.IsNullOrEmpty(userPin))
									list.Add(userPin);
							}

						}
					}
				}

			}
			return list;
		}

		/// <summary>
		/// Returns true when resetUser is linked through TF_UserOrg to at least one organisation
		/// listed for currentUser in TSA_AuthUserOrgs; it returns false when nothing matches, when
		/// there is no connection, or when no row is read.
		/// </summary>
		public bool isValidForResetPwd(string currentUser, string resetUser)
		{
			bool isOk = false;

			// The IN test on TF_UserOrg.OrgID rejects rows where the outer join found no
			// organisation, because a NULL OrgID never satisfies IN, so a user with no
			// organisation always counts 0. Example: resetUser belongs to orgs A and B,
			// currentUser is authorised for B and C, so one row survives, COUNT is 1 and the
			// result is true.
			string sql = "SELECT COUNT(*) FROM TF_User " +
						"LEFT OUTER JOIN TF_UserOrg ON TF_User.UserID = TF_UserOrg.UserID " +
						"Where TF_User.UserID=@resetUser " +
						"AND TF_UserOrg.OrgID in (Select OrgID from TSA_AuthUserOrgs Where UserID=@currentUser)";
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						cmd.Parameters.Add(DBHelper.CreateParameter("@currentUser", currentUser));
						cmd.Parameters.Add(DBHelper.CreateParameter("@resetUser", resetUser));

						using (DbDataReader reader = cmd.ExecuteReader())
						{
							if (reader.Read())
							{
								// Any non-zero count passes; a user sitting in two authorised
								// organisations counts 2 and still gives true.
								isOk = reader.GetInt32(0) == 0 ? false : true;
							}
						}
					}
				}

			}

			return isOk;
		}

		/// <summary>
		/// 按正式域名和显示名称读取对应的用户记录
		/// </summary>
		public List<User> GetUsersByIDAndName(string userID, string userName, int pageIndex, int pageSize, out int recordCount)
		{
			List<User> list = new List<User>();
			// The out parameter must be assigned on every path, so it is zeroed first and stays 0
			// when there is no connection.
			recordCount = 0;

			StringBuilder sbSQLWhere = new StringBuilder();
			// The (1=1) seed lets each optional condition be appended with a leading AND whether
			// or not an earlier one was added; with both filters empty the procedure receives just
			// "(1=1)".
			sbSQLWhere.Append("(1=1)");
			if (!string.IsNullOrEmpty(userID))
			{
				// Values are written into the text as quoted literals with every single quote
				// doubled, e.g. a'b becomes 'a''b'. Trace: userID "u1" and an empty userName give
				// "(1=1) AND (TUser.UserID='u1')".
				sbSQLWhere.AppendFormat(" AND (TUser.UserID='{0}')", userID.Replace("'", "''"));
			}
			if (!string.IsNullOrEmpty(userName))
			{
				// The N prefix makes the name a Unicode literal.
				sbSQLWhere.AppendFormat(" AND (TUser.userName=N'{0}')", userName.Replace("'", "''"));
			}

			/// <summary>
			/// 表名
			/// </summary>
			string tblName = @"TF_User TUser
			LEFT OUTER JOIN
				TF_Organization TOrg 
				INNER JOIN
					TF_UserOrg 
						ON TOrg.OrgID = TF_UserOrg.OrgID 
						ON TUser.UserID = TF_UserOrg.UserID 
			LEFT OUTER JOIN
				TF_Position  TPosition 
				INNER JOIN
					TF_UserPosition 
					ON TPosition.PositionID = TF_UserPosition.PositionID 
					ON TUser.UserID = TF_UserPosition.UserID";
			/// <summary>
			/// 查询的字段
			/// </summary>
			string fldName = @"TUser.UserID,TUser.UserName,TUser.RTXNo,TUser.Email,TUser.Mobil, 
			TOrg.OrgName,TPosition.PositionName";
			/// <summary>
			/// 排序字段
			/// </summary>
			string orderField = string.Format(@" TUser.UserID ASC");


			// The table text nests each INNER JOIN inside a LEFT OUTER JOIN, so a user with no
			// organisation or position still appears with NULL OrgName or PositionName, which are
			// mapped to empty strings below. A user with two organisations or two positions
			// appears once per combination.
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					// GetRecordByPage receives the table expression, field list, WHERE text and
					// ORDER BY text as plain strings; the parameter names added below must match
					// the procedure's own, including @OrderFild as spelled.
					string strCmd = "GetRecordByPage";
					using (DbCommand cmd = DBHelper.CreateTextCommand(strCmd))
					{
						// CreateTextCommand builds a text command, so the type is switched here to
						// run the procedure by name with the parameters below.
						cmd.CommandType = CommandType.StoredProcedure;
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@TblName", tblName));
						paramCollection.Add(DBHelper.CreateParameter("@FldName", fldName));
						paramCollection.Add(DBHelper.CreateParameter("@SqlWhere", sbSQLWhere.ToString()));
						paramCollection.Add(DBHelper.CreateParameter("@OrderFild", orderField));
						paramCollection.Add(DBHelper.CreateParameter("@PageIndex", pageIndex));
						paramCollection.Add(DBHelper.CreateParameter("@PageSize", pageSize));
						paramCollection.Add(DBHelper.CreateParameter("@RecordCount", recordCount));
						// The zero only seeds the parameter; marking it Output lets the procedure
						// write the total count back into it.
						cmd.Parameters["@RecordCount"].Direction = System.Data.ParameterDirection.Output;

						using (DbDataReader reader = cmd.ExecuteReader())
						{
							// Columns are read by position 0 to 6 in the order of fldName, so a
							// change to the field list needs the same change to these ordinals.
							while (reader.Read())
							{
								User user = new User()
								{
									UserID = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
									UserName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
									RTXNo = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
									Email = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
									Mobil = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
									OrgName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
									PositionName = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
								};
								list.Add(user);
							}
						}

						// Read only after the reader's using block has ended: with SqlClient,
						// output parameter values arrive once the data reader is closed, so
						// reading it inside the loop would still return the seed value.
						recordCount = Convert.ToInt32(cmd.Parameters["@RecordCount"].Value);
					}

				}
			}

			return list;
		}

		/// <summary>
		/// 按正式域名和显示名称读取对应的用户记录
		/// </summary>
		public List<User> GetUsersByIDAndName2(string userID, string userName, int fromItem, int toItem, out int itemCount)
		{
			List<User> list = new List<User>();
			// As in the page-number overload, this stays 0 when there is no connection.
			itemCount = 0;

			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{

					// Filtering and paging happen inside GetUsersPageByIDAndName; fromItem and
					// toItem are passed as an item range rather than as a page number and page
					// size.
					string strCmd = "GetUsersPageByIDAndName";
					using (DbCommand cmd = DBHelper.CreateTextCommand(strCmd))
					{
						cmd.CommandType = CommandType.StoredProcedure;


						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userID));
						// A null userName becomes an empty string, while userID is passed as
						// given.
						paramCollection.Add(DBHelper.CreateParameter("@UserName", userName ?? string.Empty));
						paramCollection.Add(DBHelper.CreateParameter("@FromItem", fromItem));
						paramCollection.Add(DBHelper.CreateParameter("@ToItem", toItem));
						paramCollection.Add(DBHelper.CreateParameter("@ItemCount", itemCount));
						cmd.Parameters["@ItemCount"].Direction = System.Data.ParameterDirection.Output;

						using (DbDataReader reader = cmd.ExecuteReader())
						{
							// The procedure's result must list its columns in the same order as
							// the ordinals 0 to 6 read here.
							while (reader.Read())
							{
								User user = new User()
								{
									UserID = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
									UserName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
									RTXNo = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
									Email = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
									Mobil = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
									OrgName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
									PositionName = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
								};
								list.Add(user);
							}
						}

						// As above, the output count is read only after the reader has been
						// disposed.
						itemCount = Convert.ToInt32(cmd.Parameters["@ItemCount"].Value);
					}

				}
			}

			return list;
		}

		/// <summary>
		/// 按正式域名和显示名称读取对应的用户记录(需要权限)
		/// </summary>
		public List<User> GetUsersByIDAndName(string userID, string userName, string byUserID,
			int pageIndex, int pageSize, out int recordCount)
		{
			List<User> list = new List<User>();
			// Assigned first so the out parameter holds 0 if no connection is made.
			recordCount = 0;

			StringBuilder sbSQLWhere = new StringBuilder();
			// Same seed as the unrestricted overload, so every later condition can begin with AND.
			sbSQLWhere.Append("(1=1)");
			if (!string.IsNullOrEmpty(userID))
			{
				// Same quote doubling as above; the value stays inside the quoted literal.
				sbSQLWhere.AppendFormat(" AND (TUser.UserID='{0}')", userID.Replace("'", "''"));
			}
			if (!string.IsNullOrEmpty(userName))
			{
				sbSQLWhere.AppendFormat(" AND (TUser.userName=N'{0}')", userName.Replace("'", "''"));
			}
			// Adds the permission filter: only rows whose organisation is listed for byUserID in
			// TSA_AuthUserOrgs remain, so users without an organisation drop out because a NULL
			// TOrg.OrgID fails IN. A null byUserID becomes an empty string, which keeps the clause
			// well formed.
			sbSQLWhere.AppendFormat(" AND (TOrg.OrgID IN (Select OrgID From TSA_AuthUserOrgs Where UserID='{0}'))", (byUserID ?? string.Empty).Replace("'", "''"));

			/// <summary>
			/// 表名
			/// </summary>
			string tblName = @"TF_User TUser
			LEFT OUTER JOIN
				TF_Organization TOrg 
				INNER JOIN
					TF_UserOrg 
						ON TOrg.OrgID = TF_UserOrg.OrgID 
						ON TUser.UserID = TF_UserOrg.UserID 
			LEFT OUTER JOIN
				TF_Position  TPosition 
				INNER JOIN
					TF_UserPosition 
					ON TPosition.PositionID = TF_UserPosition.PositionID 
					ON TUser.UserID = TF_UserPosition.UserID";
			/// <summary>
			/// 查询的字段
			/// </summary>
			string fldName = @"TUser.UserID,TUser.UserName,TUser.RTXNo,TUser.Email,TUser.Mobil, 
			TOrg.OrgName,TPosition.PositionName";
			/// <summary>
			/// 排序字段
			/// </summary>
			string orderField = string.Format(@" TUser.UserID ASC");


			// Apart from the extra filter, the call and mapping below match the unrestricted
			// page-number overload, so changes to the columns or parameters belong in both.
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string strCmd = "GetRecordByPage";
					using (DbCommand cmd = DBHelper.CreateTextCommand(strCmd))
					{
						cmd.CommandType = CommandType.StoredProcedure;
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@TblName", tblName));
						paramCollection.Add(DBHelper.CreateParameter("@FldName", fldName));
						paramCollection.Add(DBHelper.CreateParameter("@SqlWhere", sbSQLWhere.ToString()));
						paramCollection.Add(DBHelper.CreateParameter("@OrderFild", orderField));
						paramCollection.Add(DBHelper.CreateParameter("@PageIndex", pageIndex));
						paramCollection.Add(DBHelper.CreateParameter("@PageSize", pageSize));
						paramCollection.Add(DBHelper.CreateParameter("@RecordCount", recordCount));
						// As above, the procedure writes the total count into this parameter.
						cmd.Parameters["@RecordCount"].Direction = System.Data.ParameterDirection.Output;

						using (DbDataReader reader = cmd.ExecuteReader())
						{
							// Same seven-column layout as fldName; the ordinals must track it.
							while (reader.Read())
							{
								User user = new User()
								{
									UserID = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
									UserName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
									RTXNo = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
									Email = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
									Mobil = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
									OrgName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
									PositionName = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
								};
								list.Add(user);
							}
						}

						// Read after the reader is closed, for the same reason as in the
						// unrestricted overload.
						recordCount = Convert.ToInt32(cmd.Parameters["@RecordCount"].Value);
					}

				}
			}

			return list;
		}

		/// <summary>
		/// 按正式域名和显示名称读取对应的用户记录(需要权限)
		/// </summary>
		public List<User> GetUsersByIDAndName2(string userID, string userName, string byUserID,
			int fromItem, int toItem, out int itemCount)
		{
			List<User> list = new List<User>();
			// Zeroed first so the out parameter is set on every path.
			itemCount = 0;

			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{

					// GetUsersPageByIDAndNameAuthUser applies the byUserID restriction itself;
					// userID and userName are both passed as given, null included.
					string strCmd = "GetUsersPageByIDAndNameAuthUser";
					using (DbCommand cmd = DBHelper.CreateTextCommand(strCmd))
					{
						cmd.CommandType = CommandType.StoredProcedure;


						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userID));
						paramCollection.Add(DBHelper.CreateParameter("@UserName", userName));
						paramCollection.Add(DBHelper.CreateParameter("@FromItem", fromItem));
						// Parameters are added by name, so @ByUserID sitting between @FromItem and
						// @ToItem in this list is only a matter of order in the code.
						paramCollection.Add(DBHelper.CreateParameter("@ByUserID", byUserID));
						paramCollection.Add(DBHelper.CreateParameter("@ToItem", toItem));
						paramCollection.Add(DBHelper.CreateParameter("@ItemCount", itemCount));
						cmd.Parameters["@ItemCount"].Direction = System.Data.ParameterDirection.Output;

						using (DbDataReader reader = cmd.ExecuteReader())
						{
							// Expects the same seven columns in the same order as the other
							// ID-and-name searches.
							while (reader.Read())
							{
								User user = new User()
								{
									UserID = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
									UserName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
									RTXNo = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
									Email = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
									Mobil = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
									OrgName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
									PositionName = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
								};
								list.Add(user);
							}
						}

						// Output count read once the reader is closed, as in the other paged
						// methods.
						itemCount = Convert.ToInt32(cmd.Parameters["@ItemCount"].Value);
					}

				}
			}

			return list;
		}

		/// <summary>
		/// 按任意条件查询指定分页的记录
		/// </summary>
		public List<User> GetUsersPageBySqlWhere(string sqlWhere, int fromItem, int toItem, out int itemCount)
		{
			List<User> list = new List<User>();
			// Zeroed first so the out parameter is set on every path.
			itemCount = 0;

			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{

					// The caller's sqlWhere text is passed to GetUsersPageBySqlWhere unchanged,
					// with no quoting here, so it must already be a complete condition written
					// against the columns the procedure queries.
					string strCmd = "GetUsersPageBySqlWhere";
					using (DbCommand cmd = DBHelper.CreateTextCommand(strCmd))
					{
						cmd.CommandType = CommandType.StoredProcedure;


						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@sqlWhere", sqlWhere));
						paramCollection.Add(DBHelper.CreateParameter("@FromItem", fromItem));
						paramCollection.Add(DBHelper.CreateParameter("@ToItem", toItem));
						paramCollection.Add(DBHelper.CreateParameter("@ItemCount", itemCount));
						cmd.Parameters["@ItemCount"].Direction = System.Data.ParameterDirection.Output;

						using (DbDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								// This procedure returns eleven columns: ordinals 7 to 10 add
								// UserNo and the password and status fields, using the same NULL
								// substitutes as GetAll (MinValue for PwdLastSet, 0 for
								// UserAccountControl, MaxValue for PwdExpires).
								User user = new User()
								{
									UserID = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
									UserName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
									RTXNo = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
									Email = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
									Mobil = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
									OrgName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
									PositionName = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
									UserNo = reader.IsDBNull(7) ? string.Empty : reader.GetString(7),
									PwdLastSet = reader.IsDBNull(8) ? SqlDateTime.MinValue.Value : reader.GetDateTime(8),
									UserAccountControl = reader.IsDBNull(9) ? 0 : reader.GetInt32(9),
									PwdExpires = reader.IsDBNull(10) ? SqlDateTime.MaxValue.Value : reader.GetDateTime(10),
								};
								list.Add(user);
							}
						}

						// Same ordering rule as the other paged reads: the output count is read
						// after the reader is closed.
						itemCount = Convert.ToInt32(cmd.Parameters["@ItemCount"].Value);
					}

				}
			}

			return list;
		}

		/// <summary>
		/// Returns null when there is no connection or no matching row, unlike GetById, which
		/// returns an empty User. It is the only read in this class that loads Pwd.
		/// </summary>
		public User GetUser(string userID)
		{
			User user = null;
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"SELECT UserNo, UserID, UserName, RTXNo, Email, 
                    Mobil, Pwd, PwdLastSet, UserAccountControl, PwdExpires FROM TF_User WHERE UserID = @UserID");



					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						cmd.Parameters.Add(DBHelper.CreateParameter("@UserID", userID));

						using (DbDataReader reader = cmd.ExecuteReader())
						{
							if (reader.Read())
							{
								// The object is created only once a row exists, which is what
								// keeps the null result for a missing user.
								user = new User();
								user.UserNo = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
								user.UserID = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
								user.UserName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
								user.RTXNo = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
								user.Email = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
								user.Mobil = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
								user.Pwd = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
								user.PwdLastSet = reader.IsDBNull(7) ? SqlDateTime.MinValue.Value : reader.GetDateTime(7);
								user.UserAccountControl = reader.IsDBNull(8) ? 0 : reader.GetInt32(8);
								user.PwdExpires = reader.IsDBNull(9) ? SqlDateTime.MaxValue.Value : reader.GetDateTime(9);
								// Returning here gives the same result as falling through to the
								// final return.
								return user;
							}
						}
					}
				}
			}

			return user;
		}

		/// <summary>
		/// Writes the three status columns from userInfo and returns the affected row count: 1 for
		/// a single matching UserID, and 0 both for no match and for no connection, so 0 does not
		/// tell those cases apart.
		/// </summary>
		public int UpDateUserStatus(User userInfo)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET PwdLastSet = @PwdLastSet,UserAccountControl = @UserAccountControl,PwdExpires = @PwdExpires WHERE UserID = @UserID");
					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userInfo.UserID));
						paramCollection.Add(DBHelper.CreateParameter("@PwdLastSet", userInfo.PwdLastSet));
						paramCollection.Add(DBHelper.CreateParameter("@UserAccountControl", userInfo.UserAccountControl));
						paramCollection.Add(DBHelper.CreateParameter("@PwdExpires", userInfo.PwdExpires));
						return cmd.ExecuteNonQuery();
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Changes only UserAccountControl and leaves both password dates as they are.
		/// </summary>
		public int UpDateUserStatus(string userID, int userAccountControl)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET UserAccountControl = @UserAccountControl WHERE UserID = @UserID");
					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userID));
						paramCollection.Add(DBHelper.CreateParameter("@UserAccountControl", userAccountControl));
						return cmd.ExecuteNonQuery();
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Same update as the User overload, with the values passed in directly.
		/// </summary>
		public int UpDateUserStatus(string userID, DateTime pwdLastSet, int userAccountControl, DateTime pwdExpires)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET PwdLastSet = @PwdLastSet,UserAccountControl = @UserAccountControl,PwdExpires = @PwdExpires WHERE UserID = @UserID");
					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userID));
						paramCollection.Add(DBHelper.CreateParameter("@PwdLastSet", pwdLastSet));
						paramCollection.Add(DBHelper.CreateParameter("@UserAccountControl", userAccountControl));
						paramCollection.Add(DBHelper.CreateParameter("@PwdExpires", pwdExpires));
						return cmd.ExecuteNonQuery();
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Updates status and expiry only; PwdLastSet is left untouched.
		/// </summary>
		public int UpDateUserPwdExpires(string userID, int userAccountControl, DateTime pwdExpires)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET UserAccountControl = @UserAccountControl,PwdExpires = @PwdExpires WHERE UserID = @UserID");
					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userID));
						paramCollection.Add(DBHelper.CreateParameter("@UserAccountControl", userAccountControl));
						paramCollection.Add(DBHelper.CreateParameter("@PwdExpires", pwdExpires));
						return cmd.ExecuteNonQuery();
					}
				}
			}
			return 0;
		}


		/// <summary>
		/// PwdExpires is always set to SqlDateTime.MaxValue whatever the caller holds. PwdLastSet
		/// follows the flag: true stores SqlDateTime.MinValue and false stores the current local
		/// time. Example: flag true gives PwdLastSet 1753-01-01 and PwdExpires 9999-12-31, with
		/// userAccountControl written as given.
		/// </summary>
		public int UpDateUserMustChangePasswordOnNextLogon(string userID, bool userMustChangePasswordOnNextLogon, int userAccountControl)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET PwdLastSet =@PwdLastSet, UserAccountControl = @UserAccountControl,PwdExpires = @PwdExpires WHERE UserID = @UserID");
					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userID));
						// DateTime.Now is the machine's local time, not UTC.
						paramCollection.Add(DBHelper.CreateParameter("@PwdLastSet", !userMustChangePasswordOnNextLogon ? System.DateTime.Now : SqlDateTime.MinValue.Value));
						paramCollection.Add(DBHelper.CreateParameter("@UserAccountControl", userAccountControl));
						paramCollection.Add(DBHelper.CreateParameter("@PwdExpires", SqlDateTime.MaxValue.Value));
						return cmd.ExecuteNonQuery();
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Updates status and PwdLastSet only; PwdExpires is left untouched.
		/// </summary>
		public int UpDateUserPwdLastSet(string userID, int userAccountControl, DateTime pwdLastSet)
		{
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET UserAccountControl = @UserAccountControl,PwdLastSet = @PwdLastSet WHERE UserID = @UserID");
					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userID));
						paramCollection.Add(DBHelper.CreateParameter("@UserAccountControl", userAccountControl));
						paramCollection.Add(DBHelper.CreateParameter("@PwdLastSet", pwdLastSet));
						return cmd.ExecuteNonQuery();
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// 修改密码
		/// </summary>
		public bool ModifyPassword(string userId, DateTime pwdLastSet, DateTime pwdExpires, string pwd, string pwd2, string oldPwd)
		{
			// Stays -1 when there is no connection, which the final test turns into false.
			int resultValue = -1;
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					// The extra Pwd = @OldPwd condition makes this a compare-and-set: if the
					// stored Pwd differs from oldPwd, no row changes and the method returns false.
					// Pwd and Pwd2 are stored exactly as passed.
					string sql = string.Format(@"UPDATE TF_User SET Pwd= @Pwd , Pwd2= @Pwd2, PwdLastSet = @PwdLastSet, PwdExpires = @PwdExpires WHERE UserID = @UserID AND Pwd = @OldPwd");

					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userId));
						paramCollection.Add(DBHelper.CreateParameter("@PwdLastSet", pwdLastSet));
						paramCollection.Add(DBHelper.CreateParameter("@PwdExpires", pwdExpires));
						paramCollection.Add(DBHelper.CreateParameter("@Pwd", pwd));
						paramCollection.Add(DBHelper.CreateParameter("@Pwd2", pwd2));
						paramCollection.Add(DBHelper.CreateParameter("@OldPwd", oldPwd));
						resultValue = cmd.ExecuteNonQuery();
					}
				}
			}

			// True only if at least one row was updated; a wrong old password, an unknown user and
			// a missing connection all give false.
			return resultValue > 0 ? true : false;
		}
		
		/// <summary>
		/// Same compare-and-set as the overload above, but Pwd2 is left unchanged.
		/// </summary>
		public bool ModifyPassword(string userId, DateTime pwdLastSet, DateTime pwdExpires, string pwd, string oldPwd)
		{
			int resultValue = -1;
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET Pwd= @Pwd, PwdLastSet = @PwdLastSet, PwdExpires = @PwdExpires WHERE UserID = @UserID AND Pwd = @OldPwd");

					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userId));
						paramCollection.Add(DBHelper.CreateParameter("@PwdLastSet", pwdLastSet));
						paramCollection.Add(DBHelper.CreateParameter("@PwdExpires", pwdExpires));
						paramCollection.Add(DBHelper.CreateParameter("@Pwd", pwd));
						paramCollection.Add(DBHelper.CreateParameter("@OldPwd", oldPwd));
						resultValue = cmd.ExecuteNonQuery();
					}
				}
			}

			return resultValue > 0 ? true : false;
		}


		/// <summary>
		/// Sets the password without checking the old one; returns true when the UserID matched a
		/// row.
		/// </summary>
		public bool ResetPassword(string userId, DateTime pwdLastSet, DateTime pwdExpires, string pwd, string pwd2)
		{
			int resultValue = -1;
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET Pwd= @Pwd , Pwd2= @Pwd2, PwdLastSet = @PwdLastSet, PwdExpires = @PwdExpires WHERE UserID = @UserID");

					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userId));
						paramCollection.Add(DBHelper.CreateParameter("@PwdLastSet", pwdLastSet));
						paramCollection.Add(DBHelper.CreateParameter("@PwdExpires", pwdExpires));
						paramCollection.Add(DBHelper.CreateParameter("@Pwd", pwd));
						paramCollection.Add(DBHelper.CreateParameter("@Pwd2", pwd2));
						resultValue = cmd.ExecuteNonQuery();
					}
				}
			}

			return resultValue > 0 ? true : false;
		}

		/// <summary>
		/// Same unconditional reset as above, leaving Pwd2 unchanged.
		/// </summary>
		public bool ResetPassword(string userId, DateTime pwdLastSet, DateTime pwdExpires, string pwd)
		{
			int resultValue = -1;
			using (DbConnectionHelper DBHelper = CreateConnection())
			{
				if (DBHelper.HasConnection)
				{
					string sql = string.Format(@"UPDATE TF_User SET Pwd= @Pwd, PwdLastSet = @PwdLastSet, PwdExpires = @PwdExpires WHERE UserID = @UserID");

					using (DbCommand cmd = DBHelper.CreateTextCommand(sql))
					{
						DbParameterCollection paramCollection = cmd.Parameters;
						paramCollection.Add(DBHelper.CreateParameter("@UserID", userId));
						paramCollection.Add(DBHelper.CreateParameter("@PwdLastSet", pwdLastSet));
						paramCollection.Add(DBHelper.CreateParameter("@PwdExpires", pwdExpires));
						paramCollection.Add(DBHelper.CreateParameter("@Pwd", pwd));
						resultValue = cmd.ExecuteNonQuery();
					}
				}
			}

			return resultValue > 0 ? true : false;
		}

		#endregion

		#region 用户管理

		public DataSet GetListByProcedure(string strWhere, string ProcedureName)
		{
			// The where text is typed VarChar with a size of 1000, so it is sent as non-Unicode
			// text.
			SqlParameter[] parameters =
			{
                    new SqlParameter("@SqlWhere", SqlDbType.VarChar,1000)
                    };
			parameters[0].Value = strWhere;

			return DbHelperSQL.RunProcedure(ProcedureName, parameters, "ds");
		}

		/// <summary>
		/// Runs the fixed procedure GetUserOrgList with the caller's where text, typed VarChar with
		/// size 8000, and an integer GroupID passed as given.
		/// </summary>
		public DataSet GetUserListByOrgID(string strWhere, int GroupID)
		{
			SqlParameter[] parameters =
			{
                    new SqlParameter("@SqlWhere", SqlDbType.VarChar,8000),
					new SqlParameter("@GroupID", SqlDbType.Int)
                    };
			parameters[0].Value = strWhere;
			parameters[1].Value = GroupID;
			return DbHelperSQL.RunProcedure("GetUserOrgList", parameters, "ds");
		}


		/// <summary>
		/// Runs QuerySystemUserListByOrgID with a system code (VarChar 50) and orgidList. The IDs
		/// are sent together as one string, so the format the procedure expects for several IDs
		/// decides how callers must build it.
		/// </summary>
		public DataSet QuerySystemUserListByOrgID(string systemCode, string orgidList)
		{
			SqlParameter[] parameters =
			{
					new SqlParameter("@SystemCode", SqlDbType.VarChar,50),
                    new SqlParameter("@OrgidList", SqlDbType.VarChar)
                    };
			parameters[0].Value = systemCode;
			parameters[1].Value = orgidList;
			return DbHelperSQL.RunProcedure("QuerySystemUserListByOrgID", parameters, "ds");
		}

		#endregion
	}


}
