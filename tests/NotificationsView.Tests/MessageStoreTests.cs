/*
 * Tests the message store on a test machine: adding, reading, updating and deleting message files,
 * counting and typed reads in a message's history, the window in which a message is valid, and how
 * the manager orders and limits messages. Each test uses the message folder, path helper, history
 * and message writer that the TestMachine base class provides.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NotificationsView.Model.Messaging;
using NotificationsView.Services.Messaging;
using NotificationsView.Services.Settings;
using Xunit;

namespace NotificationsView.Tests
{
    public class MessageStoreTests : TestMachine
    {
        [Fact]
        public async Task RepositoryAddsReadsUpdatesAndDeletesMessageFiles()
        {
            var repository = FileBasedMessageRepository.GetInstance();
            var message = new ExtendedEvritraMessage("Offer") { Priority = 3 };

            Assert.True(await repository.AddMessageAsync(message));
            Assert.Equal(3, (await repository.GetMessageAsync(message.Id)).Priority);
            message.Priority = 4;
            Assert.True(await repository.UpdateMessageAsync(message));
            Assert.Equal(4, (await repository.GetMessageAsync(message.Id)).Priority);

            // A file in the message folder that does not parse as a message must be skipped, so
            // listing still returns just the real message instead of failing.
            File.WriteAllText(Path.Combine(MessageFolder, "unreadable_msg.xml"), "not a message");
            Assert.Equal(new[] { message.Id }, (await repository.GetAllAsync()).Select(m => m.Id));

            Assert.True(await repository.DeleteMessageAsync(message.Id));
            Assert.False(File.Exists(MessagePath(message.Id)));
            // Once the file is deleted, removing the same id through the manager is expected to
            // report false.
            Assert.False(await new MessageManager(null).RemoveMessageAsync(message.Id));
        }

        [Fact]
        public async Task HistoryCountsStoresDatesAndReadsTypedValues()
        {
            var id = Guid.NewGuid();
            // A fresh id has no history yet and no values in its settings container.
            Assert.Null(await History.GetMessageHistoryAsync(id));
            Assert.Empty(new RegistrySettingsAgent().GetContainerValues(Constants.Settings.Locations.BaseLocation + id));

            // Each increment returns the new count, starting from 1 for an absent value, so two
            // increments give 1 and then 2.
            Assert.Equal(1, await History.IncrementIntegerAsync(id, "TimesClicked"));
            Assert.Equal(2, await History.IncrementIntegerAsync(id, "TimesClicked"));
            var date = new DateTime(2026, 5, 4, 3, 2, 1);
            Assert.True(await History.SetDateAsync(id, "DateAdded", date));
            Assert.True(await History.SetValueAsync(id, "HasBeenDisplayed", true));

            Assert.Equal(2, await History.GetTypedValueAsync<int>(id, "TimesClicked"));
            Assert.Equal(date, await History.GetTypedValueAsync<DateTime>(id, "DateAdded"));
            // A typed read must ask for the stored type: the counter was stored as an int, so
            // reading it as long is expected to throw.
            await Assert.ThrowsAsync<TypeAccessException>(() => History.GetTypedValueAsync<long>(id, "TimesClicked"));
            // The separately stored values are expected to come back together as one history
            // object.
            var history = await History.GetMessageHistoryAsync(id);
            Assert.Equal(2, history.TimesClicked);
            Assert.Equal(date, history.DateAdded);
            Assert.True(history.HasBeenDisplayed);
        }

        [Fact]
        public void OnlyMessagesBetweenTheirCreationAndExpiryAreValid()
        {
            // Creation in the past and expiry a day ahead make the message valid; creation uses
            // the date-only format and expiry the date-time format.
            var message = new ExtendedEvritraMessage("Offer") { DateCreated = "2020-01-01", DateExpired = DateTime.Now.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss") };
            Assert.True(ExtendedEvritraMessage.IsValid(message));

            message.DateExpired = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ss");
            Assert.False(ExtendedEvritraMessage.IsValid(message));

            message.DateExpired = "2999-01-01";
            // A creation date of tomorrow makes the message invalid even with a far expiry.
            message.DateCreated = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            Assert.False(ExtendedEvritraMessage.IsValid(message));
            Assert.False(ExtendedEvritraMessage.IsValid(null));
        }

        [Fact]
        public async Task ManagerOrdersByPriorityThenNewestAddedAndTakesAtMostTheNumberAsked()
        {
            // The messages are written out of order so that the result cannot just follow the
            // order in which they were written.
            var older = WriteValidMessage(2, "Older");
            var first = WriteValidMessage(1, "First");
            var newer = WriteValidMessage(2, "Newer");
            await History.SetDateAsync(older, "DateAdded", DateTime.Now.AddDays(-3));
            await History.SetDateAsync(newer, "DateAdded", DateTime.Now.AddDays(-1));
            var manager = new MessageManager(null);

            // Priority 1 comes first; of the two with priority 2, the one added 1 day ago precedes
            // the one added 3 days ago. Asking for 6 gives all three, and asking for 2 cuts the
            // list after the second.
            Assert.Equal(new[] { first, newer, older }, (await manager.GetMessagesAsync(6)).Select(m => m.Id));
            Assert.Equal(new[] { first, newer }, (await manager.GetMessagesAsync(2)).Select(m => m.Id));
        }
    }
}
