/*
 * Tests SystemSettingProvider and KeyDatetimeSettingProvider against the class's fixture database.
 * Settings are added, read back and paged by creation date, and the "last" setting and key
 * date-time setting are those that an open type-1 upgrade task points at through SystemSettingID
 * and UpTimeID. Both tests share that one database, because IClassFixture gives the class a single
 * TestDatabase.
 */
using System;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    /// <summary>System settings and key date-time settings.</summary>
    public class SettingsTests : IClassFixture<TestDatabase>
    {
        readonly SystemSettingProvider settings = new SystemSettingProvider();
        readonly SystemUpgradeProvider upgrades = new SystemUpgradeProvider();
        readonly DateTime day = new DateTime(2024, 7, 1);

        /// <summary>
        /// Settings share fixed connection values and differ only in Key2 and in CreateDate, which
        /// is day plus days.
        /// </summary>
        SystemSetting Setting(string key, int days) =>
            new SystemSetting { Key2 = key, DBDataSource = "db01", DBName = "SSO", ADServer = "ad01", CreateDate = day.AddDays(days) };

        [Fact]
        public void SettingsAreAddedReadAndPaged()
        {
            SystemSetting first = Setting("k1", 0), second = Setting("k2", 1), third = Setting("k3", 2);
            settings.Add(first);
            settings.Add(second);
            settings.Add(third);
            // Add writes the new identity back into ID. The expected 1, 2 and 3 assume that no
            // settings exist yet in the class's database.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { first.ID, second.ID, third.ID });

            SystemSetting read = settings.GetById(second.ID);
            Assert.Equal("k2", read.Key2);
            Assert.Equal("ad01", read.ADServer);
            Assert.Equal(string.Empty, read.ADPassword);
            Assert.Equal(day.AddDays(1), read.CreateDate);
            // An unknown ID reads back as a setting with ID 0, not null.
            Assert.Equal(0, settings.GetById(99).ID);

            int count;
            // Both ends of the range are inclusive: k1 sits on the start and k2 on the end, so
            // count is 2. With page size 1, the first page holds k2, the later of the two.
            var page = settings.GetPage(day, day.AddDays(1), 1, 1, out count);
            Assert.Equal(2, count);
            Assert.Equal("k2", Assert.Single(page).Key2);
        }

        [Fact]
        public void TheLastSettingsAreThoseOfTheOpenTaskOfTypeOne()
        {
            var keyProvider = new KeyDatetimeSettingProvider();
            var early = new UpKeyDatetimeSetting { IsOpen = true, RunningDate = day, HourStart = 1, HourEnd = 3, CreateUserID = "admin", CreateUserName = "Admin", CreateTime = day };
            var late = new UpKeyDatetimeSetting { IsOpen = true, RunningDate = day.AddDays(1), HourStart = 2, HourEnd = 4, CreateUserID = "admin", CreateTime = day };
            keyProvider.Add(early);
            keyProvider.Add(late);
            Assert.True(late.ID > early.ID);
            late.HourEnd = 5;
            keyProvider.Update(late);
            Assert.Equal(5, keyProvider.GetModel(late.ID).HourEnd);
            Assert.Equal(2, keyProvider.GetModel(late.ID).HourStart);

            SystemSetting used = Setting("used", 0), newer = Setting("newer", 1);
            settings.Add(used);
            settings.Add(newer);
            // The type-1 task points at early and used, and the type-2 task at late and newer. The
            // two getters below can only pass by choosing the type-1 task, so used wins although
            // newer was created later.
            upgrades.Add(new UPSystemUpgrade { TaskType = 1, IsOpen = true, UpTimeID = early.ID, SystemSettingID = used.ID, CreateTime = day });
            upgrades.Add(new UPSystemUpgrade { TaskType = 2, IsOpen = true, UpTimeID = late.ID, SystemSettingID = newer.ID, CreateTime = day });

            Assert.Equal("used", settings.GetLastSetting().Key2);
            UpKeyDatetimeSetting last = Assert.Single(keyProvider.GetLastSetting());
            Assert.Equal(early.ID, last.ID);
            Assert.Equal("Admin", last.CreateUserName);
            // The test never sets RunningStaus, so the -1 comes from the provider's read.
            Assert.Equal(-1, last.RunningStaus);
        }
    }
}
