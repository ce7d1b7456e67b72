/*
 * Sets up and clears the per-user and machine-wide folders, files and registry keys that the
 * program reads. Construction first runs Dispose to remove leftovers from earlier runs, then
 * writes a known machine information file. Test classes derive from this class, so xUnit builds a
 * fresh instance for each test and disposes it afterwards. Static helpers write message files,
 * start a view model and poll for background work. History and HasHistory read per-message values
 * through a registry settings agent.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Models.Messaging;
using Evritra.Modern.CoreTypes.Models.SystemInformation;
using Evritra.Modern.CoreTypes.Utilities;
using Microsoft.Win32;
using NotificationsView.Model.Messaging;
using NotificationsView.Services.Messaging;
using NotificationsView.Services.Settings;
using NotificationsView.ViewModel;
using Xunit;
using static NotificationsView.Constants;

// The tests share the user's registry and data folders, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NotificationsView.Tests
{
    /// <summary>
    /// Lays out the host's files in the folders that the program reads, and removes them and the program's registry values afterwards.
    /// </summary>
    public class TestMachine : IDisposable
    {
        /// <summary>
        /// Local application data under the current user's root folder; the message folder and the
        /// tree that Dispose deletes are built from it.
        /// </summary>
        public static readonly string UserData = SpecialFolderProvider.GetFolder(SpecialFolderProvider.SpecialFolder.AppDataLocal, SpecialFolderProvider.GetCurrentUserRootFolder());
        public static readonly string MessageFolder = Path.Combine(UserData, FileStorage.Locations.PathToPersistantNotifications, FileStorage.Names.MessageInboxFolderName);
        /// <summary>
        /// Machine information sits in the shared ProgramData folder rather than per user, and the
        /// constructor overwrites it for each test.
        /// </summary>
        public static readonly string MachineInformationFile = Path.Combine(SpecialFolderProvider.GetFolder(SpecialFolderProvider.SpecialFolder.ProgramData, null),
                                                                            FileStorage.Locations.PathToSystemSharedData, FileStorage.Names.MachineInformationFileName);
        /// <summary>
        /// Tests read this log and check whether it exists, so Dispose deletes it to make each test
        /// start without one.
        /// </summary>
        public static readonly string MetricsLog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra", "MetricCollectionSDK", "events.log");
        public const string PolicyKey = @"Software\Policies\Evritra";

        /// <summary>
        /// HasHistory uses this agent to check whether a value has been stored for a message.
        /// </summary>
        internal readonly MessageHistoryAgent History = new MessageHistoryAgent(new RegistrySettingsAgent());

        public TestMachine()
        {
            // Clears whatever a previous test or an aborted run left behind, so each test starts
            // from the same state.
            Dispose();
            Directory.CreateDirectory(Path.GetDirectoryName(MachineInformationFile));
            // Gives the program a known machine description with locale en-US.
            File.WriteAllText(MachineInformationFile, Serializer.Serialize(new MachineInformation { MTM = "20XW", Brand = "Evritra", Family = "Book", CountryCode = "us", Locale = "en-US" }));
        }

        public static string MessagePath(Guid id)
        {
            // The file name is the Guid's default string form followed by "_msg.xml".
            return Path.Combine(MessageFolder, id + "_msg.xml");
        }

        /// <summary>
        /// Drops a message file as the host service does; its tile shows the text and launches the action.
        /// </summary>
        public static Guid WriteMessage(int priority, string text, DateTime created, DateTime expired, string action = null)
        {
            // The launch attribute appears only when an action is given. The image source embeds
            // the id, and the text is placed into the XML as is, so callers pass text that is
            // valid XML.
            var id = Guid.NewGuid();
            var tile = string.Format("<tile{0}><binding locale=\"en-US\"><image src=\"https://www.vendor.example/{1}.png\" /><text>{2}</text></binding></tile>",
                                     action == null ? "" : " launch=\"" + action + "\"", id, text);
            // The creation time uses the date-time format, while expiry uses only the date format.
            var message = new ExtendedEvritraMessage(text, id)
            {
                Priority = priority,
                Publisher = "Evritra",
                DateCreated = created.ToString(Evritra.Modern.CoreTypes.Constants.DateTimeFormat),
                DateExpired = expired.ToString(Evritra.Modern.CoreTypes.Constants.DateFormat),
                MessageContent = new MessageContent { Tile = new Tile { InnerConetnt = tile } }
            };
            // The folder is created on every write because Dispose removes the whole tree.
            Directory.CreateDirectory(MessageFolder);
            File.WriteAllText(MessagePath(id), Serializer.Serialize(message));
            return id;
        }

        public static Guid WriteValidMessage(int priority, string text, string action = null)
        {
            // Created a day ago and expiring in ten days, so the message is inside its validity
            // window.
            return WriteMessage(priority, text, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(10), action);
        }

        /// <summary>
        /// Starts the view model as the window does.
        /// </summary>
        public static async Task<NotificationsWindowViewModel> InitializedViewModelAsync()
        {
            var viewModel = new NotificationsWindowViewModel();
            await viewModel.InitializeAsync();
            return viewModel;
        }

        /// <summary>
        /// Waits for work that a command started and does not wait for.
        /// </summary>
        public static async Task WaitForAsync(Func<bool> condition)
        {
            // Polls at most 250 times with 20 ms waits, about five seconds. The final assert makes
            // a timeout fail the test instead of passing silently.
            for (var i = 0; i < 250 && !condition(); i++)
            {
                await Task.Delay(20);
            }

            Assert.True(condition());
        }

        internal bool HasHistory(Guid id, string name)
        {
            // Blocks on the async read through Result; null means no value is stored for that id
            // and name.
            return History.GetValueAsync(id, name).Result != null;
        }

        public void Dispose()
        {
            // Deletes the whole notifications tree, including the message inbox folder.
            var programData = Path.Combine(UserData, FileStorage.Locations.PathToPersistantNotifications);
            if (Directory.Exists(programData))
            {
                Directory.Delete(programData, true);
            }

            File.Delete(MachineInformationFile);
            File.Delete(MetricsLog);
            // Passing false lets cleanup go on when a key was never created. The policy key is
            // removed from both roots because tests write it under each one.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Evritra\PersistantNotifications", false);
            Registry.CurrentUser.DeleteSubKeyTree(PolicyKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(PolicyKey, false);
        }
    }
}
