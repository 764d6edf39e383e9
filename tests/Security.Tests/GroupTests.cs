/*
 * Exercises the group provider on the shared test database. It covers name checks and counts,
 * pages of groups with their grant for one system, and adding, counting, paging and removing
 * members. It also covers how new IDs are chosen and what happens to a duplicated membership.
 * Query methods take first and last row positions, counted from 1, rather than a page number and
 * size.
 */
using System;
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class GroupTests : IClassFixture<TestDatabase>
    {
        readonly TestDatabase db;
        readonly GroupProvider groups = new GroupProvider();

        public GroupTests(TestDatabase db)
        {
            this.db = db;
        }

        [Fact]
        public void GroupsAndTheirMembersAreAddedQueriedAndRemoved()
        {
            UserProvider users = new UserProvider();
            users.Add(new User { UserID = "zhang.san", UserName = "Zhang San" });
            users.Add(new User { UserID = "zhang.si", UserName = "Zhang Si" });
            users.Add(new User { UserID = "li.wu", UserName = "Li Wu" });
            groups.Add(new Group { GroupName = "Developers" });
            groups.Add(new Group { GroupName = "Operators" });
            groups.Add(new Group { GroupName = "Dev Leads" });
            // Group IDs are assigned by the provider, so the test looks one up by name.
            int dev = groups.GetAll().Single(g => g.GroupName == "Developers").GroupID;

            Assert.True(groups.IsExistsGroup("Operators"));
            Assert.False(groups.IsExistsGroup("Testers"));
            // The name fragment "Dev" matches "Developers" and "Dev Leads" but not "Operators".
            Assert.Equal(2, groups.GetCountGroupByGroupName("Dev"));
            new AuthInfoProvider().UpdateConnectedSystemGroup(dev, "OA", true);
            // Rows 1 to 2 of the matches. Enable is true only for Developers, which was granted OA
            // just above.
            var page = groups.QueryGroupConnectedSystemBySystemCode("Dev", "OA", 1, 2);
            Assert.Equal(new[] { "Developers", "Dev Leads" }, page.Select(g => g.GroupName));
            Assert.Equal(new[] { true, false }, page.Select(g => g.Enable));

            Assert.True(groups.AddUserToGroup(dev, "zhang.san"));
            Assert.True(groups.AddUserToGroup(dev, "zhang.si"));
            Assert.True(groups.AddUserToGroup(dev, "li.wu"));
            Assert.True(groups.IsExistsUserFromGroup(dev, "li.wu"));
            // "Zhang" matches the names of two of the three members.
            Assert.Equal(2, groups.GetCountUserOfGroupByUserNameAndGroupID(dev, "Zhang"));
            // Members are ordered li.wu, zhang.san, zhang.si, so rows 2 to 3 are the two Zhangs.
            // An empty name filter matches everyone.
            Assert.Equal(new[] { "zhang.san", "zhang.si" }, groups.QueryGroupUserByGroupIDAndUserName(dev, "", 2, 3).Select(u => u.UserID));
            // A null filter also matches everyone; row 1 alone is li.wu.
            Assert.Equal("Li Wu", groups.QueryGroupUserByGroupIDAndUserName(dev, null, 1, 1).Single().UserName);

            Assert.True(groups.RemoveUserFromGroup(dev, "li.wu"));
            // A second removal finds no row and reports false.
            Assert.False(groups.RemoveUserFromGroup(dev, "li.wu"));
            Assert.False(groups.IsExistsUserFromGroup(dev, "li.wu"));
            Assert.True(groups.DeleteGroupById(dev));
            // Deleting an already deleted group reports false.
            Assert.False(groups.DeleteGroupById(dev));
            Assert.DoesNotContain(groups.GetAll(), g => g.GroupName == "Developers");
        }

        [Fact]
        public void ANewGroupTakesTheLargestIDPlusOne()
        {
            // Inserts straight into the table with ID 70, the largest ID present, so the next Add
            // must continue from it.
            db.Execute("INSERT INTO TF_Group (GroupID, GroupName) VALUES (70, N'Imported')");
            groups.Add(new Group { GroupName = "Next" });
            Assert.Equal(71, groups.GetAll().Single(g => g.GroupName == "Next").GroupID);
        }

        [Fact]
        public void RemovingADuplicatedMembershipRemovesAllAndThrows()
        {
            // Neither group 90 nor wang.wu exists. The membership row is written twice without any
            // check.
            groups.AddUserToGroup(90, "wang.wu");
            groups.AddUserToGroup(90, "wang.wu");
            // The removal deletes both duplicate rows and then throws ArgumentException; the next
            // line confirms no membership is left.
            Assert.Throws<ArgumentException>(() => groups.RemoveUserFromGroup(90, "wang.wu"));
            Assert.False(groups.IsExistsUserFromGroup(90, "wang.wu"));
        }
    }
}
