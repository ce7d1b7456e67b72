using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using NotificationsView.Services.ActiveDirectory;
using NotificationsView.Services.AppTagList;
using NotificationsView.Services.Settings;
using NotificationsView.Services.SystemInformation;
using NotificationsView.ViewModel;
using Xunit;
using static NotificationsView.Constants.Settings;

namespace NotificationsView.Tests
{
    public class NotificationsWindowViewModelTests : TestMachine
    {
        [Fact]
        public async Task InitializeShowsValidMessagesInPriorityOrderAndCountsTheirDisplay()
        {
            // The messages are written in reverse priority so the shown order must come from
            // Priority. The expired one has priority 0 and would come first if expiry were not
            // checked.
            var second = WriteValidMessage(2, "Second offer");
            var first = WriteValidMessage(1, "First offer");
            WriteMessage(0, "Expired offer", DateTime.Now.AddDays(-10), DateTime.Now.AddDays(-1));

            var viewModel = new NotificationsWindowViewModel();
            await viewModel.InitializeAsync();

            Assert.Equal(new[] { "First offer", "Second offer" }, viewModel.MessageCollection.Select(m => m.Text));
            Assert.Equal(new[] { first, second }, viewModel.MessageCollection.Select(m => m.Id));
            // One initialization counts one display for each shown message.
            Assert.Equal(1, await History.GetValueAsync(first, "TimesDisplayed"));
            Assert.Equal(1, await History.GetValueAsync(second, "TimesDisplayed"));
        }

        [Fact]
        public async Task WithoutMachineInformationNoMessageShows()
        {
            WriteValidMessage(1, "Offer");
            // Without the machine information file, apps and tags still load, but system
            // information throws. Initialization must still complete and show no list.
            File.Delete(MachineInformationFile);
            Assert.NotNull(await AppTagListAgent.GetInstance().GetAppsAndTagsAsync());

            await Assert.ThrowsAsync<FileNotFoundException>(() => SystemInformationAgent.GetInstance().GetSystemInformationAsync());
            Assert.False((await InitializedViewModelAsync()).IsMessageListDisplayed);
        }

        [Fact]
        public async Task OpeningAMessageLaunchesItsActionCountsTheClickAndRemovesIt()
        {
            // The action is a shell script that creates the marker file, so the test can see that
            // the launch ran. chmod makes it executable, which needs a Unix shell.
            var marker = Path.Combine(Path.GetTempPath(), "evritra-launched");
            var action = Path.Combine(Path.GetTempPath(), "evritra-launch.sh");
            File.WriteAllText(action, "#!/bin/sh\ntouch '" + marker + "'\n");
            Process.Start("chmod", "+x " + action).WaitForExit();
            try
            {
                var id = WriteValidMessage(1, "Open me", action);
                var viewModel = await InitializedViewModelAsync();

                viewModel.InvokeMessageActionCommand.Execute(viewModel.MessageCollection.Single());

                // Launching and removal run in work the command does not await, so the test waits
                // until both the marker and the removal date exist.
                await WaitForAsync(() => File.Exists(marker) && HasHistory(id, "DateLastRemoved"));
                Assert.Equal(1, await History.GetValueAsync(id, "TimesClicked"));
                Assert.True(HasHistory(id, "DateLastClicked"));
                Assert.False(File.Exists(MessagePath(id)));
                Assert.Empty(viewModel.MessageCollection);
            }
            finally
            {
                // Both files are removed even on failure, so a leftover marker cannot make a later
                // run pass.
                File.Delete(action);
                File.Delete(marker);
            }
        }

