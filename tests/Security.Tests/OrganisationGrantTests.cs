/*
 * Exercises access grants on the shared test database. Grants can go to one organisation, a whole
 * branch, a position, a group or a single user. The tests page and count them by name and show how
 * they combine into a user's effective access. The seed data is an org tree with root 1 Head, its
 * children 2 Sales and 4 Finance, and 3 Sales East under Sales. u1 is in org 2 and groups 30 and
 * 32, u2 is in orgs 3 and 4, and u3 is in org 2 with position 20. The tests show that a user's own
 * grant overrides a position grant. They also show that a grant left on a parent organisation does
 * not reach users of a child. Query methods take first and last row positions.
 */
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class OrganisationGrantTests : IClassFixture<TestDatabase>
    {
        readonly AuthInfoProvider grants = new AuthInfoProvider();

        public OrganisationGrantTests(TestDatabase db)
        {
            // The constructor runs before every test but the database is shared, so the guard
            // seeds the data only once.
            db.Execute(@"IF NOT EXISTS (SELECT 1 FROM TF_Organization)
            BEGIN
                INSERT INTO TF_Organization (OrgID, OrgName, ParentOrgID, FullPath, FullID) VALUES
                    (1, N'Head', 0, N'Head-', N'1-'), (2, N'Sales', 1, N'Head-Sales-', N'1-2-'),
                    (3, N'Sales East', 2, N'Head-Sales-East--', N'1-2-3-'), (4, N'Finance', 1, N'Head-Finance-', N'1-4-');
                INSERT INTO TF_User (UserID, UserName) VALUES (N'u1', N'Zhou Ba'), (N'u2', N'Wu Jiu'), (N'u3', N'Zheng Shi');
                INSERT INTO TF_UserOrg (UserID, OrgID) VALUES (N'u1', 2), (N'u2', 3), (N'u2', 4), (N'u3', 2);
                INSERT INTO TF_Position (PositionID, PositionName) VALUES (20, N'Clerk'), (21, N'Senior Clerk'), (22, N'Manager');
                INSERT INTO TF_UserPosition (UserID, PositionID) VALUES (N'u3', 20);
                INSERT INTO TF_Group (GroupID, GroupName) VALUES (30, N'Team'), (31, N'Team B'), (32, N'Board');
                INSERT INTO TF_UserGroup (UserID, GroupID) VALUES (N'u1', 30), (N'u1', 32);
            END");
        }

        [Fact]
        public void OrganisationGrantsAreSetQueriedAndGiveTheirUsersAccess()
        {
            grants.UpdateConnectedSystemOrg(4, "OA", true);
            // Grants OA to org 1 and every org below it: 1, 2, 3 and 4.
            grants.UpdateConnectedSystemOrgAndChild(1, "OA", true);
            // An explicit user-level denial for u3.
            grants.UpdateConnectedSystemUser("u3", "OA", false);

            // An empty name matches all four granted orgs; "Sales" matches only Sales and Sales
            // East.
            Assert.Equal(4, grants.GetCountConnectedSystemOrgByOrgName("", "OA"));
            Assert.Equal(2, grants.GetCountConnectedSystemOrgByOrgName("Sales", "OA"));
            var sales = grants.QueryConnectedSystemOrgByOrgName("Sales", "OA", 1, 10);
            Assert.Equal(new long[] { 2, 3 }, sales.Select(o => o.OrgID));
            // FullPath comes back with its trailing dashes trimmed and joined to the trimmed
            // FullID by "&". "Head-Sales-East--" and "1-2-3-" become "Head-Sales-East&1-2-3".
            Assert.Equal(new[] { "Head-Sales&1-2", "Head-Sales-East&1-2-3" }, sales.Select(o => o.FullPath));
            // Rows 2 to 3 of the four granted orgs, ordered by ID.
            Assert.Equal(new long[] { 2, 3 }, grants.QueryConnectedSystemOrgByOrgName(null, "OA", 2, 3).Select(o => o.OrgID));

            // The org's ancestors and the org itself, root first. Here FullPath keeps its raw
            // stored form.
            Assert.Equal(new long[] { 1, 2, 3 }, grants.GetParentOrgsByOrgID(3).Select(o => o.OrgID));
            Assert.Equal("Head-Sales-", grants.GetParentOrgsByOrgID(3)[1].FullPath);
            // u2's orgs 3 and 4 give ancestors 1, 2, 3 and 1, 4; the union lists org 1 once.
            Assert.Equal(new long[] { 1, 2, 3, 4 }, grants.GetParentOrgsByUserID("u2").Select(o => o.OrgID));

            var own = grants.GetUserConnectedSystemByOrgID1(2, "OA").OrderBy(u => u.UserID).ToList();
            Assert.Equal(new[] { "u1", "u3" }, own.Select(u => u.UserID));
            // These are each user's own grant rows: u1 has none (SystemCode empty), and u3 has the
            // OA denial. So neither row is enabled.
            Assert.Equal(new[] { "", "OA" }, own.Select(u => u.SystemCode));
            Assert.All(own, u => Assert.False(u.Enable));

            var effective = grants._GetUserConnectedSystemByOrgID(2, "OA").OrderBy(u => u.UserID).ToList();
            Assert.Equal(new[] { "u1", "u3" }, effective.Select(u => u.UserID));
            // Effective access: u1 gets OA through org 2's branch grant, while u3's own denial
            // overrides it.
            Assert.Equal(new[] { true, false }, effective.Select(u => u.Enable));
            var enabled = grants.GetUserEnabledByOrgID(2, "OA");
            Assert.Equal(new[] { "Zhou Ba", "Zheng Shi" }, enabled.Select(u => u.UserName));
            Assert.Equal(new[] { true, false }, enabled.Select(u => u.Enable));
            // Users come in the order u1, u3, each reported with the queried OrgID.
            Assert.All(enabled, u => Assert.Equal(2, u.OrgID));
        }

        [Fact]
        public void WithdrawingAGrantTakesItFromTheOrganisationOrItsWholeBranch()
        {
            grants.UpdateConnectedSystemOrgAndChild(1, "HR", true);
            // Withdraws HR from org 4 alone, leaving 1, 2 and 3 granted.
            grants.UpdateConnectedSystemOrg(4, "HR", false);
            Assert.Equal(new long[] { 1, 2, 3 }, grants.QueryConnectedSystemOrgByOrgName("", "HR", 1, 10).Select(o => o.OrgID));

            // Withdraws the grant from org 2 and its child 3, leaving only org 1.
            grants.UpdateConnectedSystemOrgAndChild(2, "HR", false);
            Assert.Equal(new long[] { 1 }, grants.QueryConnectedSystemOrgByOrgName("", "HR", 1, 10).Select(o => o.OrgID));
            // Org 1 still holds the HR grant, yet no user of org 2 is enabled, so the parent's
            // grant does not pass down.
            Assert.DoesNotContain(grants.GetUserEnabledByOrgID(2, "HR"), u => u.Enable);
        }

        [Fact]
        public void PositionAndGroupGrantsGiveAccessUnlessTheUsersOwnGrantDenies()
        {
            grants.UpdateConnectedSystemPosition(20, "CRM", true);
            // Only u3 holds position 20, so the order u1, u3 gives false then true.
            Assert.Equal(new[] { false, true }, grants.GetUserEnabledByOrgID(2, "CRM").Select(u => u.Enable));
            Assert.Equal(new[] { false, true }, grants._GetUserConnectedSystemByOrgID(2, "CRM").OrderBy(u => u.UserID).Select(u => u.Enable));

            grants.UpdateConnectedSystemGroup(30, "CRM", true);
            grants.NoAccessSystemCode("u3", "CRM");
            // Group 30 enables u1. u3's own denial now overrides its position grant.
            Assert.Equal(new[] { true, false }, grants.GetUserEnabledByOrgID(2, "CRM").Select(u => u.Enable));
            Assert.Equal(new[] { true, false }, grants._GetUserConnectedSystemByOrgID(2, "CRM").OrderBy(u => u.UserID).Select(u => u.Enable));

            grants.AllowAccessSystemCode("u2", "CRM");
            // u2 is the only user of org 3; a user-level allow enables it.
            Assert.True(grants.GetUserEnabledByOrgID(3, "CRM").Single().Enable);
        }

        [Fact]
        public void PositionAndGroupGrantsAreSetAndPagedByName()
        {
            // "Clerk" matches Clerk and Senior Clerk; an empty name matches all three positions.
            Assert.Equal(2, grants.GetCountPositionByPositionName("Clerk"));
            Assert.Equal(3, grants.GetCountPositionByPositionName(""));
            grants.UpdateConnectedSystemPosition(21, "ERP", true);
            grants.UpdateConnectedSystemPosition(22, "ERP", true);
            // After the withdrawal, Manager reads exactly like never-granted Clerk: empty
            // SystemCode and Enable false.
            grants.UpdateConnectedSystemPosition(22, "ERP", false);
            var positions = grants.QueryPositionConnectedSystemBySystemCode("", "ERP", 1, 3);
            Assert.Equal(new[] { "Clerk", "Senior Clerk", "Manager" }, positions.Select(p => p.PositionName));
            Assert.Equal(new[] { "", "ERP", "" }, positions.Select(p => p.SystemCode));
            Assert.Equal(new[] { false, true, false }, positions.Select(p => p.Enable));
            // Row 2 of the "Clerk" matches is Senior Clerk.
            Assert.Equal(21, grants.QueryPositionConnectedSystemBySystemCode("Clerk", "ERP", 2, 2).Single().PositionID);

            // The second argument narrows to one user's groups: "Team" alone matches 30 and 31, u1
            // alone has 30 and 32, and both filters leave only 30.
            Assert.Equal(2, grants.GetCountGroupByGroupName("Team", null));
            Assert.Equal(2, grants.GetCountGroupByGroupName("", "u1"));
            Assert.Equal(1, grants.GetCountGroupByGroupName("Team", "u1"));
            grants.UpdateConnectedSystemGroup(32, "ERP", true);
            grants.UpdateConnectedSystemGroup(30, "ERP", true);
            grants.UpdateConnectedSystemGroup(30, "ERP", false);
            var groups = grants.QueryGroupConnectedSystemBySystemCode("", "ERP", "u1", 1, 10);
            // u1's groups: 30 had its ERP grant withdrawn, and 32 keeps its grant.
            Assert.Equal(new[] { 30, 32 }, groups.Select(g => g.GroupID));
            Assert.Equal(new[] { false, true }, groups.Select(g => g.Enable));
            // A null user applies no user filter; row 2 of the "Team" matches is Team B.
            Assert.Equal("Team B", grants.QueryGroupConnectedSystemBySystemCode("Team", "ERP", null, 2, 2).Single().GroupName);
        }
    }
}
