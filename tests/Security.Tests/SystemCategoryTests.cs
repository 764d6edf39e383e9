/*
 * Tests SystemCategoryProvider. Categories form a tree through ParentSystemCategoryId, and
 * connected systems link to categories by SystemCode. The provider reports child counts, linked
 * systems, unlinked (root) systems and each system's category IDs. The asserted IDs rely on
 * identities 1 to 4 being given in insertion order, and both tests share the class's one fixture
 * database.
 */
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class SystemCategoryTests : IClassFixture<TestDatabase>
    {
        readonly SystemCategoryProvider categories = SystemCategoryProvider.Instance;

        [Fact]
        public void CategoriesFormATreeAndLinkSystems()
        {
            ConnectedSystemProvider systems = new ConnectedSystemProvider();
            systems.Add(new ConnectedSystem { SystemCode = "OA", SystemEnName = "Office", OrderIndex = 2 });
            systems.Add(new ConnectedSystem { SystemCode = "HR", SystemEnName = "People", OrderIndex = 1 });
            systems.Add(new ConnectedSystem { SystemCode = "CRM", SystemEnName = "Customers", OrderIndex = 3 });
            // Categories get IDs 1 to 4 in this order. 3 and 4 are children of 1, and 2 has no
            // English name.
            categories.Add(new SystemCategoryInfo { CategoryNameCN = "业务", CategoryNameEN = "Business", OrderIndex = 2 });
            categories.Add(new SystemCategoryInfo { CategoryNameCN = "管理", OrderIndex = 1 });
            categories.Add(new SystemCategoryInfo { CategoryNameCN = "销售", ParentSystemCategoryId = 1, OrderIndex = 2 });
            categories.Add(new SystemCategoryInfo { CategoryNameCN = "人力", ParentSystemCategoryId = 1, OrderIndex = 1 });
            // Update rewrites category 2 by its SystemCategoryId and renames it.
            categories.Update(new SystemCategoryInfo { SystemCategoryId = 2, CategoryNameCN = "行政", OrderIndex = 1 });

            Assert.Equal(1, categories.AddSystemCategoryRel("OA", 1));
            Assert.Equal(1, categories.AddSystemCategoryRel("HR", 1));
            Assert.Equal(1, categories.AddSystemCategoryRel("OA", 4));

            // Parent 0 means root. Roots come in OrderIndex order, so 行政 (1) precedes 业务 (2).
            var roots = categories.GetSystemCategoryByParentID(0);
            Assert.Equal(new[] { "行政", "业务" }, roots.Select(c => c.CategoryNameCN));
            // The English name that was never set reads back as empty, not null.
            Assert.Equal(string.Empty, roots[0].CategoryNameEN);
            Assert.Equal(new[] { 0, 2 }, roots.Select(c => c.ChildCategoryCount));
            // Category 1 has children 3 and 4 and direct links from OA and HR. The OA link to 4
            // does not add to category 1's system count.
            Assert.Equal(new[] { 0, 2 }, roots.Select(c => c.ChildSystemCount));
            // Children of 1 also follow OrderIndex: 4 (order 1) comes before 3 (order 2).
            Assert.Equal(new[] { 4, 3 }, categories.GetSystemCategoryByParentID(1).Select(c => c.SystemCategoryId));
            Assert.Equal(2, categories.GetById(1L).ChildSystemCount);
            Assert.Equal("行政", categories.GetById("2").CategoryNameCN);

            // Linked systems come in their own OrderIndex order, HR (1) before OA (2).
            Assert.Equal(new[] { "HR", "OA" }, categories.GetConnectedSystemByCategoryId(1).Select(s => s.SystemCode));
            Assert.Equal("Office", categories.GetConnectedSystemByCategoryId(4).Single().SystemEnName);
            // Root systems are those with no category link, and only CRM is unlinked here.
            Assert.Equal(new[] { "CRM" }, categories.GetRootConnectedSystem().Select(s => s.SystemCode));
            var all = categories.GetConnectedSystems().ToDictionary(s => s.SystemCode, s => s.CategoryIds);
            // CategoryIds joins a system's category IDs with commas and is null when the system
            // has none.
            Assert.Equal("1,4", all["OA"]);
            Assert.Equal("1", all["HR"]);
            Assert.Null(all["CRM"]);
            Assert.Equal(new[] { 4, 1 }, categories.GetCategoryIDBySystemCode("OA"));

            // Returns the number of links removed, here both of OA's.
            Assert.Equal(2, categories.DeleteSystemCategoryRel("OA"));
            Assert.Empty(categories.GetCategoryIDBySystemCode("OA"));
            // With its links gone, OA is a root system again and comes ahead of CRM by OrderIndex.
            Assert.Equal(new[] { "OA", "CRM" }, categories.GetRootConnectedSystem().Select(s => s.SystemCode));
            categories.Delete(new SystemCategoryInfo { SystemCategoryId = 3 });
            // Only category 3 goes. Sorting in the test keeps the check independent of GetAll's
            // order.
            Assert.Equal(new[] { 1, 2, 4 }, categories.GetAll().Select(c => c.SystemCategoryId).OrderBy(id => id));
        }

        [Fact]
        public void LinkingTwiceIsANoOpAndUnlinkingNothingRemovesNothing()
        {
            // Category 7 does not exist, yet the first link returns 1. The repeat returns -1 and
            // adds no row, as the single removal below confirms.
            Assert.Equal(1, categories.AddSystemCategoryRel("CRM", 7));
            Assert.Equal(-1, categories.AddSystemCategoryRel("CRM", 7));
            // Returns the number of links removed, 0 when none remain. CRM ends unlinked, as the
            // other test expects whichever test runs first.
            Assert.Equal(1, categories.DeleteSystemCategoryRel("CRM"));
            Assert.Equal(0, categories.DeleteSystemCategoryRel("CRM"));
        }
    }
}
