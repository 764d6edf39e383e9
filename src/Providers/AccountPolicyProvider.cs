/*
 * Persists and reads the account policy row in TP_AccountPolicy, which holds a maximum password
 * age, through the DbBaseProvider connection helper. Add inserts a row and writes the generated
 * identity back onto the entity. Update rewrites the age in the table, and GetById reads the first
 * row returned. Each method opens its own connection and does nothing when the helper reports no
 * connection, so a read then yields a blank AccountPolicy rather than null.
 */
using System.Data.Common;
using ZALNERA.SSO.Management.DAL.Models;
using System.Globalization;

namespace ZALNERA.SSO.Management.DAL.Providers
{
    /// <summary>
    /// Define AccountPolicyProvider
    /// </summary>
    public class AccountPolicyProvider : DbBaseProvider<AccountPolicy>
    {
        public AccountPolicyProvider()
            : base()
        { }

        #region IDbEntityProvider<AccountPolicy> Members

        /// <summary>
        /// Add AccountPolicy to databse
        /// </summary>
        /// <param name="entity">AccountPolicy</param>
        public override void Add(AccountPolicy entity)
        {
            using (var dbHelper = CreateConnection())
            {
                if (dbHelper.HasConnection)
                {
                    // The second statement reads the key back through SCOPE_IDENTITY in the same
                    // batch, so ExecuteScalar returns the ID made by this insert; the (int) cast
                    // below expects the ID column to be an int.
                    string cmdText = string.Format(CultureInfo.InvariantCulture, @"INSERT INTO TP_AccountPolicy 
 (maxPwdAge) VALUES (@maxPwdAge);SELECT [ID] FROM TP_AccountPolicy WHERE ([ID] = SCOPE_IDENTITY())");
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        parameterCollection.Add(dbHelper.CreateParameter("@maxPwdAge", entity.maxPwdAge));
                        entity.ID = (int)dbCommand.ExecuteScalar();
                    }
                }
            }
        }

        /// <summary>
        /// Update AccountPolicy
        /// </summary>
        /// <param name="entity">AccountPolicy</param>
        public override void Update(AccountPolicy entity)
        {
            using (var dbHelper = CreateConnection())
            {
                if (dbHelper.HasConnection)
                {
                    // With no WHERE clause the new age is written to every row of
                    // TP_AccountPolicy, and entity.ID plays no part in the update.
                    string cmdText = string.Format(CultureInfo.InvariantCulture, @"Update TP_AccountPolicy Set MaxPwdAge=@maxPwdAge");
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        parameterCollection.Add(dbHelper.CreateParameter("@maxPwdAge", entity.maxPwdAge));
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Get AccountPolicy.
        /// </summary>
        /// <param name="Id">AccountPolicy Id</param>
        /// <returns>The first AccountPolicy object in database.</returns>
        public override AccountPolicy GetById(long Id)
        {
            // Starts as a blank policy so that a missing connection or an empty table returns
            // default values instead of null.
            AccountPolicy AccountPolicyEntity = new AccountPolicy();
            using (var dbHelper = CreateConnection())
            {
                if (dbHelper.HasConnection)
                {
                    string cmdText = "SELECT [ID],MaxPwdAge FROM [TP_AccountPolicy] ";
                    using (DbCommand dbCommand = dbHelper.CreateTextCommand(cmdText))
                    {
                        DbParameterCollection parameterCollection = dbCommand.Parameters;
                        using (DbDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            // The return inside the loop means at most one row is mapped, and with
                            // no filter in the query that is whichever row the reader yields
                            // first; ordinals 0 and 1 follow the SELECT list order.
                            while (dataReader.Read())
                            {
                                AccountPolicyEntity = new AccountPolicy
                                {
                                    ID = dataReader.GetInt32(0),
                                    maxPwdAge = dataReader.GetInt32(1)
                                };
                                return AccountPolicyEntity;
                            }
                        }
                    }
                }
            }
            return AccountPolicyEntity;
        }

        #endregion
    }
}
