/*
 * Tests the sample message repository held in memory and the embedded English resource strings.
 * The repository test works against the instance that GetInstance returns, so each later listing
 * sees the earlier update and delete.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NotificationsView.Model.Messaging;
using NotificationsView.Resources;
using NotificationsView.Services.Messaging;
using Xunit;

namespace NotificationsView.Tests
{
    public class SampleRepositoryAndResourcesTests
    {
        [Fact]
        public async Task MemoryOnlyRepositoryListsUpdatesAndDeletesItsEightMessages()
        {
            var repository = MemoryOnlyMessageRepository.GetInstance();
            var messages = (await repository.GetAllAsync()).ToList();
            Assert.Equal(8, messages.Count);

            // Update and delete match a message by Id. An id taken from the listing must succeed,
            // and a fresh Guid must fail without changing anything.
            var id = messages[2].Id;
            Assert.True(await repository.UpdateMessageAsync(new ExtendedEvritraMessage("Changed", id)));
            Assert.False(await repository.UpdateMessageAsync(new ExtendedEvritraMessage("Unknown", Guid.NewGuid())));
            Assert.Equal("Changed", (await repository.GetAllAsync()).Single(m => m.Id == id).FriendlyName);

            Assert.True(await repository.DeleteMessageAsync(id));
            // A second delete of the same id returns false, and the count drops only once, from
            // eight to seven.
            Assert.False(await repository.DeleteMessageAsync(id));
            Assert.Equal(7, (await repository.GetAllAsync()).Count());
        }

        [Fact]
        public void ResourcesGiveTheEmbeddedEnglishStrings()
        {
            Assert.Equal("Evritra Messenger", NotificationsView_Resources.AppTitle);
            // The format resource takes the day count as argument 0, so 3 gives "3 days ago".
            Assert.Equal("3 days ago", string.Format(NotificationsView_Resources.DateFormat_MultipleDaysAgo, 3));
        }
    }
}
