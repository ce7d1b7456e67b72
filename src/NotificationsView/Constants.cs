/*
 * Holds shared configuration values: file and folder names, settings value names, registry
 * locations, and the numeric event and variable ids, with their string values, that
 * MetricEventFactory packs into metric events.
 */
namespace NotificationsView
{
    public static class Constants
    {
        /// <summary>
        /// A count, read by callers, of how many times the introduction is shown.
        /// </summary>
        public static readonly int NumberOfTimesToDisplayIntroduction = 3;

        public static class Websites
        {
            /// <summary>
            /// Composite format string whose single {0} slot is filled through string.Format.
            /// </summary>
            public static readonly string PrivacyWebsiteCountryFormat =
                                            @"http://www.vendor.example/privacy/{0}";
        }

        public static class FileStorage
        {
            /// <summary>
            /// Relative paths with no drive or root. The system and user shared paths hold the same
            /// text. These fields lack readonly, so an assignment anywhere changes them for every
            /// reader.
            /// </summary>
            public static class Locations
            {
                public static string PathToSystemSharedData = @"Evritra\iMController\Shared";
                public static string PathToUserSharedData = @"Evritra\iMController\Shared";
                public static string PathToPersistantNotifications = @"Evritra\PersistantNotifications";
            }

            public static class Names
            {
                public static string MachineInformationFileName = "MachineInformation.xml";
                public static string AppsAndTagsFileName = "AppsAndTags.xml";
                public static string MessageInboxFolderName = "Messages";
            }
        }

        public static class Settings
        {
            public static class Locations
            {
                /// <summary>
                /// Key path relative to a hive, ending in a backslash so a name can be appended
                /// directly.
                /// </summary>
                public static readonly string BaseLocation = @"Software\Evritra\PersistantNotifications\Ui\";
            }

            public static class Names
            {
                public static readonly string OptOutOfIntroMessage = @"OptOutOfIntroMessage";
                public static readonly string OptOutOfDeleteConfirmation = @"OptOutOfDeleteConfirmation";
                public static readonly string OptOutOfAutoRun = @"OptOutOfAutoRun";
                public static readonly string OptOutOfMetricCollection = @"OptOutOfMetricCollection";
                public static readonly string NumberOfLaunches = @"NumberOfLaunches";
                public static readonly string DisableMetricCollectionCheckbox = @"DisableMetricCollectionCheckbox";
            }
        }
        public static class RegistryConstants
        {
            /// <summary>
            /// Ends in a backslash, ready for a sub key name to be appended.
            /// </summary>
            internal static readonly string PathToMachineKey = @"SOFTWARE\Policies\Evritra\";
            internal static readonly string LocalMachine = "LocalMachine";
            internal static readonly string User = "User";
            /// <summary>
            /// ActiveDirectoryFeatureFilter checks for this key under the LocalMachine hive first,
            /// then CurrentUser.
            /// </summary>
            internal static readonly string PackageName = @"EvritraMessenger";
            /// <summary>
            /// UserMetricsAgent passes this key to IFeatureFilter.IsFeatureEnabled once, when the
            /// agent is first created, which fixes whether metrics are logged for the rest of the
            /// run.
            /// </summary>
            internal static readonly string MetricCollectionKey = "Feature.MetricCollection";

            public enum InstallTypes
            {
                LOCALMACHINE,
                CURRENTUSER
            }
        }
        /// <summary>
        /// Each EventId is paired with eVarElement entries keyed by the variable ids below, and
        /// these numbers must align with the ids the collection service expects.
        /// </summary>
        public static class Metrics
        {
            public static readonly string AppName = "Evritra Messenger";
            public static readonly string ReportSuiteId = "REPORT_SUITE_ID";

            public static class AppStatus
            {
                public static readonly int EventId = 1;

                public static class Variable
                {
                    /// <summary>
                    /// The only variable of an app status event; it carries Opened or Closed.
                    /// </summary>
                    public static readonly int Id = 36;

                    public static readonly string Opened = "OPENED";
                    public static readonly string Closed = "CLOSED";
                }
            }

            public static class MessageAction
            {
                public static readonly int EventId = 3;

                public static class Status
                {
                    public static readonly string Queued = "QUEUED";
                    public static readonly string Displayed = "DISPLAYED";
                    public static readonly string Clicked = "CLICKED";
                    public static readonly string Deleted = "DELETED";
                }

                /// <summary>
                /// CreateMessageActionEvent sends all seven of these in one event, with Status
                /// carrying one of the Status strings above.
                /// </summary>
                public static class Variables
                {
                    public static readonly int Status = 20;
                    public static readonly int ID = 30;
                    public static readonly int Publisher = 31;
                    public static readonly int Priority = 32;
                    public static readonly int Position = 33;
                    public static readonly int ExpirationDate = 34;
                    public static readonly int CollectedTime = 35;
                }
            }

            public static class MetricsEnablement 
            {
                public static readonly int EventId = 21;

                public static class Variable
                {
                    /// <summary>
                    /// Shares the number 20 with MessageAction.Variables.Status; the two are sent
                    /// under different event ids.
                    /// </summary>
                    public static readonly int Id = 20;

                    public static readonly string Enabled = "ENABLED";
                    public static readonly string Disabled = "DISABLED";
                }
            }
        }
    }
}
