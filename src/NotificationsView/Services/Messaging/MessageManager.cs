/*
 * Selects which stored messages to show. It gathers device information, installed app tags and
 * every stored message, and keeps those that pass the validity and eligibility checks against
 * their stored history. It then attaches each kept message's recorded add date, sorts by priority
 * and recency, and caps the count. Each message that makes the cut is reported to the metrics
 * agent as queued, with its 1-based position. Failures are logged rather than thrown, so callers
 * get null or false instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Models.Messaging;
using Evritra.Modern.CoreTypes.Services.EligibilityFilter;
using NotificationsView.Model.Messaging;
using NotificationsView.Services.AppTagList;
using NotificationsView.Services.SystemInformation;
using NotificationsView.Services.Settings;
using NotificationsView.Utilities;

namespace NotificationsView.Services.Messaging
{
    public class MessageManager
    {
        private readonly IMessageHistoryAgent _messageHistoryAgent;

        private readonly IMessageRepository _messageRepository;
        private readonly ISystemInformationAgent _systemInformationAgent;
        private readonly IAppTagListAgent _appTagAgent;
        private readonly ISettingsAgent settingsAgent;
        private IUserMetricsAgent _userMetricsLogger;
        #region ctors

        /// <summary>
        /// The history agent is built on a fresh per-user registry settings agent, while the
        /// repository, system information and tag list come from static GetInstance calls;
        /// userMetricsAgent may be null because metrics are only logged through a null-conditional
        /// call.
        /// </summary>
        public MessageManager(IUserMetricsAgent userMetricsAgent)
        {
            _userMetricsLogger             = userMetricsAgent;
            settingsAgent                  = new RegistrySettingsAgent();
            _messageHistoryAgent           = new MessageHistoryAgent(settingsAgent);
            _messageRepository             = FileBasedMessageRepository.GetInstance();
            _systemInformationAgent      = SystemInformationAgent.GetInstance();
            _appTagAgent                   = AppTagListAgent.GetInstance();
        }

        #endregion

        #region public methods

        /// <summary>
        /// May return null if gathering or filtering failed as a whole; callers must check before
        /// enumerating.
        /// </summary>
        public async Task<IEnumerable<ExtendedEvritraMessage>> GetMessagesAsync(int maxNumber)
        {
            return await GetApplicablePrioritizedMessagesAsync(maxNumber);
        }

        /// <summary>
        /// Returns false when there is no repository, when the repository reports nothing deleted,
        /// or when deletion throws (the exception is only logged).
        /// </summary>
        public async Task<bool> RemoveMessageAsync(Guid id)
        {
            var deleted = false;
            try
            {
                if (_messageRepository != null)
                {
                    deleted = await _messageRepository.DeleteMessageAsync(id);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to remove messages with id: {0}", id);
            }
            return deleted;
        }

        #endregion

        #region private methods

        private async Task<IEnumerable<ExtendedEvritraMessage>> GetApplicablePrioritizedMessagesAsync(int maxNumber)
        {
            IList<ExtendedEvritraMessage> prioritized = null;
            try
            {
                // Throwing here lands in the outer catch, so a missing dependency yields a logged
                // error and a null result rather than an exception to the caller.
                if (_messageRepository == null || _systemInformationAgent == null || _appTagAgent == null)
                {
                    throw new MissingMemberException("A dependency for MessageManager is null");
                }

                // Collect all available info
                var deviceInfo = await _systemInformationAgent.GetSystemInformationAsync();
                var deviceInstalledAppTags = await _appTagAgent.GetAppsAndTagsAsync();
                var messages = await _messageRepository.GetAllAsync();

                if (messages != null)
                {
                    var applicable = new List<ExtendedEvritraMessage>();
                    foreach (var message in messages)
                    {
                        // The per-message try keeps one bad message from aborting the loop; it is
                        // logged and skipped while the rest are still evaluated.
                        try
                        {
                            var isApplicable = false;
                            if (ExtendedEvritraMessage.IsValid(message))
                            {
                                // History is read only for valid messages, since the eligibility
                                // check needs it alongside device info and app tags.
                                var messageHistory = await _messageHistoryAgent.GetMessageHistoryAsync(message.Id);
                                isApplicable = EvritraMessage.IsApplicable(message, deviceInfo, deviceInstalledAppTags, messageHistory);
                            }

                            if (isApplicable)
                            {
                                // The date load swallows its own errors, so a message with an
                                // unreadable date is still added, just without FormattedDateAdded
                                // set.
                                await LoadMessageHistoryAsync(message);
                                applicable.Add(message);
                            }

                            if (!isApplicable)
                            {
                                Logger.Log(Logger.LogSeverity.Information, string.Format("Message <{0}> was deemed not applicable", message.Id));
                            }
                        }
                        catch (EligibilityException eligibilityException)
                        {
                            // An eligibility exception counts as an ordinary rejection and is
                            // logged at Information level, not as an error.
                            Logger.Log(Logger.LogSeverity.Information, "Message  <{0}> not applicable because: {1}", message == null ? "null" : message.Id.ToString(), eligibilityException.Message);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(ex, "Unable to process message <{0}>", message == null ? "null" : message.Id.ToString());
                        }
                    }

                    // Sort and prioritize them
                    prioritized = applicable.OrderBy(m => m.Priority).ThenByDescending(m => m.FormattedDateAdded).Take(maxNumber).ToList();
                    // Positions are 1-based: with priorities 2, 1, 1 and maxNumber 2, the two
                    // priority-1 messages are kept, newest date first, and logged as positions 1
                    // and 2.
                    for (var position = 1; position <= prioritized.Count; position++)
                    {
                        _userMetricsLogger?.LogEvent(MetricEventFactory.CreateMessageActionEvent(Constants.Metrics.MessageAction.Status.Queued, prioritized[position - 1], position));
                    }
                }

                // Covers both a null repository result and no message passing the filters,
                // including maxNumber of zero or less, where Take yields nothing.
                if (prioritized == null || !prioritized.Any())
                {
                    Logger.Log(Logger.LogSeverity.Warning, "Unable to locate any applicable messages");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to retrieve prioritized messages");
            }

            return prioritized;
        }


        private async Task<IEnumerable<ExtendedEvritraMessage>> GetAllMessagesAsync()
        {
            IEnumerable<ExtendedEvritraMessage> result = null;
            if (_messageRepository != null)
            {
                result = await _messageRepository.GetAllAsync();
            }
            return result;
        }

        /// <summary>
        /// Sets FormattedDateAdded from the history value "DateAdded", parsed with the history
        /// agent's fixed format in the invariant culture; returns true only when a non-minimum date
        /// was applied.
        /// </summary>
        private async Task<bool> LoadMessageHistoryAsync(ExtendedEvritraMessage message)
        {            
            var result = false;
            try
            {
                var dateValueRaw = DateTime.MinValue;
                var dateValue = await _messageHistoryAgent.GetValueAsync(message.Id, "DateAdded");
                if (dateValue != null)
                {
                    dateValueRaw = DateTime.ParseExact(dateValue as string, MessageHistoryAgent.Constants.DateTimeFormat, CultureInfo.InvariantCulture);
                    // A stored value that parses to DateTime.MinValue is treated as absent, so the
                    // message keeps its existing date.
                    if (dateValueRaw != DateTime.MinValue)
                    {                        
                        message.FormattedDateAdded = dateValueRaw;
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e, "Unable to load message history for message <{0}>", message.Id);
            }

            return result;
        }
        #endregion
    }
}
