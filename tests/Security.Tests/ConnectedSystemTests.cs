/*
 * Drives the connected-system provider against the class's shared test database. One test takes
 * three systems through add, read, ordered listing, update, filtered listing, count and delete.
 * The other grants users and category links to two systems, then checks that deleting by system
 * code removes that system's grants and links and leaves the other system's rows alone. Both tests
 * run against the same database and remove the rows they add. The listing checks in each test
 * therefore see only that test's own systems.
 */
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class ConnectedSystemTests : IClassFixture<TestDatabase>
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets a fresh provider over
        /// the one shared database.
        /// </summary>
        readonly ConnectedSystemProvider systems = new ConnectedSystemProvider();

        [Fact]
        public void SystemsAreAddedReadUpdatedListedAndDeleted()
        {
            systems.Add(new ConnectedSystem { SystemCode = "OA", SystemEnName = "Office", SystemChName = "办公", SystemURL = "http://oa", Display = true, OrderIndex = 2, SystemType = 1, DefaultSystem = true });
            systems.Add(new ConnectedSystem { SystemCode = "HR", SystemEnName = "People", SystemChName = "人事", OrderIndex = 1, SystemType = 2, IsClientLogoutBySSO = true });
            systems.Add(new ConnectedSystem { SystemCode = "CRM", SystemEnName = "Customers", SystemChName = "客户", OrderIndex = 3, SystemType = 2 });

            ConnectedSystem oa = systems.GetById("OA");
            Assert.Equal("Office", oa.SystemEnName);
            Assert.Equal("http://oa", oa.SystemURL);
            Assert.True(oa.Display);
            Assert.False(oa.IsForbidden);
            Assert.True(oa.DefaultSystem);
            // GetAll orders by OrderIndex, not by insertion: HR (1), then OA (2), then CRM (3).
            Assert.Equal(new[] { "HR", "OA", "CRM" }, systems.GetAll().Select(s => s.SystemCode));

            // Update writes every column from the given object. HR comes back with an empty
            // SystemChName and IsClientLogoutBySSO false, although it was added as true.
            systems.Update(new ConnectedSystem { SystemCode = "HR", SystemEnName = "Staff", OrderIndex = 4, SystemType = 2, IsForbidden = true, RootDirectory = "/hr" });
            ConnectedSystem hr = systems.GetById("HR");
            Assert.Equal(("Staff", ""), (hr.SystemEnName, hr.SystemChName));
            Assert.True(hr.IsForbidden);
            Assert.False(hr.IsClientLogoutBySSO);
            Assert.Equal("/hr", hr.RootDirectory);
            // The argument is a raw filter condition. CRM now comes before HR because the update
            // moved HR's OrderIndex from 1 to 4, behind CRM's 3.
            Assert.Equal(new[] { "CRM", "HR" }, systems.GetConnectedSystemList("SystemType = 2").Select(s => s.SystemCode));
            // A null filter applies no condition and lists all three systems.
            Assert.Equal(3, systems.GetConnectedSystemList(null).Count);
            Assert.Equal(1, systems.GetCount("HR"));

            systems.Delete(new ConnectedSystem { SystemCode = "HR" });
            // GetById for a missing code returns an empty object whose SystemCode is null, not a
            // null reference.
            Assert.Null(systems.GetById("HR").SystemCode);
            Assert.Equal(0, systems.GetCount("HR"));
            Assert.Equal(new[] { "OA", "CRM" }, systems.GetAll().Select(s => s.SystemCode));
        }

        [Fact]
        public void DeletingBySystemCodeTakesItsGrantsAndCategoryLinks()
        {
            systems.Add(new ConnectedSystem { SystemCode = "MAIL", SystemEnName = "Mail", SystemChName = "邮件" });
            systems.Add(new ConnectedSystem { SystemCode = "WIKI", SystemEnName = "Wiki", SystemChName = "百科" });
            AuthInfoProvider grants = new AuthInfoProvider();
            grants.UpdateConnectedSystemUser("zhang.san", "MAIL", true);
            grants.UpdateConnectedSystemUser("zhang.san", "WIKI", true);
            SystemCategoryProvider.Instance.Add(new SystemCategoryInfo { CategoryNameCN = "通讯" });
            // Category ID 1 is assumed to be the category just added, because it is the first one
            // in this database.
            SystemCategoryProvider.Instance.AddSystemCategoryRel("MAIL", 1);
            SystemCategoryProvider.Instance.AddSystemCategoryRel("WIKI", 1);

            Assert.True(systems.DeleteConnectedSystemBySystemCode("MAIL"));

            Assert.Equal(0, systems.GetCount("MAIL"));
            // The grants left are only WIKI's, so the delete removed zhang.san's MAIL grant along
            // with the system.
            Assert.Equal(new[] { "WIKI" }, grants.GetAll().Select(g => g.SystemCode));
            Assert.Empty(SystemCategoryProvider.Instance.GetCategoryIDBySystemCode("MAIL"));
            Assert.Equal(new[] { 1 }, SystemCategoryProvider.Instance.GetCategoryIDBySystemCode("WIKI"));

            // Deleting WIKI leaves no grants at all, because zhang.san held only these two.
            systems.DeleteConnectedSystemBySystemCode("WIKI");
            Assert.Empty(grants.GetAll());
            Assert.DoesNotContain(systems.GetAll(), s => s.SystemCode == "WIKI");
        }
    }
}
