/*
 * Tests the grant queries and updates of AuthInfoProvider against a database from the TestDatabase
 * class fixture. Each test writes users, systems, grants or raw rows (through db.Execute), then
 * checks what the provider's queries return. The tests cover adding, updating, counting and
 * deleting grants; how a user's reachable systems combine grants on his organization, group and
 * position with his own grants; setting a user's own allow or deny; and paging a system's
 * authorization objects. xUnit gives every test in this class the same fixture instance but a new
 * class instance, so the three providers are new for each test.
 */
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class AuthInfoTests : IClassFixture<TestDatabase>
    {
        readonly TestDatabase db;
        readonly AuthInfoProvider grants = new AuthInfoProvider();
        readonly UserProvider users = new UserProvider();

        public AuthInfoTests(TestDatabase db)
        {
            this.db = db;
        }

        [Fact]
        public void GrantsAreAddedUpdatedCountedAndDeleted()
        {
            users.Add(new User { UserID = "wang.wu", UserName = "Wang Wu" });
            grants.Add(new AuthInfo { SystemCode = "OA", UserID = "wang.wu", Enable = true });
            // This grant leaves UserID, GroupID and PositionID unset; the asserts below expect
            // these to read back as an empty UserID and as 0.
            grants.Add(new AuthInfo { SystemCode = "OA", OrgID = 5, Enable = true });
            grants.Add(new AuthInfo { SystemCode = "HR", GroupID = 2, PositionID = 3 });

            // Ordering by OrgID puts the user grant (OrgID 0) before the org-5 grant, so each
            // expected pair lists wang.wu's row first.
            var oa = grants.GetAll().Where(g => g.SystemCode == "OA").OrderBy(g => g.OrgID).ToList();
            Assert.Equal(new long?[] { 0, 5 }, oa.Select(g => g.OrgID));
            Assert.Equal(new[] { "wang.wu", "" }, oa.Select(g => g.UserID));
            Assert.All(oa, g => Assert.True(g.Enable && g.GroupID == 0 && g.PositionID == 0));
            // Only the user-level OA row carries wang.wu, so the count is 1; HR has no row for
            // him, so its count is 0.
            Assert.Equal(1, grants.GetCountBySystemAndID("wang.wu", "OA"));
            Assert.Equal(0, grants.GetCountBySystemAndID("wang.wu", "HR"));
            Assert.True(grants.ExistUser("wang.wu"));
            Assert.False(grants.ExistUser("nobody"));

            // The Update carries SystemCode OA and OrgID 5; the assert expects only the org-5 row
            // to turn disabled, while wang.wu's OA row stays enabled.
            grants.Update(new AuthInfo { SystemCode = "OA", OrgID = 5, Enable = false });
            oa = grants.GetAll().Where(g => g.SystemCode == "OA").OrderBy(g => g.OrgID).ToList();
            Assert.Equal(new[] { ("wang.wu", true), ("", false) }, oa.Select(g => (g.UserID, g.Enable)));
            // A delete carrying only SystemCode OA is expected to remove both OA rows, which
            // leaves the HR row as the single match.
            grants.Delete(new AuthInfo { SystemCode = "OA" });
            AuthInfo hr = grants.GetAll().Single(g => g.SystemCode == "HR" || g.SystemCode == "OA");
            Assert.Equal(2, hr.GroupID);
            Assert.Equal(3, hr.PositionID);
            // The HR grant was added without Enable, so it reads back false.
            Assert.False(hr.Enable);
        }

        [Fact]
        public void AUsersSystemsAreTheInheritedOnesChangedByHisOwnGrants()
        {
            ConnectedSystemProvider systems = new ConnectedSystemProvider();
            // OrderIndex takes the letter's character code, so A to D get rising values.
            foreach (string code in new[] { "A", "B", "C", "D" })
                systems.Add(new ConnectedSystem { SystemCode = code, SystemEnName = "System " + code, OrderIndex = code[0] });
            users.Add(new User { UserID = "li.si", UserName = "Li Si" });
            // These rows make li.si a member of org 10, position 20 and group 30, so the grants
            // below reach him through membership.
            db.Execute(@"INSERT INTO TF_Organization (OrgID, OrgName, ParentOrgID) VALUES (10, N'Sales', 0);
                INSERT INTO TF_UserOrg (UserID, OrgID) VALUES (N'li.si', 10);
                INSERT INTO TF_Position (PositionID, PositionName) VALUES (20, N'Clerk');
                INSERT INTO TF_UserPosition (UserID, PositionID) VALUES (N'li.si', 20);
                INSERT INTO TF_Group (GroupID, GroupName) VALUES (30, N'Team');
                INSERT INTO TF_UserGroup (UserID, GroupID) VALUES (N'li.si', 30);");
            grants.Add(new AuthInfo { SystemCode = "A", OrgID = 10, Enable = true });
            grants.Add(new AuthInfo { SystemCode = "A", GroupID = 30, Enable = true });
            grants.Add(new AuthInfo { SystemCode = "B", PositionID = 20, Enable = true });
            // li.si's own disabled row for A is expected to outweigh the enabled org and group
            // grants on A: the assert below leaves A out and keeps B (via the position) and C (via
            // his own grant).
            grants.Add(new AuthInfo { SystemCode = "A", UserID = "li.si", Enable = false });
            grants.Add(new AuthInfo { SystemCode = "C", UserID = "li.si", Enable = true });

            var reachable = grants.GetUserOrgGroupPositinSystemCodeByID("li.si");
            Assert.Equal(new[] { "B", "C" }, reachable.Keys.OrderBy(k => k));
            Assert.Equal("System C", reachable["C"].SystemEnName);
            // D has no grant at all, and B is granted only through the position.
            Assert.Equal(new[] { "B", "D" }, grants.GetUserNotSystemCodeByID("li.si").Select(s => s.SystemCode));

            // A still lists the org and the group that grant it, though li.si's own row denies it;
            // Positions is empty because the position grant is for B.
            ConnectedSystem a = grants.GetOrgGroupPositinSystemCodeByUserID("A", "li.si");
            Assert.Equal("System A", a.SystemEnName);
            Assert.Equal(new[] { "Sales" }, a.Orgs.Select(o => o.OrgName));
            Assert.Equal(new[] { "Team" }, a.Groups.Select(g => g.GroupName));
            Assert.Empty(a.Positions);
            Assert.Equal("Clerk", grants.GetOrgGroupPositinSystemCodeByUserID("B", "li.si").Positions.Single().PositionName);
            // C is granted only by li.si's own row, with no org, group or position route, and the
            // call is expected to give null.
            Assert.Null(grants.GetOrgGroupPositinSystemCodeByUserID("C", "li.si"));

            // The third argument is matched against the Enable flag of the user's own row: A's row
            // is disabled, so false finds li.si and true gives null; C's row is enabled, so true
            // finds him.
            Assert.Equal("Li Si", grants.GetSystemCodeByUserID("A", "li.si", false).Users.Single().UserName);
            Assert.Null(grants.GetSystemCodeByUserID("A", "li.si", true));
            Assert.Equal("li.si", grants.GetSystemCodeByUserID("C", "li.si", true).Users.Single().UserID);
        }

        [Fact]
        public void AUsersOwnGrantIsSetAllowedAndDenied()
        {
            // No row exists for zhao.liu yet; the first call creates one, and the second is
            // expected to change its Enable rather than add a row, as the count of 1 shows.
            grants.UpdateConnectedSystemUser("zhao.liu", "MAIL", false);
            Assert.NotNull(grants.GetSystemCodeByUserID("MAIL", "zhao.liu", false));
            grants.UpdateConnectedSystemUser("zhao.liu", "MAIL", true);
            Assert.NotNull(grants.GetSystemCodeByUserID("MAIL", "zhao.liu", true));
            Assert.Equal(1, grants.GetCountBySystemAndID("zhao.liu", "MAIL"));

            // Allowing and then denying WEB flips the same row, so afterwards it matches false and
            // the count stays 1.
            grants.AllowAccessSystemCode("zhao.liu", "WEB");
            Assert.NotNull(grants.GetSystemCodeByUserID("WEB", "zhao.liu", true));
            grants.NoAccessSystemCode("zhao.liu", "WEB");
            Assert.Null(grants.GetSystemCodeByUserID("WEB", "zhao.liu", true));
            Assert.NotNull(grants.GetSystemCodeByUserID("WEB", "zhao.liu", false));
            Assert.Equal(1, grants.GetCountBySystemAndID("zhao.liu", "WEB"));
        }

        [Fact]
        public void ADenialIsRecordedWithoutAnEarlierGrant()
        {
            // A denial with no earlier row still creates a disabled row for sun.qi.
            grants.NoAccessSystemCode("sun.qi", "WEB");
            // Allowing for an empty user ID is expected to leave a count of 0 for that ID.
            grants.AllowAccessSystemCode("", "WEB");
            Assert.NotNull(grants.GetSystemCodeByUserID("WEB", "sun.qi", false));
            Assert.Equal(0, grants.GetCountBySystemAndID("", "WEB"));
        }

        [Fact]
        public void SystemObjectsArePagedWithOneTrailingDashRemoved()
        {
            // Three ERP rows and one CRM row; the trailing dashes in FullPath and FullID are what
            // the query trims.
            db.Execute(@"INSERT INTO TS_AuthorizationObject (SystemCode, ObjectID, ObjectName, ObjectType, FullPath, FullID) VALUES
                (N'ERP', N'M1', N'Menu', N'Menu', N'Root-Menu-', N'1-2-'),
                (N'ERP', N'F1', N'Print', N'Function', N'Root-Menu-Print--', N'1-2-3--'),
                (N'ERP', N'R', N'Root', N'Menu', N'Root-', N'1-'),
                (N'CRM', N'X', N'Other', N'Menu', N'Other-', N'9-')");

            // The second and third arguments act as first and last row numbers (1-based,
            // inclusive): (1, 2) gives rows 1 and 2, and (3, 3) below gives row 3 only. The
            // expected order R, M1, F1 matches FullID 1-, 1-2-, 1-2-3--.
            var page = grants.QuerySystemObjectBySystemCode("ERP", 1, 2);
            Assert.Equal(new[] { "R", "M1" }, page.Select(o => o.ObjectID));
            Assert.Equal(new[] { "Root", "Root-Menu" }, page.Select(o => o.FullPath));
            Assert.Equal(new[] { "1", "1-2" }, page.Select(o => o.FullID));
            AuthorizationObject last = grants.QuerySystemObjectBySystemCode("ERP", 3, 3).Single();
            // Only one trailing dash is removed: "Root-Menu-Print--" becomes "Root-Menu-Print-".
            Assert.Equal("Root-Menu-Print-", last.FullPath);
            Assert.Equal("1-2-3-", last.FullID);
            // The count covers the ERP rows only, so the CRM row is left out.
            Assert.Equal(3, grants.GetSystemObjectCountBySystemCode("ERP"));
        }
    }
}
