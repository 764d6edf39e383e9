/*
 * Tests UserProvider's paged user searches and DataSet lists over users joined to organisations,
 * positions, groups and system access. The constructor seeds one fixture database with five users,
 * Head (1) and its child Sales (2), a position for u2, admin's right over Sales, u3 in group 7 and
 * u2's OA access. Searches given an administrator's ID see only users of the organisations that
 * administrator holds.
 */
using System.Data;
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    /// <summary>User search pages and user lists as DataSets.</summary>
    public class UserSearchTests : IClassFixture<TestDatabase>
    {
        readonly UserProvider users = new UserProvider();

        public UserSearchTests(TestDatabase db)
        {
            // xUnit runs the constructor for each test, but the class shares one database, so
            // seeding happens only while the database has no users.
            if (users.GetAll().Count > 0) return;
            foreach (string id in new[] { "u1", "u2", "u3", "u4" })
                users.Add(new User { UserID = id, UserName = id == "u4" ? "Twin" : "User " + id, Email = id + "@example.com" });
            users.Add(new User { UserID = "u5", UserName = "Twin" });
            db.Execute(@"INSERT INTO TF_Organization (OrgID, OrgName, ParentOrgID, FullPath, FullID) VALUES (1, N'Head', 0, N'Head-', N'1-');
INSERT INTO TF_Organization (OrgID, OrgName, ParentOrgID, FullPath, FullID) VALUES (2, N'Sales', 1, N'Head-Sales-', N'1-2-');
INSERT INTO TF_UserOrg (UserID, OrgID) VALUES ('u1', 1), ('u2', 2), ('u3', 2), ('u4', 2), ('u5', 1);
INSERT INTO TF_Position (PositionID, PositionName) VALUES (10, N'Manager');
INSERT INTO TF_UserPosition (UserID, PositionID) VALUES ('u2', 10);
INSERT INTO TSA_AuthUserOrgs (UserID, OrgID) VALUES ('admin', 2);
INSERT INTO TF_UserGroup (UserID, GroupID) VALUES ('u3', 7);
INSERT INTO TS_AuthInfo (SystemCode, UserID, Enable) VALUES ('OA', 'u2', 1);");
        }

        [Fact]
        public void UserPagesComeFromEachSearch()
        {
            int count;
            // Null filters match all five users. Page 2 of size 2 holds u3 and u4, with the
            // organisation name joined in.
            var page = users.GetUsersByIDAndName(null, null, 2, 2, out count);
            Assert.Equal(5, count);
            Assert.Equal(new[] { "u3", "u4" }, page.Select(u => u.UserID));
            Assert.Equal("Sales", page[0].OrgName);

            // Both filters must match, and the position name comes from TF_UserPosition.
            var one = users.GetUsersByIDAndName("u2", "User u2", 1, 10, out count);
            Assert.Equal(1, count);
            Assert.Equal("Manager", one.Single().PositionName);

            // Two users are named Twin, and page 1 of size 1 holds u4.
            var twins = users.GetUsersByIDAndName2(null, "Twin", 1, 1, out count);
            Assert.Equal(2, count);
            Assert.Equal("u4", twins.Single().UserID);

            // The condition is raw SQL on the TUser alias and matches u1 to u3. The numbers 2 and
            // 3 return the second and third of those matches.
            var bySql = users.GetUsersPageBySqlWhere("TUser.UserName LIKE N'user%'", 2, 3, out count);
            Assert.Equal(3, count);
            Assert.Equal(new[] { "u2", "u3" }, bySql.Select(u => u.UserID));
            Assert.Equal("u2@example.com", bySql[0].Email);
        }

        [Fact]
        public void AuthUserSearchesSeeOnlyTheOrganisationsTheyAdminister()
        {
            int count;
            // admin administers only Sales, so of the two Twins only u4 counts.
            var page = users.GetUsersByIDAndName(null, "Twin", "admin", 1, 10, out count);
            Assert.Equal(1, count);
            Assert.Equal("u4", page.Single().UserID);

            // Empty strings act as no filter, so admin sees u2, u3 and u4.
            var page2 = users.GetUsersByIDAndName2("", "", "admin", 1, 2, out count);
            Assert.Equal(3, count);
            Assert.Equal(new[] { "u2", "u3" }, page2.Select(u => u.UserID));

            // A user who administers nothing finds no users.
            users.GetUsersByIDAndName2("u1", null, "nobody", 1, 10, out count);
            Assert.Equal(0, count);
        }

        [Fact]
        public void UserListsComeBackAsDataSets()
        {
            // InGroup marks whether each user of org 2 is in group 7, and only u3 is.
            DataTable orgUsers = users.GetUserListByOrgID("OrgID = 2", 7).Tables[0];
            Assert.Equal(new[] { "u2", "u3", "u4" }, orgUsers.Rows.Cast<DataRow>().Select(r => (string)r["UserID"]));
            Assert.Equal(new[] { false, true, false }, orgUsers.Rows.Cast<DataRow>().Select(r => (bool)r["InGroup"]));

            // The two organisations together give all five users, and SystemCode comes from u2's
            // OA access row.
            DataTable systemUsers = users.QuerySystemUserListByOrgID("OA", "1,2").Tables[0];
            Assert.Equal(5, systemUsers.Rows.Count);
            Assert.Equal("OA", systemUsers.Select("UserID = 'u2'")[0]["SystemCode"]);

            // The stored procedure named in the second argument runs with the condition. Both
            // Twins come back, with u5 first.
            DataTable byProcedure = users.GetListByProcedure("UserName = 'Twin'", "GetUserOrgList").Tables[0];
            Assert.Equal(new[] { "u5", "u4" }, byProcedure.Rows.Cast<DataRow>().Select(r => (string)r["UserID"]));
        }
    }
}
