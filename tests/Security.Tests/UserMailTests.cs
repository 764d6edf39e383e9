/*
 * Tests UserMailProvider, which binds mailboxes to users. It reads them joined with TF_User for
 * the name and RTXNo, and with TF_MailServer for domain, server type and display names. The
 * constructor runs before each test: it empties the mailbox and user tables, seeds the two mail
 * servers only when none exist, and re-adds zhang.san and li.si. Lookups by user alone find the
 * main mailbox. Lookups by user and email need the user row, while GetFromUserMail works from the
 * mailbox table alone.
 */
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class UserMailTests : IClassFixture<TestDatabase>
    {
        readonly UserMailProvider mails = UserMailProvider.Instance;

        public UserMailTests(TestDatabase database)
        {
            // The tests treat MailServerId 1 as the corp server and 2 as the home server. The IF
            // keeps the servers from being inserted again for later tests.
            database.Execute(@"DELETE FROM TF_UserMail; DELETE FROM TF_User;
IF NOT EXISTS (SELECT * FROM TF_MailServer) BEGIN
INSERT INTO TF_MailServer (ServerType, Domain, WebLoginUrl, DisplayNameCN, DisplayNameEN, ManageName, Description)
VALUES (1, 'corp.example.com', 'https://mail.corp.example.com', N'公司邮箱', 'Company mail', 'admin', 'main server');
INSERT INTO TF_MailServer (ServerType, Domain, DisplayNameEN) VALUES (2, 'home.example.com', 'Home mail'); END");
            var users = new UserProvider();
            users.Add(new User { UserID = "zhang.san", UserName = "Zhang San", RTXNo = "1001" });
            users.Add(new User { UserID = "li.si", UserName = "Li Si" });
        }

        /// <summary>
        /// By default this makes a non-main mailbox on server 1 with PinTag 0.
        /// </summary>
        static UserMailInfo Mail(string userID, string email, bool main = false, int server = 1, int pin = 0) =>
            new UserMailInfo { UserID = userID, Email = email, IsMainMail = main, MailServerId = server, PinTag = pin };

        [Fact]
        public void MailboxesAreBoundReadAndUnbound()
        {
            mails.Add(Mail("zhang.san", "zs@corp.example.com", main: true));
            mails.Add(Mail("zhang.san", "zs@home.example.com", server: 2));

            // Returns the main mailbox, with the user's name and RTXNo and server 1's domain and
            // display names.
            UserMailInfo main = mails.GetById("zhang.san");
            Assert.Equal(("zs@corp.example.com", "Zhang San", "1001"), (main.Email, main.EmployeeName, main.RTXNo));
            Assert.Equal(("corp.example.com", "公司邮箱", "Company mail"), (main.Domain, main.EmailDisplayNameCN, main.EmailDisplayNameEN));
            UserMailInfo home = mails.GetById("zhang.san", "zs@home.example.com");
            // ServerType and Domain come from server 2 through MailServerId.
            Assert.Equal((false, 2, "home.example.com"), (home.IsMainMail, home.ServerType, home.Domain));

            var all = mails.GetAll();
            // li.si is listed even though no mailbox was added for li.si in this test, so users
            // without a mailbox appear too.
            Assert.Equal(new[] { "li.si", "zhang.san", "zhang.san" }, all.Select(m => m.UserID).OrderBy(u => u));
            UserMailInfo listed = all.Single(m => m.Email == "zs@corp.example.com");
            Assert.Equal(("公司邮箱", "Company mail"), (listed.EmailDisplayNameCN, listed.EmailDisplayNameEN));
            Assert.Equal(new[] { "corp.example.com", "home.example.com" }, mails.GetAllMailServer().Select(s => s.Domain));

            // Deletes one binding by user and email, returning 1, then 0 once it is gone.
            Assert.Equal(1, mails.Delete("zhang.san", "zs@home.example.com"));
            Assert.Equal(0, mails.Delete("zhang.san", "zs@home.example.com"));
            Assert.NotNull(mails.GetById("zhang.san"));
            mails.Add(Mail("zhang.san", "zs2@corp.example.com"));
            // Deleting with only UserID removes all of that user's bindings.
            mails.Delete(new UserMailInfo { UserID = "zhang.san" });
            Assert.Null(mails.GetById("zhang.san", "zs2@corp.example.com"));
            Assert.Null(mails.GetById("zhang.san"));
        }

        [Fact]
        public void UpdateRewritesAllOfAUsersMailboxesAndUpdateUserMailOnlyTheMatchingOne()
        {
            // li.si has no binding yet, and this Update stores one, as the two rows below show.
            mails.Update(Mail("li.si", "ls@corp.example.com"));
            mails.Add(Mail("li.si", "ls@home.example.com", server: 2));
            // Update rewrites every binding of the user with this email, main flag, server and
            // pin, which leaves two identical rows.
            mails.Update(Mail("li.si", "li.si@corp.example.com", main: true, pin: 3));
            var rows = mails.GetAll().Where(m => m.UserID == "li.si").Select(m => (m.Email, m.IsMainMail, m.MailServerId, m.PinTag));
            Assert.Equal(new[] { ("li.si@corp.example.com", true, 1, 3), ("li.si@corp.example.com", true, 1, 3) }, rows);

            mails.Delete(new UserMailInfo { UserID = "li.si" });
            // UpdateUserMail matches by user and email. The first two calls add a and b, and the
            // third changes only b, so a keeps server 1 and pin 0.
            Assert.Equal(1, mails.UpdateUserMail(Mail("li.si", "a@corp.example.com", main: true)));
            Assert.Equal(1, mails.UpdateUserMail(Mail("li.si", "b@corp.example.com")));
            Assert.Equal(1, mails.UpdateUserMail(Mail("li.si", "b@corp.example.com", server: 2, pin: 7)));

            UserMailInfo a = mails.GetById("li.si", "a@corp.example.com"), b = mails.GetById("li.si", "b@corp.example.com");
            Assert.Equal(((1, 0), (2, 7)), ((a.MailServerId, a.PinTag), (b.MailServerId, b.PinTag)));
        }

        [Fact]
        public void ABindingWithoutAUserIsFoundOnlyFromTheMailTable()
        {
            mails.Add(Mail("gone", "gone@corp.example.com", main: true));
            mails.Add(Mail("li.si", "ls@home.example.com", server: 2));

            // gone has no TF_User row. GetFromUserMail still finds the binding, with EmployeeName
            // null and the domain taken from the server.
            UserMailInfo found = mails.GetFromUserMail("gone", "gone@corp.example.com");
            Assert.Equal(("gone", null, "corp.example.com"), (found.UserID, found.EmployeeName, found.Domain));
            // GetById needs the user row, so it misses gone.
            Assert.Null(mails.GetById("gone", "gone@corp.example.com"));
            // li.si's only binding is not main, so the lookup by user alone finds nothing.
            Assert.Null(mails.GetById("li.si"));
            Assert.Equal("Li Si", mails.GetFromUserMail("li.si", "ls@home.example.com").EmployeeName);
        }

        [Fact]
        public void BindingsArePagedAndFiltered()
        {
            mails.Add(Mail("zhang.san", "zs@corp.example.com", main: true));
            mails.Add(Mail("zhang.san", "o'zs@home.example.com", server: 2));
            mails.Add(Mail("li.si", "ls@corp.example.com", main: true));
            int count;

            // Server 0 applies no server filter. Email descending gives zs@corp, then o'zs@home,
            // then ls@corp on page 2.
            var page = mails.GetAll(null, null, 0, "email", false, 1, 2, out count);
            Assert.Equal(3, count);
            Assert.Equal(new[] { "zs@corp.example.com", "o'zs@home.example.com" }, page.Select(m => m.Email));
            // UserName sorts by the user's name. Ascending order gives Li Si and then two Zhang
            // San rows, so page 2 of size 2 holds a Zhang San row.
            page = mails.GetAll(null, null, 0, "UserName", true, 2, 2, out count);
            Assert.Equal(new[] { "Zhang San" }, page.Select(m => m.EmployeeName).Distinct());
            // With no sort column, li.si's row comes first.
            Assert.Equal("li.si", mails.GetAll(null, null, 0, null, true, 1, 1, out count).Single().UserID);

            // The server 1 filter keeps the two corp bindings.
            page = mails.GetAll(null, null, 1, "MailServerId", true, 1, 10, out count);
            Assert.Equal(2, count);
            Assert.Equal("Company mail", page[0].EmailDisplayNameEN);
            // User and email filters together, one containing an apostrophe, find exactly that
            // binding. The sort text names no column and does not stop the query.
            page = mails.GetAll("zhang.san", "o'zs@home.example.com", 0, "x;--", true, 1, 10, out count);
            Assert.Equal((1, 2), (count, page.Single().MailServerId));
        }
    }
}
