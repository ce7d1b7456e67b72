/*
 * Backs the notifications window. It builds message view models from fetched messages, tracks
 * which of them the user clicks or deletes, and exposes popup, settings and metrics switches to
 * bindings. The constructor wires up the agents and subscribes to network changes. InitializeAsync
 * must then run once to create the message manager, count the launch and load messages through
 * ProcessMessagesAsync. Loading, removal and the network handler share MessageCollection, the flag
 * recording whether a load ran online, and the history agent. User choices are read lazily from
 * the settings agent, cached in nullable fields and written straight back on change, while two
 * one-slot semaphores keep loads and network reactions each running one at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NotificationsView.Model;
using NotificationsView.Model.Messaging;
using NotificationsView.Services;
using NotificationsView.Services.ActiveDirectory;
using NotificationsView.Services.AppTagList;
using NotificationsView.Services.Messaging;
using NotificationsView.Services.Settings;
using NotificationsView.Services.SystemInformation;
using NotificationsView.Utilities;
using NotificationsView.Utilities.Mvvm;
using NotificationsView.ViewModel.Messaging;
using Evritra.Modern.CoreTypes.Models.Messaging;
using System.Threading;
using Evritra.Modern.CoreTypes.Models.AppTagList;
using Evritra.Modern.CoreTypes.Models.SystemInformation;
using Evritra.Modern.CoreTypes.Services;

namespace NotificationsView.ViewModel
{
    /// <summary>
    /// The view model that is set as the <see cref="View.Windows.NotificationsViewWindow"/>'s data context
    /// </summary>
    public class NotificationsWindowViewModel : ObservableObject
    {
        // Private Member Variables
        private IUserMetricsAgent _userMetricsLogger;
        private readonly IFeatureFilter _featureFilter;
        private readonly IAppTagListAgent _appsAndTagsAgent;
        /// <summary>
        /// Created in InitializeAsync. Until then ProcessMessagesAsync, RemoveMessagesAsync and
        /// HandleMessageInvocationAsync do nothing, since each of them checks it for null.
        /// </summary>
        private MessageManager _messageManager;
        private ObservableCollection<EvritraMessageViewModel> _messageCollection;
        private readonly ISettingsAgent _settingsAgent;
        private readonly IMessageHistoryAgent _messageHistoryAgent;
        private readonly ISystemInformationAgent _systemInformationAgent;
        private readonly ActiveDirectoryEnablementChecker _activeDirectoryEnablementChecker;
        private bool _isLoading;
        /// <summary>
        /// Null means no value has been assigned yet, and IsIntroductionDisplayed reports that as
        /// shown.
        /// </summary>
        private bool? _isIntroductionDisplayed;
        private bool _isSettingsPopupOpen;
        private bool _isAboutPopupOpen;
        private bool _isDeleteConfirmationPopupOpen;
        private bool _isDoNotAskToConfirmDeleteMessageChecked;
        private bool _isInternetAvailable;

        private RelayCommand _storeMetricSettingCommand;

        private RelayCommand<EvritraMessageViewModel> _invokeMessageActionCommand;

        private RelayCommand _settingsDialogueButtonCommand;
        private RelayCommand _aboutDialogueButtonCommand;

        private RelayCommand _removeSelectedCommand;
        private RelayCommand _introductionAcceptCommand;
        private RelayCommand _confirmDeleteMessageCommand;
        private RelayCommand _cancelDeleteConfirmationCommand;
        private RelayCommand _viewPrivacyPolicyCommand;
        /// <summary>
        /// Set to false by a load attempted while offline and to true by one that starts online.
        /// RespondToNetworkStatusChangeAsync reloads only while it is false.
        /// </summary>
        private bool _hasProcessedMessagesWithInternet;

        /// <summary>
        /// Each semaphore has one slot, so it works as a lock that async code can await. The first
        /// serializes network-change handling and the second serializes message loads.
        /// </summary>
        private readonly SemaphoreSlim _respondToNetworkStatusChangeSemaphore = new SemaphoreSlim(1);
        private readonly SemaphoreSlim _processMessagesSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// These nullable caches stay null until their property first reads the setting. After that
        /// they keep the value, so later reads skip the settings store.
        /// </summary>
        private bool? _userPreferenceForOptOutOfIntroMessage;
        private bool? _userPreferenceForOptOutOfDeleteConfirmation;
        private bool? _userPreferenceForOptOutOfAutoRun;
        private bool? _userPreferenceForMetricCollection;
        private int? _numberOfAppLaunches;
        private readonly INetworkAvailabilityMonitor _networkAvailabilityMonitor;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsWindowViewModel"/> class
        /// </summary>
        public NotificationsWindowViewModel()
        {
            // The settings agent is created first because the history agent is constructed with
            // it.
            _settingsAgent = new RegistrySettingsAgent();
            _messageHistoryAgent = new MessageHistoryAgent(_settingsAgent);
            _systemInformationAgent = SystemInformationAgent.GetInstance();
            _appsAndTagsAgent = AppTagListAgent.GetInstance();
            _featureFilter = new FeatureFilter();
            _networkAvailabilityMonitor = NetworkAvailabilityMonitor.GetInstance();
            _activeDirectoryEnablementChecker = new ActiveDirectoryEnablementChecker();

            // Without a monitor, IsInternetAvailable keeps its default of false.
            if (_networkAvailabilityMonitor != null)
            {
                var availability = _networkAvailabilityMonitor.GetCurrentAvailability();
                IsInternetAvailable = availability == NetworkAvailabilityMonitor.NetworkAvailability.Available;
            }
            // Subscribing after the initial read means later changes go through
            // RespondToNetworkStatusChangeAsync, which can start the first online load.
            RegisterForNetworkStatusChanges();
        }
        #region Properties

        /// <summary>
        /// Gets or sets the message collection
        /// </summary>
        public ObservableCollection<EvritraMessageViewModel> MessageCollection
        {
            get
            {
                return _messageCollection;
            }
            private set
            {
                // Only a different instance raises notifications. Adding to or removing from the
                // same collection does not pass through here, which is why RemoveMessagesAsync
                // raises IsMessageListDisplayed itself.
                if (_messageCollection != value)
                {
                    _messageCollection = value;
                    // Bound values such as IsMessageListDisplayed are computed from the
                    // collection, so they are re-announced together with it.
                    RaisePropertyChanged("IsLoading");
                    RaisePropertyChanged("MessageCollection");
                    RaisePropertyChanged("IsMessageListDisplayed");
                    RaisePropertyChanged("IsInternetAvailable");

                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the window is loading messages
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            private set
            {
                // Also re-announces the collection and list flags, so bindings that combine
                // loading state with list contents refresh together.
                if (value != _isLoading)
                {
                    _isLoading = value;
                    RaisePropertyChanged("IsLoading");
                    RaisePropertyChanged("MessageCollection");
                    RaisePropertyChanged("IsMessageListDisplayed");
                    RaisePropertyChanged("IsInternetAvailable");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the window is displaying its messages
        /// </summary>
        public bool IsMessageListDisplayed
        {
            // False both for a missing collection and for an empty one, for example after the last
            // message is removed.
            get
            { return MessageCollection != null && MessageCollection.Any(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the window is displaying its introduction text
        /// </summary>
        public bool IsIntroductionDisplayed
        {
            // A value never assigned (null) counts as displayed, so the introduction shows until a
            // boolean is stored.
            get
            { return _isIntroductionDisplayed == true || _isIntroductionDisplayed == null; }
            set
            {
                // Comparing against the nullable field means a first assignment of true still
                // raises a change, because null differs from true.
                if (value != _isIntroductionDisplayed)
                {
                    _isIntroductionDisplayed = value;
                    RaisePropertyChanged("IsIntroductionDisplayed");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the settings popup is opened or not
        /// </summary>
        public bool IsSettingsPopupOpen
        {
            get { return _isSettingsPopupOpen; }
            set
            {
                if (value != _isSettingsPopupOpen)
                {
                    // Opening closes every popup first, so at most one of the three popups is open
                    // through these setters. Closing skips this and leaves the others as they are.
                    if (value)
                    {
                        CloseAnyPopups();
                    }

                    _isSettingsPopupOpen = value;

                    RaisePropertyChanged("IsSettingsPopupOpen");
                    // IsAnyPopupOpen is computed from the three flags, so every change to one of
                    // them re-announces it.
                    RaisePropertyChanged("IsAnyPopupOpen");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the about popup is opened or not
        /// </summary>
        public bool IsAboutPopupOpen
        {
            get { return _isAboutPopupOpen; }
            set
            {
                if (value != _isAboutPopupOpen)
                {
                    // Follows the same one-open-at-a-time rule as the settings popup.
                    if (value)
                    {
                        CloseAnyPopups();
                    }

                    _isAboutPopupOpen = value;

                    RaisePropertyChanged("IsAboutPopupOpen");
                    RaisePropertyChanged("IsAnyPopupOpen");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the delete confirmation popup is opened or not
        /// </summary>
        public bool IsDeleteConfirmationPopupOpen
        {
            get { return _isDeleteConfirmationPopupOpen; }
            set
            {
                if (value != _isDeleteConfirmationPopupOpen)
                {
                    // Opening the delete confirmation also closes settings or about. While it is
                    // open, the can-execute checks of the navigation and introduction commands
                    // return false.
                    if (value)
                    {
                        CloseAnyPopups();
                    }

                    _isDeleteConfirmationPopupOpen = value;

                    RaisePropertyChanged("IsDeleteConfirmationPopupOpen");
                    RaisePropertyChanged("IsAnyPopupOpen");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether auto run is enabled
        /// </summary>
        public bool IsAutoRunEnabled
        {
            // Inverse of the stored auto-run opt-out, so setting true persists false. No change
            // notification is raised here.
            get
            { return !UserPreferenceForOptOutOfAutoRun; }
            set
            { UserPreferenceForOptOutOfAutoRun = !value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether delete confirmation is required
        /// </summary>
        public bool IsDoNotAskToConfirmDeleteMessageChecked
        {
            get { return _isDoNotAskToConfirmDeleteMessageChecked; }
            set
            {
                if (value != _isDoNotAskToConfirmDeleteMessageChecked)
                {
                    _isDoNotAskToConfirmDeleteMessageChecked = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether metric collection is enabled
        /// </summary>
        public bool IsMetricCollectionIsEnabled
        {
            get
            {
                // Each read queries the enablement checker again. As a side effect it sets
                // IsMetricCollectionCheckBoxEnabled without raising a notification.
                bool isMetricCollectionIsEnabled = true;
                var results = SystemPreferenceForMetricCollection;
                switch (results.Type)
                {
                    // When no directory setting exists, the user's stored opt-out decides; for
                    // example, an opt-out of false gives enabled.
                    case ActiveDirectoryResults.SettingType.NotConfigured:
                        IsMetricCollectionCheckBoxEnabled = true;
                        isMetricCollectionIsEnabled = !UserPreferenceForMetricCollection;
                        break;
                    // A policy overrides the user. The checkbox is locked and the policy value
                    // alone decides.
                    case ActiveDirectoryResults.SettingType.Policy:
                        IsMetricCollectionCheckBoxEnabled = false;
                        isMetricCollectionIsEnabled = results.Value == ActiveDirectoryResults.SettingValue.Enabled;
                        break;
                    // For any other setting type, an explicitly stored user choice wins. If none
                    // is stored, the directory value is used; for example, Enabled with no stored
                    // opt-out gives true.
                    default:
                        IsMetricCollectionCheckBoxEnabled = true;
                        if(IsUserPreferenceForMetricCollectionSet)
                        {
                            isMetricCollectionIsEnabled = !UserPreferenceForMetricCollection;
                        }
                        else
                        {
                            isMetricCollectionIsEnabled = results.Value == ActiveDirectoryResults.SettingValue.Enabled;
                        }
                        
                        break;
                }
                return isMetricCollectionIsEnabled;
            }
            set
            {
                // Stores the opt-out, which is the inverse of the value. The backing setter
                // persists it and also logs a metrics event.
                UserPreferenceForMetricCollection = !value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the metric collection checkbox is enabled
        /// </summary>
        public bool IsMetricCollectionCheckBoxEnabled
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the stored delete-confirmation opt-out unchanged. RemoveSelectedCommand removes
        /// at once when it is true and asks for confirmation when it is false.
        /// </summary>
        public bool IsConfirmationRequiredForDelete
        {
            get
            { 
                return UserPreferenceForOptOutOfDeleteConfirmation; 
            }
            set
            { 
                UserPreferenceForOptOutOfDeleteConfirmation = value; 
            }
        }

        /// <summary>
        /// Gets a value indicating whether any popup is open
        /// </summary>
        public bool IsAnyPopupOpen
        {
            get { return IsAboutPopupOpen || IsSettingsPopupOpen || IsDeleteConfirmationPopupOpen; }
        }

        /// <summary>
        /// Gets the app version
        /// </summary>
        public string ApplicationVersionText
        {
            get
            {
                // Falls back to the empty string when the assembly or its version is unavailable,
                // or when reading them throws.
                string displayedAppVersion = string.Empty;

                try
                {
                    // The executing assembly is the one containing this view model, so its version
                    // is the one returned.
                    Assembly currentAssembly = Assembly.GetExecutingAssembly();
                    if (currentAssembly != null)
                    {
                        var appVersion = currentAssembly.GetName().Version;
                        if (appVersion != null)
                        {
                            displayedAppVersion = appVersion.ToString();
                        }
                    }
                }
                catch (Exception) { }

                return displayedAppVersion;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether internet is available
        /// </summary>
        public bool IsInternetAvailable
        {
            get { return _isInternetAvailable; }
            set
            {
                // Also re-announces the list and loading flags, so visuals tied to connectivity
                // refresh together with it.
                if (value != _isInternetAvailable)
                {
                    _isInternetAvailable = value;
                    RaisePropertyChanged("IsInternetAvailable");
                    RaisePropertyChanged("IsMessageListDisplayed");
                    RaisePropertyChanged("IsLoading");
                }
            }
        }
        #endregion

        #region Commands

        public RelayCommand StoreMetricSettingCommand
        {
            get
            {
                // Logs the effective metrics choice, enabled or disabled as computed by
                // IsMetricCollectionIsEnabled, whenever a logger exists. Logging failures are
                // swallowed.
                return _storeMetricSettingCommand ?? (_storeMetricSettingCommand = new RelayCommand(
                        () =>
                        {
                            try
                            {
                                if (_userMetricsLogger != null)
                                { _userMetricsLogger.LogEvent(MetricEventFactory.CreateMetricsEnabledEvent(IsMetricCollectionIsEnabled ? Constants.Metrics.MetricsEnablement.Variable.Enabled : Constants.Metrics.MetricsEnablement.Variable.Disabled)); }
                            }
                            catch(Exception)
                            {
                            }
                        },
                        () => { return true; }));
            }
        }
        /// <summary>
        /// Gets the command that is invoked when the user expresses the intent to launch
        /// a message's appilcable action
        /// </summary>
        public RelayCommand<EvritraMessageViewModel> InvokeMessageActionCommand
        {
            get
            {
                // The handler's task is not awaited. A faulted task is only logged through the
                // OnlyOnFaulted continuation, and item?.Id keeps that log call working for a null
                // item.
                return _invokeMessageActionCommand ??
                       (_invokeMessageActionCommand =
                           new RelayCommand<EvritraMessageViewModel>(item => HandleMessageInvocationAsync(item).ContinueWith(
                               task => Logger.Log(task.Exception, "Unable to invoke the action of message <{0}>", item?.Id), TaskContinuationOptions.OnlyOnFaulted)));
            }
        }

        /// <summary>
        /// Gets the command that is invoked when the user clicks the settings button
        /// on the navigation bar
        /// </summary>
        public RelayCommand SettingsDialogueButtonCommand
        {
            get
            {
                return _settingsDialogueButtonCommand
                       ??
                       (_settingsDialogueButtonCommand =
                           new RelayCommand(() =>
                                                {
                                                    // Toggles settings and then forces about closed.
                                                    // Opening settings has already closed any other
                                                    // popup through its setter.
                                                    IsSettingsPopupOpen = !IsSettingsPopupOpen;
                                                    IsAboutPopupOpen = false;
                                                },
                                            () => !IsDeleteConfirmationPopupOpen));
            }
        }

        /// <summary>
        /// Gets the command that is invoked when the user clicks the about button
        /// on the navigation bar
        /// </summary>
        public RelayCommand AboutDialogueButtonCommand
        {
            get
            {
                return _aboutDialogueButtonCommand
                       ??
                       (_aboutDialogueButtonCommand =
                           new RelayCommand(() =>
                           {
                               IsAboutPopupOpen = !IsAboutPopupOpen;
                               IsSettingsPopupOpen = false;
                           },
                                            () => !IsDeleteConfirmationPopupOpen));
            }
        }

        /// <summary>
        /// Gets the command that is invoked when the user clicks the remove button at the bottom of the window
        /// </summary>
        public RelayCommand RemoveSelectedCommand
        {
            get
            {
                return _removeSelectedCommand
                    ??
                    (_removeSelectedCommand =
                        new RelayCommand(() =>
                        {
                            // Copies the selection into a list. The can-execute check has already
                            // required a non-null collection with at least one selected item.
                            var selectedMessages = new List<EvritraMessageViewModel>(MessageCollection.Where(vm => vm.IsSelected));

                            var isConfirmationRequired = IsConfirmationRequiredForDelete;
                            // True means the stored opt-out is set, so the messages go straight to
                            // removal and are counted as user deletions. Otherwise they are parked
                            // in MessagesToRemove until the confirmation popup is answered.
                            if (isConfirmationRequired)
                            {
                                RemoveMessagesAsync(selectedMessages, true);
                            }
                            else
                            {
                                if (selectedMessages != null && selectedMessages.Any())
                                {
                                    MessagesToRemove = selectedMessages;
                                    IsDeleteConfirmationPopupOpen = true;
                                }
                            }
                        }, () => (MessageCollection != null
                                        && MessageCollection.Any(vm => vm.IsSelected)
                                        && !IsSettingsPopupOpen
                                        && !IsAboutPopupOpen
                                        && !IsDeleteConfirmationPopupOpen)));
            }
        }

        /// <summary>
        /// Gets the command that is invoked when the user acknowledges seeing the window introduction text for the first time
        /// </summary>
        public RelayCommand IntroductionAcceptCommand
        {
            get
            {
                return _introductionAcceptCommand
                       ??
                       (_introductionAcceptCommand =
                           new RelayCommand(() => { UserPreferenceForOptOutOfIntroMessage = true; IsIntroductionDisplayed = false; },
                                            () => !IsDeleteConfirmationPopupOpen));
            }
        }

        /// <summary>
        /// Gets the command that is invoked when the user confirms deleting the selected messages
        /// </summary>
        public RelayCommand ConfirmDeleteMessageCommand
        {
            get
            {
                return _confirmDeleteMessageCommand
                       ??
                       (_confirmDeleteMessageCommand =
                           new RelayCommand(() =>
                                                {
                                                    try
                                                    {
                                                        // Needs both parked messages and a message manager.
                                                        // The popup closes either way.
                                                        if (MessagesToRemove != null && MessagesToRemove.Any()
                                                         && _messageManager != null)
                                                        {
                                                            // Passes the parked list itself. RemoveMessagesAsync
                                                            // walks a copy of it and clears it when the pass
                                                            // ends.
                                                            RemoveMessagesAsync(MessagesToRemove, true);
                                                        }

                                                        IsDeleteConfirmationPopupOpen = false;
                                                    }
                                                    catch (Exception) { }
                                                },
                                            () => true));
            }
        }

        /// <summary>
        /// Gets the command that is invoked when the user cancels deleting the selected messages
        /// </summary>
        public RelayCommand CancelDeleteConfirmationCommand
        {
            get
            {
                return _cancelDeleteConfirmationCommand
                       ??
                       (_cancelDeleteConfirmationCommand =
                           new RelayCommand(() =>
                                                {
                                                    try
                                                    {
                                                        // Dropping the parked list means a later confirm
                                                        // finds nothing to remove.
                                                        MessagesToRemove = null;
                                                        IsDeleteConfirmationPopupOpen = false;
                                                    }
                                                    catch (Exception) { }
                                                },
                                            () => true));
            }
        }

        /// <summary>
        /// Gets the command that is invoked when the user wants to view the privacy policy
        /// </summary>
        public RelayCommand ViewPrivacyPolicyCommand
        {
            get
            {
                return _viewPrivacyPolicyCommand
                       ??
                       (_viewPrivacyPolicyCommand =
                           new RelayCommand(async () =>
                           {
                               // All failures, including a failed system-information fetch, are
                               // caught here, so none escapes the command.
                               try
                               {
                                   MachineInformation machineInformation = null;
                                   if (_systemInformationAgent != null)
                                   {
                                       machineInformation = await _systemInformationAgent.GetSystemInformationAsync();
                                   }
                                   // Without machine information, nothing is opened.
                                   if (machineInformation!=null)
                                   {
                                       string countryCode = machineInformation.CountryCode;

                                       // The machine's country code fills the placeholder of the
                                       // configured address format.
                                       var url = string.Format(Constants.Websites.PrivacyWebsiteCountryFormat, countryCode);

                                       Process.Start(url);
                                   }
                               }
                               catch (Exception) { }
                           }));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Prepares the metrics logger and the message manager, counts the launch and loads the messages
        /// </summary>
        /// <returns>a task dedicated to initializing the view model</returns>
        internal async Task InitializeAsync()
        {
            // The constructor assigns every agent. If any of them were null, nothing would be
            // initialized and no messages would load.
            if (_settingsAgent != null
                && _messageHistoryAgent != null
                && _systemInformationAgent != null
                && _appsAndTagsAgent != null
                && _featureFilter != null)
            {
                try
                {
                    // A failure to create the metrics logger is logged and tolerated.
                    // _userMetricsLogger then stays null, and every metrics call below it is
                    // skipped.
                    try
                    {
                        _userMetricsLogger = await UserMetricsAgent.GetInstanceAsync(_systemInformationAgent, _featureFilter);
                    }
                    catch (Exception ex)
                    {
                        NotificationsView.Utilities.Logger.Log(ex, "Unable to initialize User Metrics Logger");
                    }

                    // The manager receives the logger only if collection is enabled at this
                    // moment, so a later change of the setting does not reach the manager.
                    _messageManager = new MessageManager(IsMetricCollectionIsEnabled ? _userMetricsLogger : null);

                    if (_userMetricsLogger != null && IsMetricCollectionIsEnabled)
                    { _userMetricsLogger.LogEvent(MetricEventFactory.CreateAppStatusEvent(Constants.Metrics.AppStatus.Variable.Opened)); }

                    // Reads the stored count before incrementing it. On a first run the setting is
                    // missing, so previousLaunches is 0 and 1 is written back.
                    int previousLaunches = NumberOfAppLaunches;
                    NumberOfAppLaunches = previousLaunches + 1;
                    // The introduction shows while the launch count before this run is below the
                    // configured limit and the user has not accepted it.
                    IsIntroductionDisplayed = previousLaunches < Constants.NumberOfTimesToDisplayIntroduction && !UserPreferenceForOptOutOfIntroMessage;

                    // Awaited last so that the manager exists. When offline, this only records
                    // that no online load has happened yet.
                    await ProcessMessagesAsync();
                }
                catch (Exception ex)
                {
                    NotificationsView.Utilities.Logger.Log(ex, "Unable to initialize WindowViewModel");
                }
            }
        }

        /// <summary>
        /// Logs that the app was closed
        /// </summary>
        public void LogAppClosed()
        {
            try
            {
                // Pairs with the Opened event in InitializeAsync and uses the same enabled check.
                // Errors are logged instead of thrown.
                if (_userMetricsLogger != null && IsMetricCollectionIsEnabled)
                { _userMetricsLogger.LogEvent(MetricEventFactory.CreateAppStatusEvent(Constants.Metrics.AppStatus.Variable.Closed)); }
            }
            catch (Exception ex)
            {
                NotificationsView.Utilities.Logger.Log(ex, "Unable to log app closed event<{0}>", ex.Message);
            }
        }
        #endregion

        #region Private methods

        private void CloseAnyPopups()
        {
            // Each false assignment goes through a setter, so change events are raised only for
            // the popup that was actually open.
            if (IsAnyPopupOpen)
            {
                IsAboutPopupOpen = false;
                IsSettingsPopupOpen = false;
                IsDeleteConfirmationPopupOpen = false;
            }
        }

        /// <summary>
        /// These parameterless wrappers let the loading flag be handed to UiInvoker as a delegate.
        /// </summary>
        private void BeginLoading()
        {
            IsLoading = true;
        }

        private void EndLoading()
        {
            IsLoading = false;
        }

        /// <summary>
        /// Prepares the view model and the system for consuming messages
        /// </summary>
        /// <returns>a task dedicated to processing messages</returns>
        private async Task ProcessMessagesAsync()
        {
            // The manager exists only after InitializeAsync. A network change before then does
            // nothing here and leaves _hasProcessedMessagesWithInternet unchanged.
            if (_messageManager != null
                && _settingsAgent != null
                && _messageHistoryAgent != null
                && _systemInformationAgent != null
                && _appsAndTagsAgent != null)
            {
                try
                {
                    // only one pass processes messages at a time
                    await _processMessagesSemaphore.WaitAsync();

                    // The loading flag drives bindings, so it is set through UiInvoker.InvokeOnUi.
                    UiInvoker.InvokeOnUi(BeginLoading);

                    // When offline, the flag is cleared so that the next Available network event
                    // retries. The finally block still releases the semaphore and ends loading,
                    // and the current list is kept.
                    if (IsInternetAvailable == false)
                    {
                        _hasProcessedMessagesWithInternet = false;
                        return;
                    }
                    // Set before fetching, so a load that later fails still counts as done online
                    // and is not retried by network events.
                    _hasProcessedMessagesWithInternet = true;

                    // retrieve data necessary to determine if a message is applicable and the applicable action
                    AppAndTagCollection appsAndTags = await _appsAndTagsAgent.GetAppsAndTagsAsync();

                    IEnumerable<ExtendedEvritraMessage> extendedEvritraMessages = await _messageManager.GetMessagesAsync(6);

                    if (extendedEvritraMessages != null)
                    {
                        var messageViewModels = new List<EvritraMessageViewModel>();
                        // Counts only messages whose view model was built, giving each Displayed
                        // metric its 1-based position. A message that fails does not advance it.
                        int displayedCount = 0;
                        // the metrics choice reads the registry, so it is read once per load, not once per message
                        bool isDisplayedEventLogged = _userMetricsLogger != null && IsMetricCollectionIsEnabled;
                        foreach (var convertedMessage in extendedEvritraMessages)
                        {
                            try
                            {
                                // Fetched once per message, so a failure here skips only this
                                // message.
                                var machineInformation = await _systemInformationAgent.GetSystemInformationAsync();
                                var viewModel = PrepareMessageViewModel(convertedMessage, machineInformation, appsAndTags);

                                // add message observance date/times
                                int timesDisplayed = await _messageHistoryAgent.IncrementIntegerAsync(convertedMessage.Id, "TimesDisplayed");
                                await _messageHistoryAgent.SetDateAsync(convertedMessage.Id, "DateLastDisplayed", DateTime.Now);
                                // The DateAdded value stored in history is copied onto the view
                                // model.
                                var dateAdded = await _messageHistoryAgent.GetTypedValueAsync<DateTime>(convertedMessage.Id, "DateAdded");
                                viewModel.DateAdded = dateAdded;
                                // HasBeenSeen is true only when the returned counter exceeds 1.
                                // For example, 1 leaves the message marked as new and 2 marks it
                                // as seen.
                                viewModel.HasBeenSeen = timesDisplayed > 1;

                                messageViewModels.Add(viewModel);

                                displayedCount++;
                                if (isDisplayedEventLogged)
                                { _userMetricsLogger.LogEvent(MetricEventFactory.CreateMessageActionEvent(Constants.Metrics.MessageAction.Status.Displayed, convertedMessage, displayedCount)); }
                            }
                            catch (Exception ex)
                            {
                                // A failed message is logged and left out, and the rest of the
                                // batch still loads.
                                NotificationsView.Utilities.Logger.Log(ex, "Unable to create VM for message <{0}>", convertedMessage.Id);
                            }
                        }

                        // invoke the UI. collection is observable and bound to a UI list, so it has to live on the UI thread
                        UiInvoker.InvokeOnUi(() => MessageCollection = new ObservableCollection<EvritraMessageViewModel>(messageViewModels));
                    }
                }
                catch (Exception ex)
                {
                    // A failure while fetching apps, tags or messages leaves the current
                    // collection as it was.
                    NotificationsView.Utilities.Logger.Log(ex, "Unable to process messages WindowViewModel");
                }
                finally
                {
                    // Released in finally, so an offline return or an exception never blocks the
                    // next load.
                    _processMessagesSemaphore.Release();

                    UiInvoker.InvokeOnUi(EndLoading);
                }
            }
        }

        /// <summary>
        /// Logs whether metric collection was enabled or disabled
        /// </summary>
        /// <param name="isEnabled">yes metric collection is enabled</param>
        private void LogMetricCollectionStatus(bool isEnabled)
        {
            try
            {
                // Logs whichever value it receives, so both directions of a change are recorded
                // when a logger exists.
                if (_userMetricsLogger != null)
                { _userMetricsLogger.LogEvent(MetricEventFactory.CreateMetricsEnabledEvent(isEnabled ? Constants.Metrics.MetricsEnablement.Variable.Enabled : Constants.Metrics.MetricsEnablement.Variable.Disabled)); }
            }
            catch (Exception ex)
            {
                NotificationsView.Utilities.Logger.Log(ex, "Unable to log metric collection enabled or disabled<{0}>", ex.Message);
            }
        }

        private static EvritraMessageViewModel PrepareMessageViewModel(ExtendedEvritraMessage message, MachineInformation machineInformation, AppAndTagCollection appsAndTags)
        {
            // A missing message, tile or machine information throws. The caller's loop catches the
            // exception and skips the message.
            if (message == null || machineInformation == null || message.MessageContent == null || message.MessageContent.Tile == null)
            { throw new ArgumentNullException("Cannot initialize message vm with null data"); }
            // A missing locale becomes an empty string, so the extractor never receives null.
            string msgLocale = machineInformation.Locale ?? string.Empty;
            string text = null;

            Uri imageUri = null;
            string tileContent = message.MessageContent.Tile.InnerConetnt;
            // The extractor returns image addresses in Item1 and texts in Item2. Only the first of
            // each is used, and each stays null when its list is empty or nothing was extracted.
            var bindingValues = MessageDataExtractor.ExtractApplicableBindingValues(tileContent, msgLocale);
            if (bindingValues != null)
            {
                text = bindingValues.Item2.FirstOrDefault();
                imageUri = bindingValues.Item1.FirstOrDefault();
            }

            // action values
            Uri actionLocation = MessageDataExtractor.ExtractApplicableAction(message, machineInformation, appsAndTags);

            // prepare VM
            var vm = new EvritraMessageViewModel(message, text, imageUri, actionLocation);

            return vm;
        }

        /// <summary>
        /// Handles the invokation of a message's action 
        /// and updating the message's history of observance
        /// </summary>
        /// <param name="messageViewModel">the view model of the message to invoke its action</param>
        /// <returns>a task dedicated to launching the message's action on the UI thread</returns>
        private async Task HandleMessageInvocationAsync(EvritraMessageViewModel messageViewModel)
        {
            // A null view model, manager or history agent makes the call do nothing.
            if (_messageManager != null
                && _messageHistoryAgent != null
                && messageViewModel != null)
            {
                // invoke
                Uri actionLocation = messageViewModel.ActionLocation;
                // A message without an action still counts as clicked, has its history updated and
                // is removed.
                if (actionLocation != null)
                {
                    Logger.Log(Logger.LogSeverity.Information, "Ivoking message id:<{0}> action:<{1}>", messageViewModel.Id, actionLocation);
                    // Started with the string exactly as it was given, not a normalized form of
                    // the URI.
                    Process.Start(actionLocation.OriginalString);
                }
                if (_userMetricsLogger != null && IsMetricCollectionIsEnabled)
                { _userMetricsLogger.LogEvent(MetricEventFactory.CreateMessageActionEvent(Constants.Metrics.MessageAction.Status.Clicked, messageViewModel.Model, 0)); }
                // add message observance date/times
                await _messageHistoryAgent.IncrementIntegerAsync(messageViewModel.Id, "TimesClicked");
                await _messageHistoryAgent.SetDateAsync(messageViewModel.Id, "DateLastClicked", DateTime.Now);

                // delete
                var messageViewModels = new List<EvritraMessageViewModel> { messageViewModel };
                // Removed with removedByUser set to false, so no Deleted metric is logged for a
                // clicked message, while history still records the removal.
                await RemoveMessagesAsync(messageViewModels, false);
            }
        }

        /// <summary>
        /// Removes the specified messages
        /// </summary>
        /// <param name="messagesToRemove">messages to remove</param>
        /// <param name="removedByUser">yes the app is removing on the behalf of a user, not in a self-clean manner</param>
        /// <returns>a task, in which false is returned if removing a message failed</returns>
        private async Task<bool> RemoveMessagesAsync(IList<EvritraMessageViewModel> messagesToRemove, bool removedByUser)
        {
            // Starts true and is combined with each outcome using AND, so empty input returns
            // true, and one failure returns false while the remaining messages are still
            // attempted. For example, with three messages where the second fails, the result is
            // false and the first and third are removed.
            var hasRemoved = true;
            if (messagesToRemove != null && messagesToRemove.Any() && _messageManager != null)
            {
                // Walks a copy, so changes made to the passed list during the awaits do not
                // disturb enumeration. The passed list may be MessagesToRemove itself.
                foreach (var removed in messagesToRemove.ToList())
                {
                    try
                    {
                        // Only removals made on the user's behalf are logged as deletions.
                        if (removedByUser && _userMetricsLogger != null && IsMetricCollectionIsEnabled)
                        { _userMetricsLogger.LogEvent(MetricEventFactory.CreateMessageActionEvent(Constants.Metrics.MessageAction.Status.Deleted, removed.Model, 0)); }
                        var success = await _messageManager.RemoveMessageAsync(removed.Id);
                        hasRemoved = hasRemoved && success;

                        // The view model leaves the list only when the manager reports success.
                        if (success && MessageCollection.Contains(removed))
                        {
                            MessageCollection.Remove(removed);
                        }

                        // History is updated whether or not the manager succeeded, unless an
                        // exception occurred earlier in the iteration.
                        await _messageHistoryAgent.IncrementIntegerAsync(removed.Id, "TimesRemoved");
                        await _messageHistoryAgent.SetDateAsync(removed.Id, "DateLastRemoved", DateTime.Now);
                    }
                    catch (Exception)
                    {
                        hasRemoved = false;
                    }
                }
                // Removing items does not pass through the MessageCollection setter, so the
                // list-displayed flag is announced here, for example after the last message goes.
                RaisePropertyChanged("IsMessageListDisplayed");
                if (MessagesToRemove != null)
                {
                    // Clears the parked selection after any non-empty removal pass, including one
                    // started by clicking a message.
                    MessagesToRemove.Clear();
                }
            }

            return hasRemoved;
        }

        private void RegisterForNetworkStatusChanges()
        {
            // The handler's task is discarded. Failures inside it are caught and logged by the
            // handler itself.
            _networkAvailabilityMonitor.InternetStatusChanged += availability => RespondToNetworkStatusChangeAsync(availability);
        }

        /// <summary>
        /// Updates the internet availability and loads the messages once the internet becomes available
        /// </summary>
        /// <param name="availability">the new network availability</param>
        /// <returns>a task dedicated to reacting to the change</returns>
        private async Task RespondToNetworkStatusChangeAsync(NetworkAvailabilityMonitor.NetworkAvailability availability)
        {
            try
            {
                try
                {
                    // Serializes overlapping events, so availability updates and the reloads they
                    // trigger run one at a time.
                    await _respondToNetworkStatusChangeSemaphore.WaitAsync();

                    IsInternetAvailable = availability == NetworkAvailabilityMonitor.NetworkAvailability.Available;

                    // Reloads only on the first Available after an offline load attempt. For
                    // example, after an offline start the first Available loads once, and once a
                    // load has started online, later Available events do nothing.
                    if (!_hasProcessedMessagesWithInternet && availability == NetworkAvailabilityMonitor.NetworkAvailability.Available)
                    {
                        await ProcessMessagesAsync();
                    }
                }
                catch (Exception ex)
                {
                    NotificationsView.Utilities.Logger.Log(ex, "Unable to react to NetworkAvailabilityMonitor change");
                }
            }
            finally
            {
                _respondToNetworkStatusChangeSemaphore.Release();
            }
        }

        /// <summary>
        /// Determines if the user opted out of the intro message
        /// </summary>
        private bool UserPreferenceForOptOutOfIntroMessage
        {
            get
            {
                // Reads the setting once. Convert.ToBoolean turns a missing (null) value into
                // false, so an unset opt-out means the user has not opted out.
                if (_userPreferenceForOptOutOfIntroMessage == null && _settingsAgent != null)
                {
                    var introMessageData = _settingsAgent.GetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                                            Constants.Settings.Names.OptOutOfIntroMessage);
                    _userPreferenceForOptOutOfIntroMessage = Convert.ToBoolean(introMessageData);
                }

                return ((bool)_userPreferenceForOptOutOfIntroMessage);
            }
            set
            {
                // Writes through to the settings store and only then updates the cache, so both
                // agree.
                if (_settingsAgent != null)
                {
                    _settingsAgent.SetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                     Constants.Settings.Names.OptOutOfIntroMessage,
                                                     value);
                    _userPreferenceForOptOutOfIntroMessage = value;
                }
            }
        }

        /// <summary>
        /// Determines if the user opted out of having to confirm deleting
        /// </summary>
        private bool UserPreferenceForOptOutOfDeleteConfirmation
        {
            get
            {
                // Uses the same lazy read and cache as the introduction opt-out. A missing value
                // reads as false, so deletion asks for confirmation.
                if (_userPreferenceForOptOutOfDeleteConfirmation == null && _settingsAgent != null)
                {
                    var data = _settingsAgent.GetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                                Constants.Settings.Names.OptOutOfDeleteConfirmation);
                    _userPreferenceForOptOutOfDeleteConfirmation = Convert.ToBoolean(data);
                }

                return ((bool)_userPreferenceForOptOutOfDeleteConfirmation);
            }
            set
            {
                if (_settingsAgent != null)
                {
                    _settingsAgent.SetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                     Constants.Settings.Names.OptOutOfDeleteConfirmation,
                                                     value);
                    _userPreferenceForOptOutOfDeleteConfirmation = value;
                }
            }
        }

        /// <summary>
        /// Determines if the user opted out of app auto-run
        /// </summary>
        private bool UserPreferenceForOptOutOfAutoRun
        {
            get
            {
                // A missing value reads as false, so IsAutoRunEnabled reports true.
                if (_userPreferenceForOptOutOfAutoRun == null && _settingsAgent != null)
                {
                    var data = _settingsAgent.GetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                                Constants.Settings.Names.OptOutOfAutoRun);
                    _userPreferenceForOptOutOfAutoRun = Convert.ToBoolean(data);
                }

                return ((bool)_userPreferenceForOptOutOfAutoRun);
            }
            set
            {
                if (_settingsAgent != null)
                {
                    _settingsAgent.SetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                     Constants.Settings.Names.OptOutOfAutoRun,
                                                     value);
                    _userPreferenceForOptOutOfAutoRun = value;
                }
            }
        }

        /// <summary>
        /// Determines if the system opted out of metrics
        /// </summary>
        private ActiveDirectoryResults SystemPreferenceForMetricCollection
        {
            get
            {
                var results = new ActiveDirectoryResults();
                
                // Without a checker, a default-constructed result is returned.
                if (_activeDirectoryEnablementChecker != null)
                {
                    results = _activeDirectoryEnablementChecker.IsMetricCollectionDisabled();
                }
                return results;
            }
        }

        private bool IsUserPreferenceForMetricCollectionSet
        {
            get
            {
                // Reads the store on every call, with no cache. A stored value of any kind, even
                // false, counts as set.
                bool isPreferenceSet = false;

                if(_settingsAgent != null)
                {
                    var data = _settingsAgent.GetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                                Constants.Settings.Names.OptOutOfMetricCollection);
                    isPreferenceSet = (data != null);
                }
                return isPreferenceSet;
            }
        }


        /// <summary>
        /// Determines if the user opted out of metrics
        /// </summary>
        private bool UserPreferenceForMetricCollection
        {
            get
            {
                // Cached after the first read. A missing value reads as false, meaning not opted
                // out.
                if (_userPreferenceForMetricCollection == null && _settingsAgent != null)
                {
                    var data = _settingsAgent.GetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                                Constants.Settings.Names.OptOutOfMetricCollection);
                    _userPreferenceForMetricCollection = Convert.ToBoolean(data);
                }

                return ((bool)_userPreferenceForMetricCollection);
            }
            set
            {
                if (_settingsAgent != null)
                {
                    _settingsAgent.SetContainerValue(Constants.Settings.Locations.BaseLocation,
                                                     Constants.Settings.Names.OptOutOfMetricCollection,
                                                     value);
                        _userPreferenceForMetricCollection = value;
                        LogMetricCollectionStatus(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of times the app has been launched
        /// </summary>
        private int NumberOfAppLaunches
        {
            get
            {
                // A missing count reads as 0, and the value is cached after the first read.
                if (_numberOfAppLaunches == null && _settingsAgent != null)
                {
                    var data = _settingsAgent.GetContainerValue(Constants.Settings.Locations.BaseLocation, Constants.Settings.Names.NumberOfLaunches);
                    _numberOfAppLaunches = Convert.ToInt32(data ?? 0);
                }

                return (_numberOfAppLaunches ?? 0);
            }
            set
            {
                // Writes the store before updating the cache, so the next read returns the new
                // count without touching the store.
                _settingsAgent.SetContainerValue(Constants.Settings.Locations.BaseLocation, Constants.Settings.Names.NumberOfLaunches, value);
                _numberOfAppLaunches = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating which messages should be removed upon request
        /// </summary>
        private IList<EvritraMessageViewModel> MessagesToRemove { get; set; }
        #endregion
    }
}
