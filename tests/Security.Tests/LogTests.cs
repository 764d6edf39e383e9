/*
 * Exercises the audit-log and activity-log providers. The log tests write entries spread over
 * hours of one day. They page through them by user, type, time range, row window and administering
 * user, and get a page plus a total count. The activity log keeps only the first entry written
 * with a given ID. Setting SSOLogConnectionString sends both logs to another database. Each test
 * starts with that setting empty, and the test that sets it restores it in a finally block.
 */
using System;
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    /// <summary>The audit log.</summary>
    public class LogTests : IClassFixture<TestDatabase>
    {
        readonly TestDatabase db;
        readonly LogProvider logs = new LogProvider();
        readonly DateTime day = new DateTime(2024, 5, 1);

        public LogTests(TestDatabase db)
        {
            this.db = db;
            // Clears the log connection setting so logs go to the main test database, whatever an
            // earlier test set.
            AppSettings.Set("SSOLogConnectionString", "");
        }

        Log Entry(string user, int type, int hour) => new Log
        {
            LogID = Guid.NewGuid(), LogType = type, UserID = user, LogTime = day.AddHours(hour),
            SystemCode = "OA", LoginIP = "10.0.0." + hour, Message = user + " at " + hour
        };

        [Fact]
        public void LogEntriesAreWrittenAndPaged()
        {
            // Puts li in org 3 and makes auditor an administrator of org 3, for the
            // administrator-filtered query further down.
            db.Execute("INSERT INTO TF_UserOrg (UserID, OrgID) VALUES ('li', 3); INSERT INTO TSA_AuthUserOrgs (UserID, OrgID) VALUES ('auditor', 3)");
            logs.Add(Entry("li", 1, 9));
            logs.Add(Entry("li", 2, 10));
            logs.Add(Entry("li", 1, 11));
            logs.Add(Entry("ma", 1, 12));

            int count;
            // User li, type 1, rows 1 to 1: the 9:00 and 11:00 entries match (count 2), and newest
            // first gives the 11:00 one.
            var page = logs.GetLogPage("li", 1, day, day.AddDays(1), 1, 1, out count);
            Assert.Equal(2, count);
            Log newest = page.Single();
            Assert.Equal(day.AddHours(11), newest.LogTime);
            Assert.Equal("10.0.0.11", newest.LoginIP);
            Assert.Equal("li at 11", newest.Message);

            // A null user and type 0 apply no user or type filter. Both time bounds are inclusive,
            // so 10:00 and 11:00 match and 12:00 does not.
            Assert.Equal(2, logs.GetLogPage(null, 0, day.AddHours(10), day.AddHours(11), 1, 10, out count).Count);
            // An empty user also means no filter. All 4 entries match, but rows 3 to 10 of those 4
            // are only 2 rows.
            Assert.Equal(2, logs.GetLogPage("", 0, day, day.AddDays(1), 3, 10, out count).Count);
            Assert.Equal(4, count);

            // Only users of orgs that auditor administers are kept, which leaves li's 3 entries
            // and none of ma's.
            var audited = logs.GetLogPage(null, 0, day, day.AddDays(1), "auditor", 1, 10, out count);
            Assert.Equal(3, count);
            Assert.All(audited, l => Assert.Equal("li", l.UserID));
        }

        [Fact]
        public void ActivityLogIgnoresADuplicateId()
        {
            var activity = new ActivityLogProvider();
            Guid id = Guid.NewGuid();
            activity.Add(new ActivityLog { Id = id, LogType = 1, UserID = "li", LogTime = day, Message = "login" });
            // Same Id as the first entry. It is dropped silently and the first message, "login",
            // stays.
            activity.Add(new ActivityLog { Id = id, LogType = 2, UserID = "li", LogTime = day, Message = "again" });
            activity.Add(new ActivityLog { Id = Guid.NewGuid(), LogType = 3, UserID = "ma", LogTime = day });
            Assert.Equal(2, TestDatabase.Scalar(db.ConnectionString, "SELECT COUNT(*) FROM TA_ActivityLog"));
            Assert.Equal("login", TestDatabase.Scalar(db.ConnectionString, "SELECT Message FROM TA_ActivityLog WHERE LogType = 1"));
        }

        [Fact]
        public void TheLogConnectionSettingSendsLogsToItsOwnDatabase()
        {
            // Creates a fresh database and returns its connection string.
            string logDb = TestDatabase.Create();
            AppSettings.Set("SSOLogConnectionString", logDb);
            try
            {
                logs.Add(Entry("zhou", 5, 8));
                new ActivityLogProvider().Add(new ActivityLog { Id = Guid.NewGuid(), LogType = 5, UserID = "zhou", LogTime = day });
                int count;
                Assert.Single(logs.GetLogPage("zhou", 5, day, day.AddDays(1), 1, 10, out count));
                Assert.Equal(1, TestDatabase.Scalar(logDb, "SELECT COUNT(*) FROM TA_ActivityLog"));
                // The entry went only to the log database; the main database has no row for zhou.
                Assert.Equal(0, TestDatabase.Scalar(db.ConnectionString, "SELECT COUNT(*) FROM TA_Log WHERE UserID = 'zhou'"));
            }
            finally
            {
                AppSettings.Set("SSOLogConnectionString", "");
            }
        }
    }
}
