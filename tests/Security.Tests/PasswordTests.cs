/*
 * Exercises the user provider's password and account-state methods on the shared test database. A
 * reset needs no old password, and a change succeeds only when the last argument matches the
 * stored password. The status and password-date updates return the number of rows changed, so an
 * unknown user gives 0. The must-change flag moves PwdLastSet and PwdExpires to fixed limits. A
 * password may be reset only by an administrator of one of the user's organisations.
 */
using System;
using System.Data.SqlTypes;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    /// <summary>Passwords and account state.</summary>
    public class PasswordTests : IClassFixture<TestDatabase>
    {
        readonly UserProvider users = new UserProvider();
        readonly DateTime set = new DateTime(2024, 3, 1, 8, 30, 0);
        readonly DateTime expires = new DateTime(2024, 6, 1);

        public PasswordTests(TestDatabase db)
        {
            // The constructor runs before every test on a shared database, so the users and org
            // links are seeded only once.
            if (users.GetUser("wang") != null) return;
            users.Add(new User { UserID = "wang" });
            users.Add(new User { UserID = "zhao" });
            // zhao is in org 5 and admin administers org 5; wang is in no org, so only zhao can be
            // reset by admin.
            db.Execute("INSERT INTO TF_UserOrg (UserID, OrgID) VALUES ('zhao', 5); INSERT INTO TSA_AuthUserOrgs (UserID, OrgID) VALUES ('admin', 5)");
        }

        [Fact]
        public void PasswordsAreResetAndChangedOnlyWithTheOldOne()
        {
            Assert.True(users.ResetPassword("wang", set, expires, "p1"));
            Assert.True(users.ResetPassword("wang", set, expires, "p2", "p2-second"));
            // The old password does not match, so the change is refused and the password stays p2.
            Assert.False(users.ModifyPassword("wang", set, expires, "p3", "wrong"));
            Assert.Equal("p2", users.GetUser("wang").Pwd);

            Assert.True(users.ModifyPassword("wang", set.AddDays(1), expires.AddDays(1), "p3", "p2"));
            // The overload with an extra argument still takes the old password last.
            Assert.True(users.ModifyPassword("wang", set.AddDays(2), expires.AddDays(2), "p4", "p4-second", "p3"));
            User user = users.GetUser("wang");
            Assert.Equal("p4", user.Pwd);
            Assert.Equal(set.AddDays(2), user.PwdLastSet);
            Assert.Equal(expires.AddDays(2), user.PwdExpires);
            // A reset for an unknown user reports false.
            Assert.False(users.ResetPassword("nobody", set, expires, "p1"));
        }

        [Fact]
        public void AccountStateIsUpdated()
        {
            // Status updates return the number of rows changed: 1 here and 0 for an unknown user.
            Assert.Equal(1, users.UpDateUserStatus("zhao", 514));
            Assert.Equal(514, users.GetUser("zhao").UserAccountControl);

            Assert.Equal(1, users.UpDateUserStatus("zhao", set, 512, expires));
            Assert.Equal(1, users.UpDateUserStatus(new User { UserID = "zhao", PwdLastSet = set, UserAccountControl = 66048, PwdExpires = expires }));
            Assert.Equal(66048, users.GetUser("zhao").UserAccountControl);

            Assert.Equal(1, users.UpDateUserPwdExpires("zhao", 512, expires.AddYears(1)));
            Assert.Equal(expires.AddYears(1), users.GetUser("zhao").PwdExpires);
            Assert.Equal(1, users.UpDateUserPwdLastSet("zhao", 512, set.AddHours(1)));
            Assert.Equal(set.AddHours(1), users.GetUser("zhao").PwdLastSet);

            // Must change at next logon: the last set time goes back to the minimum and the password never expires.
            Assert.Equal(1, users.UpDateUserMustChangePasswordOnNextLogon("zhao", true, 512));
            User user = users.GetUser("zhao");
            Assert.Equal(SqlDateTime.MinValue.Value, user.PwdLastSet);
            // Only the date part of PwdExpires is compared.
            Assert.Equal(SqlDateTime.MaxValue.Value.Date, user.PwdExpires.Date);
            users.UpDateUserMustChangePasswordOnNextLogon("zhao", false, 512);
            // Clearing the flag sets PwdLastSet back to the current time.
            Assert.True(users.GetUser("zhao").PwdLastSet > DateTime.Now.AddMinutes(-1));
            Assert.Equal(0, users.UpDateUserStatus("nobody", 512));
        }

        [Fact]
        public void OnlyAnAdministratorOfTheUsersOrganisationMayResetItsPassword()
        {
            Assert.True(users.isValidForResetPwd("admin", "zhao"));
            Assert.False(users.isValidForResetPwd("admin", "wang"));
            // zhao is not an administrator of any org, so it may not reset even its own password.
            Assert.False(users.isValidForResetPwd("zhao", "zhao"));
        }
    }
}
