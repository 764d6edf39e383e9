/*
 * Tests SystemUpgradeProvider and SystemQuartzProvider over one class fixture database. Upgrade
 * tasks are added, updated, paged and deleted, and per-system version entries hang off a task's
 * VersionNo. Open and finished flags change by task type or by setting, and attachments link to a
 * version and are marked deleted rather than removed. Reads mostly go through
 * SystemQuartzProvider.Instance and writes through SystemUpgradeProvider. Each test uses its own
 * creation days, task types and setting IDs, so rows left by the other tests do not change its
 * counts.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    /// <summary>System upgrade tasks and their attachments.</summary>
    public class UpgradeTests : IClassFixture<TestDatabase>
    {
        readonly SystemUpgradeProvider upgrades = new SystemUpgradeProvider();
        readonly SystemQuartzProvider quartz = SystemQuartzProvider.Instance;
        readonly DateTime day = new DateTime(2024, 8, 1);

        /// <summary>
        /// Each task starts open with Flness 1 and SystemSettingID 7 unless another setting is
        /// given. CreateTime is day plus days, which the range queries below filter on.
        /// </summary>
        UPSystemUpgrade Task(int taskType, int days, int settingID = 7) => new UPSystemUpgrade
        {
            VersionContent = "v" + days, Flness = 1, TaskType = taskType, CreateTime = day.AddDays(days),
            CreateUserID = "admin", CreateUserName = "Admin", IsOpen = true, OptionType = 1, SystemSettingID = settingID
        };

        /// <summary>
        /// Builds a per-system entry for the task with the given VersionNo.
        /// </summary>
        UPSystemVersionUpgrade Version(int versionNo, string system) => new UPSystemVersionUpgrade
        {
            SystemCode = system, SystemName = system + " system", SysURL = "http://" + system, VersionNo = versionNo,
            OptionTime = day, RootDirectory = "/srv/" + system, HistoryNO = 3
        };

        [Fact]
        public void UpgradeTasksAndTheirSystemsAreKept()
        {
            UPSystemUpgrade first = Task(1, 10), second = Task(2, 11);
            upgrades.Add(first);
            upgrades.Add(second);
            // Add assigns VersionNo and writes it back, and consecutive adds get consecutive
            // numbers.
            Assert.Equal(first.VersionNo + 1, second.VersionNo);
            second.VersionContent = "changed";
            second.HistoryNO = 4;
            // Update rewrites the stored task from the object, including HistoryNO, which the
            // helper left unset.
            upgrades.Update(second);
            Assert.Equal("changed", quartz.GetSystemUpgradeByVersionID(second.VersionNo).VersionContent);
            Assert.Equal(4, quartz.GetSystemUpgradeByVersionID(second.VersionNo).HistoryNO);
            // Filtering to days 10 and 11 keeps out tasks that the other tests in this class may
            // already have added.
            Assert.Equal(2, quartz.GetAllSystemUpgrade().Count(t => t.CreateTime >= day.AddDays(10) && t.CreateTime <= day.AddDays(11)));

            upgrades.CreateUPSystemVersionUpgrade(Version(first.VersionNo, "OA"));
            upgrades.CreateUPSystemVersionUpgrade(Version(first.VersionNo, "HR"));
            upgrades.CreateUPSystemVersionUpgrade(Version(second.VersionNo, "OA"));
            // Entries are read by the task's VersionNo, and Single picks HR out of first's two.
            UPSystemVersionUpgrade hr = upgrades.GetUPSystemVersionUpgradeByVersionID(first.VersionNo).Single(v => v.SystemCode == "HR");
            Assert.Equal("/srv/HR", hr.RootDirectory);
            hr.CompletedState = true;
            hr.Message = "done";
            upgrades.UpdateUPSystemVersionUpgrade(hr);
            // Once HR is marked completed, GetLastSYSUpgrade(1) returns only the OA entry.
            Assert.Equal("OA", upgrades.GetLastSYSUpgrade(1).Single().SystemCode);
            // GetListByVersionNo still returns the completed entry, with its flag stored.
            Assert.True(upgrades.GetListByVersionNo(first.VersionNo).Single(v => v.SystemCode == "HR").CompletedState);

            int count;
            // Same inclusive range as above. Page 1 of size 1 holds second, the later-created
            // task, and count reports both.
            var page = upgrades.GetPage(day.AddDays(10), day.AddDays(11), 1, 1, out count);
            Assert.Equal(2, count);
            Assert.Equal("changed", page.Single().VersionContent);

            // The argument is a raw WHERE condition, and only second has TaskType 2 in this
            // class's data.
            DataSet tasks = upgrades.GetSystemUpgradeList("TaskType = 2");
            Assert.Equal(second.VersionNo, tasks.Tables[0].Rows.Cast<DataRow>().Single()["VersionNo"]);
            Assert.Equal(2, upgrades.GetSystemVersionUpgradeList("VersionNo = " + first.VersionNo).Tables[0].Rows.Count);
            Assert.True(upgrades.ExistsInSystemVersionUpgrade("SystemCode = 'HR'"));
            // Returns true when a row was deleted and false when the condition matches nothing.
            Assert.True(upgrades.DeleteSystemVersionUpgrade("SystemCode = 'HR'"));
            Assert.False(upgrades.DeleteSystemVersionUpgrade("SystemCode = 'HR'"));
            Assert.False(upgrades.ExistsInSystemVersionUpgrade("SystemCode = 'HR'"));

            // Removes one entry by version and system code. second had only OA, so its list is
            // then empty.
            upgrades.DelSystemVersionUpgrade(second.VersionNo, "OA");
            Assert.Empty(upgrades.GetListByVersionNo(second.VersionNo));
            upgrades.Delete(second);
            // A missing task reads back as an object with VersionNo 0, not null.
            Assert.Equal(0, quartz.GetSystemUpgradeByVersionID(second.VersionNo).VersionNo);
        }

        [Fact]
        public void OpenAndFinishedFlagsFollowTheTaskType()
        {
            UPSystemUpgrade a = Task(5, 20, 8), b = Task(5, 21, 8), c = Task(6, 22, 8);
            upgrades.Add(a);
            upgrades.Add(b);
            upgrades.Add(c);
            // Both calls act on every task of type 5 and leave c (type 6) open with Flness 1.
            upgrades.UpdateSystemUpgradeIsOpen(5);
            upgrades.UpdateSystemUpgradeFlness(5);
            Assert.False(quartz.GetSystemUpgradeByVersionID(a.VersionNo).IsOpen);
            Assert.Equal(0, quartz.GetSystemUpgradeByVersionID(b.VersionNo).Flness);
            Assert.True(quartz.GetSystemUpgradeByVersionID(c.VersionNo).IsOpen);
            Assert.Equal(1, quartz.GetSystemUpgradeByVersionID(c.VersionNo).Flness);

            // Sets IsOpen for one task by VersionNo, and 1 reopens a.
            upgrades.UpdateUpSystemVersionIsOpen(a.VersionNo, 1);
            Assert.True(quartz.GetSystemUpgradeByVersionID(a.VersionNo).IsOpen);
            // Sets IsOpen for every task with SystemSettingID 8, which closes c as well. Tasks
            // from the other tests use setting 7 and are untouched.
            upgrades.UpdateUpSystemVersionIsOpenBySettingID(8, 0);
            Assert.DoesNotContain(quartz.GetAllSystemUpgrade(), t => t.SystemSettingID == 8 && t.IsOpen);
        }

        [Fact]
        public void AttachmentsAreLinkedAndMarkedDeleted()
        {
            UPSystemUpgrade task = Task(3, 30);
            upgrades.Add(task);
            upgrades.CreateUPSystemVersionUpgrade(Version(task.VersionNo, "CRM"));
            // AddAttachment returns the attachment's ID, which the relation calls below need.
            Guid kept = quartz.AddAttachment(new UpAttachment { AttachmentID = Guid.NewGuid(), FileName = "a.dll", TargetPath = "bin", FileSize = 10, CreateDate = day, ModifyDate = day });
            Guid dropped = quartz.AddAttachment(new UpAttachment { AttachmentID = Guid.NewGuid(), FileName = "b.dll", TargetPath = "bin", CreateDate = day, ModifyDate = day });
            quartz.AddAttachmentRel(task.VersionNo, kept, 1);
            quartz.AddAttachmentRel(task.VersionNo, dropped, 1);
            // Marks only dropped as deleted. The row stays, as GetById shows below.
            quartz.UpdateAttStateToDelete(dropped);

            // The attachment list and the file-name lookup skip deleted attachments, while GetById
            // still finds them with IsDeleted set.
            Assert.Equal(kept, quartz.GetAllAttListByVersionNo(task.VersionNo).Single().AttachmentID);
            Assert.Equal(10, quartz.GetByFileName(task.VersionNo, "a.dll", "bin").FileSize);
            Assert.Null(quartz.GetByFileName(task.VersionNo, "b.dll", "bin"));
            Assert.True(quartz.GetById(dropped).IsDeleted);

            // Deleting the task removes its systems and marks its attachments deleted.
            upgrades.DelSystemUpgrade(task.VersionNo);
            Assert.Empty(upgrades.GetListByVersionNo(task.VersionNo));
            Assert.True(quartz.GetById(kept).IsDeleted);
            // The task row is gone too, so reading it gives VersionNo 0.
            Assert.Equal(0, quartz.GetSystemUpgradeByVersionID(task.VersionNo).VersionNo);
        }
    }
}
