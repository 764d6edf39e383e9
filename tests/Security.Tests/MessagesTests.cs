/*
 * Exercises the message queue provider. GetAll is not a full listing but the due list, so sent
 * messages drop out of it. Update stamps each send attempt, adds to the try count, and changes the
 * error and schedule only under the conditions traced below. GetById parses its argument as a
 * GUID. A separate Add overload writes an SMS row to a connection string it is given. Every test
 * starts from an empty message table.
 */
using System;
using System.Linq;
using Xunit;
using ZALNERA.SSO.Management.DAL.Models;
using ZALNERA.SSO.Management.DAL.Providers;

namespace Security.Tests
{
    public class MessagesTests : IClassFixture<TestDatabase>
    {
        readonly MessagesProvider messages = new MessagesProvider();
        readonly TestDatabase database;

        public MessagesTests(TestDatabase database)
        {
            this.database = database;
            // The database is shared by all tests in the class, so the constructor empties the
            // queue before each test.
            database.Execute("DELETE FROM TSM_Messages");
        }

        /// <summary>
        /// By default a message is due one minute ago (targetMinutes -1), was created ten minutes
        /// ago, is unsent (status 0) and has a fixed past SendTime.
        /// </summary>
        Messages Queue(string title, int status = 0, int type = 1, int tries = 0, double targetMinutes = -1, string error = null)
        {
            var m = new Messages
            {
                Target = "zs@example.com", Title = title, Content = "text of " + title, Priority = 2, MessageType = type,
                CreateTime = DateTime.Now.AddMinutes(-10), TargetTime = DateTime.Now.AddMinutes(targetMinutes),
                SendTime = new DateTime(2000, 1, 1), Status = status, TryTimes = tries, ErrorInfo = error
            };
            // Add assigns MessageID on the passed object, which the first test reads back.
            messages.Add(m);
            return m;
        }

        [Fact]
        public void MessagesAreQueuedListedAsDueAndSent()
        {
            Messages mail = Queue("welcome");
            Messages sms = Queue("code", type: 2);
            Assert.NotEqual(Guid.Empty, mail.MessageID);
            Assert.NotEqual(mail.MessageID, sms.MessageID);
            Assert.Equal(new[] { "code", "welcome" }, messages.GetAll().Select(m => m.Title).OrderBy(t => t));

            Messages read = messages.GetById(mail.MessageID.ToString());
            Assert.Equal("text of welcome", read.Content);
            read.Status = 1;
            // Setting Status to 1 and updating marks the message sent. The try count goes from 0
            // to 1 and SendTime is set to the current time.
            messages.Update(read);

            Messages sent = messages.GetById(mail.MessageID.ToString());
            Assert.Equal(1, sent.Status);
            Assert.Equal(1, sent.TryTimes);
            Assert.True(sent.SendTime > DateTime.Now.AddMinutes(-1));
            // The sent message drops out of GetAll, leaving only the unsent SMS.
            Assert.Equal(new[] { "code" }, messages.GetAll().Select(m => m.Title));
        }

        [Fact]
        public void TheDueListHoldsUnsentMailAndSmsDueNowWithFewestTriesFirst()
        {
            Queue("retried", status: 3, tries: 2);
            Queue("sms", type: 2, tries: 1);
            Queue("unscheduled", tries: 0, targetMinutes: 60);
            // Clears TargetTime directly, since the provider is only given DateTime values.
            database.Execute("UPDATE TSM_Messages SET TargetTime = NULL WHERE Title = 'unscheduled'");
            Queue("later", targetMinutes: 60);
            Queue("delivered", status: 1);
            Queue("failed", status: -1);
            Queue("other type", type: 3);

            var due = messages.GetAll();
            // Only statuses 0 and 3, types 1 and 2, and no or past TargetTime are kept. "later",
            // "delivered", "failed" and "other type" drop out. The rest are sorted by tries: 0, 1,
            // 2.
            Assert.Equal(new[] { "unscheduled", "sms", "retried" }, due.Select(m => m.Title));
            // A null TargetTime is read as DateTime.MinValue, both in the due list and by GetById.
            Assert.Equal(DateTime.MinValue, due[0].TargetTime);
            Assert.Equal(DateTime.MinValue, messages.GetById(due[0].MessageID.ToString()).TargetTime);
        }

        [Fact]
        public void AnUpdateCountsTheTryAndChangesErrorAndScheduleOnlyWhenGiven()
        {
            var first = new DateTime(2030, 1, 1, 8, 0, 0);
            var second = new DateTime(2030, 1, 2, 8, 0, 0);
            Messages m = Queue("retry", tries: 4, error: "old error");

            m.Status = 3;
            m.ErrorInfo = "";
            m.TargetTime = first;
            // Try count 4 becomes 5. The empty error leaves "old error" in place, and the new
            // TargetTime is stored.
            messages.Update(m);
            Messages read = messages.GetById(m.MessageID.ToString());
            Assert.Equal(("old error", first, 5), (read.ErrorInfo, read.TargetTime, read.TryTimes));

            m.ErrorInfo = "timeout";
            m.TargetTime = DateTime.MinValue;
            // Try count 6. The non-empty error replaces the old one, and DateTime.MinValue leaves
            // the stored schedule at first.
            messages.Update(m);
            read = messages.GetById(m.MessageID.ToString());
            Assert.Equal(("timeout", first, 6), (read.ErrorInfo, read.TargetTime, read.TryTimes));

            m.Status = -1;
            m.ErrorInfo = null;
            m.TargetTime = second;
            // With Status -1 the try count still rises to 7. The null error keeps "timeout", and
            // the given TargetTime is not stored: it stays at first.
            messages.Update(m);
            read = messages.GetById(m.MessageID.ToString());
            Assert.Equal(("timeout", first, 7, -1), (read.ErrorInfo, read.TargetTime, read.TryTimes, read.Status));
        }

        [Fact]
        public void GetByIdTakesOnlyAGuidAndGivesAnEmptyMessageForAnUnknownOne()
        {
            // A value that is not a GUID throws FormatException instead of returning an empty
            // message.
            Assert.Throws<FormatException>(() => messages.GetById("42"));
            Assert.Equal(Guid.Empty, messages.GetById(Guid.NewGuid().ToString()).MessageID);
        }

        [Fact]
        public void AnSmsIsWrittenToTheConnectionItNames()
        {
            string other = TestDatabase.Create();
            // Receiver, text and the connection string to write to; the row goes to that database,
            // not the main one.
            messages.Add("13800000001", "your code is 1234", other);

            Assert.Equal(1, TestDatabase.Scalar(other, "SELECT COUNT(*) FROM SMSMessage WHERE Receiver = '13800000001' AND Message = 'your code is 1234'"));
            Assert.Equal(0, TestDatabase.Scalar(database.ConnectionString, "SELECT COUNT(*) FROM SMSMessage"));
        }
    }
}
