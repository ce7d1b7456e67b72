using System;
using System.Linq;
using System.Threading.Tasks;
using NotificationsView.ViewModel;
using Xunit;

namespace NotificationsView.Tests
{
    public class NotificationsWindowViewModelTests : TestMachine
    {
        [Fact]
        public async Task InitializeShowsValidMessagesInPriorityOrderAndCountsTheirDisplay()
        {
            var second = WriteValidMessage(2, "Second offer");
            var first = WriteValidMessage(1, "First offer");
            WriteMessage(0, "Expired offer", DateTime.Now.AddDays(-10), DateTime.Now.AddDays(-1));

            var viewModel = new NotificationsWindowViewModel();
            await viewModel.InitializeAsync();

            Assert.Equal(new[] { "First offer", "Second offer" }, viewModel.MessageCollection.Select(m => m.Text));
            Assert.Equal(new[] { first, second }, viewModel.MessageCollection.Select(m => m.Id));
            Assert.Equal(1, await History.GetValueAsync(first, "TimesDisplayed"));
            Assert.Equal(1, await History.GetValueAsync(second, "TimesDisplayed"));
        }
    }
}
