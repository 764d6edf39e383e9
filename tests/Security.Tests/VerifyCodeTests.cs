/*
 * Tests VerifyCodeProvider's storage of verification codes against the shared TestDatabase
 * fixture, checking issue, replacement, lookup, error counting, expiry and paging. Each test goes
 * through the Send helper, which always writes through Update, and then reads back with the
 * provider's Get, GetById and GetAll overloads. xUnit builds a new class instance per test, so the
 * constructor empties TF_VerifyCodes before each one and rows never leak between tests.
 */
using System;
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class VerifyCodeTests : IClassFixture<TestDatabase>
    {
        readonly VerifyCodeProvider codes = VerifyCodeProvider.Instance;
        readonly TestDatabase database;

        public VerifyCodeTests(TestDatabase database)
        {
            this.database = database;
            database.Execute("DELETE FROM TF_VerifyCodes");
        }

        /// <summary>
        /// The CreateTime and ExpireTime passed here are placeholders; the expiry test expects the
        /// provider to set both from the server clock.
        /// </summary>
        void Send(int bizCode, string userID, string code)
        {
            codes.Update(new VerifyCodeInfo { BizCode = bizCode, UserID = userID, SerialNo = "S" + code, VerifyCode = code,
                CreateTime = DateTime.Now, ExpireTime = DateTime.Now });
        }

        [Fact]
        public void ACodeIsIssuedReplacedReadAndDeleted()
        {
            Send(1, "zhang.san", "0123");
            Send(2, "zhang.san", "4567");
            VerifyCodeInfo first = codes.Get(1, "zhang.san");
            Assert.Equal(("0123", "S0123", 0), (first.VerifyCode, first.SerialNo, first.ErrorCount));

            // A second Send for the same BizCode and UserID is expected to overwrite the row in
            // place, so the old Id now yields "8901" and the total stays at 2.
            Send(1, "zhang.san", "8901");
            VerifyCodeInfo replaced = codes.GetById(first.Id);
            Assert.Equal("8901", replaced.VerifyCode);
            Assert.Equal("4567", codes.GetById(codes.Get(2, "zhang.san").Id.ToString()).VerifyCode);
            Assert.Equal(2, codes.GetAll().Count);

            // Only BizCode and UserID are filled in, so the delete is keyed on that pair alone.
            codes.Delete(new VerifyCodeInfo { BizCode = 1, UserID = "zhang.san" });
            Assert.Null(codes.Get(1, "zhang.san"));
            Assert.Single(codes.GetAll());
        }

        [Fact]
        public void ACodeExpiresTheSetMinutesAfterTheServerTime()
        {
            try
            {
                // The setting is read in minutes: with "12", ExpireTime must be exactly CreateTime
                // plus 12 minutes. The finally block puts "5" back so later tests see that value.
                AppSettings.Set("SMS_ExpireTimeOut", "12");
                DateTime before = codes.GetCurrent();
                Send(1, "li.si", "1111");
                VerifyCodeInfo code = codes.Get(1, "li.si");
                // The one-second margins allow for clock ticks between the two GetCurrent calls.
                Assert.InRange(code.CreateTime, before.AddSeconds(-1), codes.GetCurrent().AddSeconds(1));
                Assert.Equal(TimeSpan.FromMinutes(12), code.ExpireTime - code.CreateTime);
            }
            finally
            {
                AppSettings.Set("SMS_ExpireTimeOut", "5");
            }
        }

        [Fact]
        public void TheErrorCountRunsPerDay()
        {
            Send(1, "li.si", "1111");
            codes.AddErrorCount(1, "li.si");
            codes.AddErrorCount(1, "li.si");
            codes.AddErrorCount(1, "nobody");
            Send(1, "li.si", "2222");
            // Re-sending on the same day keeps the two errors already counted. The increment for
            // "nobody" creates no row.
            Assert.Equal(2, codes.Get(1, "li.si").ErrorCount);
            Assert.Null(codes.Get(1, "nobody"));

            // Moving CreateTime back one day makes the next Send reset ErrorCount to 0.
            database.Execute("UPDATE TF_VerifyCodes SET CreateTime = DATEADD(day, -1, GETDATE())");
            Send(1, "li.si", "3333");
            Assert.Equal(0, codes.Get(1, "li.si").ErrorCount);

            // The return value is the number of rows changed: 1 for an existing code, 0 for a
            // missing one.
            Assert.Equal(1, codes.UpDateErrorCount(1, "li.si", 7));
            Assert.Equal(0, codes.UpDateErrorCount(1, "nobody", 7));
            Assert.Equal(7, codes.Get(1, "li.si").ErrorCount);
        }

        [Fact]
        public void DeleteCountsTheCodesItRemoves()
        {
            Send(3, "wang.wu", "1234");
            Assert.Equal(1, codes.Delete(3, "wang.wu"));
            Assert.Equal(0, codes.Delete(3, "wang.wu"));
        }

        [Fact]
        public void ACodeIsFoundByItsCreationDay()
        {
            Send(1, "li.si", "1111");
            DateTime now = codes.GetCurrent();
            Assert.Equal("1111", codes.Get(1, "li.si", now.Date).VerifyCode);
            // One second before today's midnight falls on the previous day, so no code matches.
            Assert.Null(codes.Get(1, "li.si", now.Date.AddSeconds(-1)));
        }

        [Fact]
        public void CodesArePagedFilteredAndSortedByKnownColumnsOnly()
        {
            foreach (string user in new[] { "c", "a", "b" })
                Send(1, user, "1" + user);
            Send(2, "a", "2a");
            codes.AddErrorCount(2, "a");
            int count;

            // With "userid" and false, page 1 of size 2 comes back as "c","b". The count of 3
            // covers every BizCode 1 row, not only this page.
            var page = codes.GetAll(null, 1, -1, "userid", false, 1, 2, out count);
            Assert.Equal(3, count);
            Assert.Equal(new[] { "c", "b" }, page.Select(c => c.UserID));
            // The whole string is not accepted as a sort column, so the table survives and page 2
            // still holds one row.
            page = codes.GetAll(null, 1, -1, "UserID desc; DROP TABLE TF_VerifyCodes", false, 2, 2, out count);
            Assert.Equal(new[] { "c" }, page.Select(c => c.UserID));

            page = codes.GetAll("a", -1, -1, "Id", true, 1, 10, out count);
            Assert.Equal((2, "1a"), (count, page[0].VerifyCode));
            // The third number 1 keeps only the "2a" code, whose error count was raised above.
            page = codes.GetAll(null, -1, 1, "Id", true, 1, 10, out count);
            Assert.Equal((1, "2a"), (count, page.Single().VerifyCode));
        }
    }
}
