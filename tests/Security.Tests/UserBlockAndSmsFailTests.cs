/*
 * Tests SMSVerifyCodeFailProvider and UserBlockProvider, both keyed by UserID. Update stores one
 * row per user, and rows are read, deleted and paged with an optional user filter and a sort
 * column. Each class's constructor empties its table, and xUnit builds a new instance per test, so
 * every test starts with no rows even though the fixture database is shared.
 */
using System;
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class SmsVerifyCodeFailTests : IClassFixture<TestDatabase>
    {
        readonly SMSVerifyCodeFailProvider fails = SMSVerifyCodeFailProvider.Instance;

        public SmsVerifyCodeFailTests(TestDatabase database)
        {
            database.Execute("DELETE FROM TSM_SMSVerifyCodeFail");
        }

        void Fail(string userID, int deadline, int day = 1)
        {
            // Each failure happens at 9:30 on the given day, and its EffectiveTime is one hour
            // later.
            var time = new DateTime(2024, 5, day, 9, 30, 0);
            fails.Update(new SMSVerifyCodeFailInfo { UserID = userID, CreateTime = time, EffectiveTime = time.AddHours(1), Deadline = deadline });
        }

        [Fact]
        public void AFailureIsRecordedOncePerUserReadAndDeleted()
        {
            Fail("zhang.san", 1);
            Fail("li.si", 1);
            int id = fails.GetById("zhang.san").Id;
            // A second failure for the same user rewrites that user's row in place.
            Fail("zhang.san", 2, day: 2);

            SMSVerifyCodeFailInfo read = fails.GetById("zhang.san");
            // Id is kept, while Deadline and EffectiveTime take the later values.
            Assert.Equal((id, 2), (read.Id, read.Deadline));
            Assert.Equal(new DateTime(2024, 5, 2, 10, 30, 0), read.EffectiveTime);
            int count;
            // There are two rows, one per user, because zhang.san's second failure did not add
            // one.
            Assert.Equal(2, fails.GetAll(null, "Id", true, 1, 10, out count).Count);

            fails.Delete(new SMSVerifyCodeFailInfo { UserID = "zhang.san" });
            Assert.Null(fails.GetById("zhang.san"));
            Assert.NotNull(fails.GetById("li.si"));
        }

        [Fact]
        public void FailuresArePagedByUserAndKnownColumns()
        {
            Fail("a", 3);
            Fail("b", 1);
            Fail("c", 2);
            Fail("o'neil", 0);
            int count;

            // The sort name is trimmed and matched regardless of case. Deadline descending gives a
            // (3) and c (2) on the first page of two.
            var page = fails.GetAll(null, " deadline ", false, 1, 2, out count);
            Assert.Equal(4, count);
            Assert.Equal(new[] { "a", "c" }, page.Select(f => f.UserID));
            // Sort text that is more than a column name does not fail the query. In descending
            // order, a is the fourth of four and sits alone on page 2.
            page = fails.GetAll("", "Deadline; DROP TABLE TSM_SMSVerifyCodeFail", false, 2, 3, out count);
            Assert.Equal(new[] { "a" }, page.Select(f => f.UserID));

            // A user filter containing an apostrophe matches exactly that user.
            page = fails.GetAll("o'neil", "Id", true, 1, 10, out count);
            Assert.Equal((1, 0), (count, page.Single().Deadline));
        }
    }

    public class UserBlockTests : IClassFixture<TestDatabase>
    {
        readonly UserBlockProvider blocks = UserBlockProvider.Instance;

        public UserBlockTests(TestDatabase database)
        {
            database.Execute("DELETE FROM TF_UserBlock");
        }

        [Fact]
        public void UsersAreBlockedListedAndUnblocked()
        {
            blocks.Update(new UserBlock { UserID = "zhang.san" });
            // Update2 returns 1 for the block and 1 again for the repeat.
            Assert.Equal(1, blocks.Update2(new UserBlock { UserID = "li.si" }));
            Assert.Equal(1, blocks.Update2(new UserBlock { UserID = "li.si" }));
            // Blocking an already blocked user again still leaves one row, as GetAll shows.
            blocks.Update(new UserBlock { UserID = "zhang.san" });

            Assert.Equal("li.si", blocks.GetById("li.si").UserID);
            // An unknown user reads back as null.
            Assert.Null(blocks.GetById("wang.wu"));
            Assert.Equal(new[] { "li.si", "zhang.san" }, blocks.GetAll().Select(b => b.UserID).OrderBy(u => u));

            blocks.Delete(new UserBlock { UserID = "zhang.san" });
            Assert.Equal(1, blocks.Delete("li.si"));
            // Delete by ID returns the number of rows removed: 1, then 0.
            Assert.Equal(0, blocks.Delete("li.si"));
            Assert.Empty(blocks.GetAll());
        }

        [Fact]
        public void BlockedUsersArePaged()
        {
            foreach (string user in new[] { "b", "o'neil", "a", "c" })
                blocks.Update(new UserBlock { UserID = user });
            int count;

            // UserID descending puts o'neil first, since o sorts after c, and leaves a for page 2.
            var page = blocks.GetAll(null, "UserID", false, 1, 3, out count);
            Assert.Equal(4, count);
            Assert.Equal(new[] { "o'neil", "c", "b" }, page.Select(b => b.UserID));
            // An empty sort in ascending order puts o'neil fourth, the same order as UserID
            // ascending.
            page = blocks.GetAll(null, "", true, 2, 3, out count);
            Assert.Equal(new[] { "o'neil" }, page.Select(b => b.UserID));
            // The result matches plain UserID ascending, so neither the DESC nor the trailing text
            // takes effect.
            page = blocks.GetAll(null, "UserID DESC, 1/0", true, 1, 1, out count);
            Assert.Equal(new[] { "a" }, page.Select(b => b.UserID));

            page = blocks.GetAll("o'neil", "UserID", true, 1, 10, out count);
            Assert.Equal((1, "o'neil"), (count, page.Single().UserID));
        }
    }
}
