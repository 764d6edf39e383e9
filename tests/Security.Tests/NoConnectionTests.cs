/*
 * Points the main connection string at a file inside a folder that does not exist, then calls
 * methods of several providers. It checks that each call returns an empty list, null, an empty
 * object, 0, false, true or -1 as the test expects, rather than throwing. The class uses no shared
 * database, so it registers the test database support itself and sets both connection settings in
 * its constructor.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    /// <summary>
    /// A provider whose connection cannot be opened returns its default and throws nothing.
    /// </summary>
    public class NoConnectionTests
    {
        private const string Unreachable = "Data Source=/no/such/folder/security.db";

        public NoConnectionTests()
        {
            TestDatabase.Register();
            AppSettings.Set("SSOConnectionString", Unreachable);
            // An empty log setting sends the log providers to the same unreachable main
            // connection.
            AppSettings.Set("SSOLogConnectionString", "");
        }

        [Fact]
        public void ProvidersGiveTheirDefaultsWithoutAConnection()
        {
            new MessagesProvider().Add("13800000000", "hello", Unreachable);

            UserProvider users = new UserProvider();
            users.Add(new User { UserID = "u1" });
            Assert.Empty(users.GetAll());
            // GetById gives an empty user object with a null UserID, while GetUser gives null.
            Assert.Null(users.GetById("u1").UserID);
            Assert.Null(users.GetUser("u1"));
            Assert.Equal(0, users.UpDateUserStatus("u1", 514));
            Assert.False(users.ModifyPassword("u1", DateTime.Now, DateTime.Now, "new", "old"));
            int count;
            // The out count is 0 as well as the list being empty.
            Assert.Empty(users.GetUsersByIDAndName("u1", null, 1, 10, out count));
            Assert.Equal(0, count);

            LogProvider logs = new LogProvider();
            logs.Add(new Log { LogID = Guid.NewGuid(), UserID = "u1", LogTime = DateTime.Now });
            List<Log> page = logs.GetLogPage("u1", 1, DateTime.MinValue, DateTime.MaxValue, 1, 10, out count);
            Assert.Empty(page);
            Assert.Equal(0, count);
            new ActivityLogProvider().Add(new ActivityLog { Id = Guid.NewGuid() });

            Assert.Equal(-1, UserBlockProvider.Instance.Delete("u1"));
            // This grant call reports true even though nothing could be written, while ExistUser
            // reports false.
            Assert.True(new AuthInfoProvider().UpdateConnectedSystemUser("u1", "S1", true));
            Assert.False(new AuthInfoProvider().ExistUser("u1"));
        }
    }
}
