/*
 * Tests UserProvider's add, read, update, delete and exact-name lookup over the class fixture
 * database, which both tests share.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class UserProviderTests : IClassFixture<TestDatabase>
    {
        readonly UserProvider users = new UserProvider();

        [Fact]
        public void UsersAreAddedReadUpdatedAndDeleted()
        {
            users.Add(new User { UserID = "zhang.san", UserName = "Zhang San", Email = "zs@example.com", Mobil = "13800000001" });
            users.Add(new User { UserID = "li.si", UserName = "Li Si", RTXNo = "1002" });

            Assert.Equal("Zhang San", users.GetById("zhang.san").UserName);
            Assert.Equal(new[] { "li.si", "zhang.san" }, users.GetAll().Select(u => u.UserID).OrderBy(id => id));

            // Update replaces the whole row, so RTXNo, not given here, reads back as empty rather
            // than 1002.
            users.Update(new User { UserID = "li.si", UserName = "Li Si", Email = "ls@example.com" });
            User user = users.GetUser("li.si");
            Assert.Equal("ls@example.com", user.Email);
            Assert.Equal(string.Empty, user.RTXNo);
            // The lookup matches the whole user name and returns user IDs.
            Assert.Equal(new List<string> { "li.si" }, users.GetUserIDsByUserName("Li Si"));

            users.Delete(new User { UserID = "li.si" });
            // GetUser returns null for a deleted user.
            Assert.Null(users.GetUser("li.si"));
            Assert.Single(users.GetAll());
        }

        [Fact]
        public void AnEmptyNameFindsNoUserIDs()
        {
            users.Add(new User { UserID = "nobody", UserName = "" });
            // An empty or null name returns an empty list, even though a user with an empty name
            // exists.
            Assert.Empty(users.GetUserIDsByUserName(""));
            Assert.Empty(users.GetUserIDsByUserName(null));
        }
    }
}
