/*
 * Tests metrics reporting. The agent writes valid events to the metrics log file. An opt-out set
 * on one view model keeps another view model from reporting until it is turned back on. The
 * feature filter follows a policy value under the machine or the user registry root. Each test
 * inherits TestMachine, so the log and policy keys start out absent.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using NotificationsView.Services.SystemInformation;
using Xunit;
using static NotificationsView.Constants;

namespace NotificationsView.Tests
{
    public class UsageMetricsTests : TestMachine
    {
        [Fact]
        public async Task LogEventWritesValidEventsThroughTheMetricsClientOnly()
        {
            var agent = await UserMetricsAgent.GetInstanceAsync(SystemInformationAgent.GetInstance(), new FeatureFilter());

            Assert.True(agent.LogEvent(MetricEventFactory.CreateAppStatusEvent(Metrics.AppStatus.Variable.Opened)));
            // The logged line holds tab-separated fields for an app status event.
            Assert.Contains("event=1\teVar36=OPENED\tapp=Evritra Messenger", File.ReadAllText(MetricsLog));
            // A whitespace-only status and a null event are both refused with false.
            Assert.False(agent.LogEvent(MetricEventFactory.CreateAppStatusEvent(" ")));
            Assert.False(agent.LogEvent(null));
        }

        [Fact]
        public async Task NothingIsReportedOnceTheUserOptsOut()
        {
            WriteValidMessage(1, "Offer");
            // The opt-out is set on a separate instance before the tested view model starts, so
            // the setting has to outlast that instance.
            new ViewModel.NotificationsWindowViewModel().IsMetricCollectionIsEnabled = false;

            var viewModel = await InitializedViewModelAsync();
            viewModel.InvokeMessageActionCommand.Execute(viewModel.MessageCollection.Single());
            // The action removes the message in background work, which is waited for here. Even
            // then, the log file must not exist.
            await WaitForAsync(() => viewModel.MessageCollection.Count == 0);
            viewModel.LogAppClosed();
            Assert.False(File.Exists(MetricsLog));

            // Turning collection back on takes effect at once on the same instance, and the next
            // close event reaches the log.
            viewModel.IsMetricCollectionIsEnabled = true;
            viewModel.LogAppClosed();
            Assert.Contains("CLOSED", File.ReadAllText(MetricsLog));
        }

        [Fact]
        public void FeatureFilterFollowsTheMachineOrUserPolicyAndIsOnWithoutOne()
        {
            // With no policy key under either root, the feature is enabled.
            Assert.True(new FeatureFilter().IsFeatureEnabled(RegistryConstants.MetricCollectionKey));

            foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                // Runs the machine root first and then the user root. An Enabled value of 0 turns
                // the feature off, and 1 turns it on.
                using (var policy = root.CreateSubKey(PolicyKey + @"\EvritraMessenger\Feature.MetricCollection"))
                {
                    policy.SetValue("Enabled", 0);
                    Assert.False(new FeatureFilter().IsFeatureEnabled(RegistryConstants.MetricCollectionKey));
                    policy.SetValue("Enabled", 1);
                    Assert.True(new FeatureFilter().IsFeatureEnabled(RegistryConstants.MetricCollectionKey));
                }

                // The key is removed before the next root, so only one policy applies on each
                // pass.
                root.DeleteSubKeyTree(PolicyKey);
            }
        }
    }
}
