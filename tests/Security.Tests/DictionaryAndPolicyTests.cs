/*
 * Exercises three providers on the shared test database. The dictionary and policy tests cover
 * add, read by string ID, update and delete. They show that an update overwrites omitted text
 * columns with empty strings, and that a read of a missing ID gives an object with ID 0 rather
 * than null. The account-policy test shows that reads return one stored policy whatever ID is
 * passed. It also shows that an update is seen through those reads.
 */
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class DictionaryAndPolicyTests : IClassFixture<TestDatabase>
    {
        [Fact]
        public void DictionaryEntriesAreAddedReadByTypeUpdatedAndDeleted()
        {
            var dictionary = new DictionaryTableProvider();
            dictionary.Add(new DictionaryInfo { ID = 1, DictionaryID = "SEX", DictionaryName = "Sex", DictionaryType = "root" });
            dictionary.Add(new DictionaryInfo { ID = 2, DictionaryID = "M", DictionaryName = "Male", DictionaryType = "sex", ParentID = 1 });
            dictionary.Add(new DictionaryInfo { ID = 3, DictionaryID = "F", DictionaryName = "Female", DictionaryType = "sex", ParentID = 1 });

            // IDs are passed as strings even though ID is numeric.
            DictionaryInfo male = dictionary.GetById("2");
            Assert.Equal(("M", "Male", "sex", 1), (male.DictionaryID, male.DictionaryName, male.DictionaryType, male.ParentID));
            // Entries of one type are sorted here before comparing, so the order the provider
            // returns them in does not matter.
            Assert.Equal(new[] { "F", "M" }, dictionary.GetDictionarysByType("sex").Select(d => d.DictionaryID).OrderBy(d => d));
            // A null type gives an empty list rather than an exception.
            Assert.Empty(dictionary.GetDictionarysByType(null));

            dictionary.Update(new DictionaryInfo { ID = 3, DictionaryID = "W", DictionaryType = "sex", ParentID = 1 });
            DictionaryInfo updated = dictionary.GetById("3");
            // DictionaryName was omitted from the update, so it is stored as an empty string, not
            // kept as "Female".
            Assert.Equal(("W", string.Empty), (updated.DictionaryID, updated.DictionaryName));

            dictionary.Delete(new DictionaryInfo { ID = 1 });
            // The deleted entry reads back as an empty object with ID 0.
            Assert.Equal(0, dictionary.GetById("1").ID);
            // Deleting parent 1 leaves its children 2 and 3 in place; the delete does not cascade
            // through ParentID.
            Assert.Equal(new[] { 2, 3 }, dictionary.GetAll().Select(d => d.ID).OrderBy(id => id));
        }

        [Fact]
        public void PoliciesAreAddedReadUpdatedAndDeleted()
        {
            var policies = new PolicyProvider();
            policies.Add(new Policy { PolicyID = 1, PolicyName = "length", DisplayName = "Minimum length", PolicyRule = "8", Comment = "chars" });
            policies.Add(new Policy { PolicyID = 2, PolicyName = "history", PolicyRule = "5" });

            Policy length = policies.GetById("1");
            Assert.Equal(("length", "Minimum length", "8", "chars"), (length.PolicyName, length.DisplayName, length.PolicyRule, length.Comment));
            // A policy added without DisplayName reads back with an empty string, not null.
            Assert.Equal(string.Empty, policies.GetById("2").DisplayName);

            policies.Update(new Policy { PolicyID = 2, PolicyName = "history", PolicyRule = "10" });
            Assert.Equal("10", policies.GetById("2").PolicyRule);

            policies.Delete(new Policy { PolicyID = 1 });
            Assert.Equal(0, policies.GetById("1").PolicyID);
            Assert.Equal(new[] { 2 }, policies.GetAll().Select(p => p.PolicyID));
        }

        [Fact]
        public void TheAccountPolicyIsOnePolicy()
        {
            // Add assigns IDs itself. The second policy gets the first ID plus one.
            var accountPolicies = new AccountPolicyProvider();
            var first = new AccountPolicy { maxPwdAge = 90 };
            var second = new AccountPolicy { maxPwdAge = 60 };
            accountPolicies.Add(first);
            accountPolicies.Add(second);
            Assert.True(first.ID > 0);
            Assert.Equal(first.ID + 1, second.ID);
            // Asking for the second ID still returns the first policy (its ID and maxPwdAge 90),
            // so the read ignores its argument.
            AccountPolicy read = accountPolicies.GetById(second.ID);
            Assert.Equal((first.ID, 90), (read.ID, read.maxPwdAge));

            accountPolicies.Update(new AccountPolicy { ID = second.ID, maxPwdAge = 30 });
            // The update targeted the second ID, yet GetById(0) now reports 30, so the update
            // reaches the row that reads return.
            Assert.Equal(30, accountPolicies.GetById(0).maxPwdAge);
        }
    }
}