        [Fact]
        public async Task DeletingSelectedMessagesAsksForConfirmationUnlessTheUserOptedOut()
        {
            var kept = WriteValidMessage(1, "Kept");
            var deleted = WriteValidMessage(2, "Deleted");
            var viewModel = await InitializedViewModelAsync();
            // With nothing selected, the remove command cannot run.
            Assert.False(viewModel.RemoveSelectedCommand.CanExecute(null));

            viewModel.MessageCollection[0].IsSelected = true;
            viewModel.RemoveSelectedCommand.Execute(null);
            Assert.True(viewModel.IsDeleteConfirmationPopupOpen);
            // Cancelling closes the popup and keeps both messages and their files.
            viewModel.CancelDeleteConfirmationCommand.Execute(null);
            Assert.False(viewModel.IsDeleteConfirmationPopupOpen);
            Assert.Equal(2, viewModel.MessageCollection.Count);
            Assert.True(File.Exists(MessagePath(kept)));

            viewModel.MessageCollection[0].IsSelected = false;
            // The list is in priority order, so index 1 is "Deleted" (priority 2).
            viewModel.MessageCollection[1].IsSelected = true;
            viewModel.RemoveSelectedCommand.Execute(null);
            viewModel.ConfirmDeleteMessageCommand.Execute(null);
            await WaitForAsync(() => HasHistory(deleted, "DateLastRemoved"));
            Assert.Equal(1, await History.GetValueAsync(deleted, "TimesRemoved"));
            Assert.False(File.Exists(MessagePath(deleted)));
            Assert.Equal(new[] { kept }, viewModel.MessageCollection.Select(m => m.Id));

            // With IsConfirmationRequiredForDelete set to true, the delete goes ahead without the
            // popup.
            viewModel.IsConfirmationRequiredForDelete = true;
            viewModel.MessageCollection[0].IsSelected = true;
            viewModel.RemoveSelectedCommand.Execute(null);
            Assert.False(viewModel.IsDeleteConfirmationPopupOpen);
            await WaitForAsync(() => HasHistory(kept, "DateLastRemoved"));
            Assert.False(File.Exists(MessagePath(kept)));
            Assert.Empty(viewModel.MessageCollection);
        }

        [Fact]
        public void SettingsPersistAndThePolicyGovernsMetricCollection()
        {
            var viewModel = new NotificationsWindowViewModel();
            // With no stored values, autorun and metric collection both default to on.
            Assert.True(viewModel.IsAutoRunEnabled);
            Assert.True(viewModel.IsMetricCollectionIsEnabled);

            viewModel.IsAutoRunEnabled = false;
            viewModel.IsMetricCollectionIsEnabled = false;

            // A new view model reads the values back, so each setter stores its value at once.
            var reopened = new NotificationsWindowViewModel();
            Assert.False(reopened.IsAutoRunEnabled);
            Assert.False(reopened.IsMetricCollectionIsEnabled);
            // A user's own opt-out leaves the checkbox usable; only the policy below disables it.
            Assert.True(reopened.IsMetricCollectionCheckBoxEnabled);

            reopened.IsMetricCollectionIsEnabled = true;
            // The machine policy value "0" turns collection off and disables the checkbox,
            // overriding the user's choice of true.
            using (var policy = Registry.LocalMachine.CreateSubKey(ActiveDirectoryEnablementChecker.constants.MetricCollectionLocation))
            {
                policy.SetValue(ActiveDirectoryEnablementChecker.constants.MetricCollectionFeatureActiveDirectorySetting, "0");
            }

            var governed = new NotificationsWindowViewModel();
            Assert.False(governed.IsMetricCollectionIsEnabled);
            Assert.False(governed.IsMetricCollectionCheckBoxEnabled);
        }

        [Fact]
        public async Task IntroductionShowsOnTheFirstThreeLaunchesUntilAccepted()
        {
            var shown = new List<bool>();
            // Each initialization counts a launch, so the introduction shows on launches 1 to 3,
            // hides on launch 4, and the stored count ends at 4.
            for (var launch = 0; launch < 4; launch++)
            {
                shown.Add((await InitializedViewModelAsync()).IsIntroductionDisplayed);
            }

            Assert.Equal(new[] { true, true, true, false }, shown);
            var settings = new RegistrySettingsAgent();
            Assert.Equal(4, settings.GetContainerValue(Locations.BaseLocation, Names.NumberOfLaunches));

            // Deleting the count starts over as a first launch.
            settings.DeleteContainerValue(Locations.BaseLocation, Names.NumberOfLaunches);
            var firstLaunch = await InitializedViewModelAsync();
            Assert.True(firstLaunch.IsIntroductionDisplayed);
            // Accepting hides the introduction for good, even on launch 2, where the count alone
            // would still show it.
            firstLaunch.IntroductionAcceptCommand.Execute(null);
            Assert.False(firstLaunch.IsIntroductionDisplayed);
            Assert.False((await InitializedViewModelAsync()).IsIntroductionDisplayed);
        }
    }
}
