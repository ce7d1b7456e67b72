/*
 * Keeps per-message notification history (click, toast, add, display and remove counters, dates
 * and a displayed flag) in a settings container that ISettingsAgent keeps for each message id.
 * Every read and write goes through GetPathToMessage, so all settings for one message share one
 * container path. GetMessageHistoryAsync reads the whole container into a MessageHistory.
 * GetValueAsync, SetValueAsync and IncrementIntegerAsync work on single settings.
 * GetTypedValueAsync converts a raw value with a helper picked by the requested type. Dates are
 * written as formatted strings, because the typed date reader only accepts strings.
 */
using Evritra.Modern.CoreTypes.Models.Messaging;
using static NotificationsView.Constants.Settings;
using NotificationsView.Services.Settings;
using NotificationsView.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NotificationsView.Services.Messaging
{
    internal class MessageHistoryAgent : IMessageHistoryAgent
    {
        private readonly ISettingsAgent _settingsAgent;

        #region Static Methods
        /// <summary>
        /// The container path is the base location, then the history folder, then the message Guid
        /// in its default hyphenated form, so each message has its own container.
        /// </summary>
        private static string GetPathToMessage(Guid messageId)
        {
            return System.IO.Path.Combine(Locations.BaseLocation, Constants.SettingsFolder, messageId.ToString());
        }
        private static T GetNullableTyped<T>(object v)
        {
            T result = default(T);

            // `is int?` is true only for a boxed int that is not null, so a stored string such as
            // "5" gives default(T), which is 0 when T is int.
            if (v is int?)
            {
                result = (T)v;
            }

            return result;
        }
        private static T GetStringTyped<T>(object v)
        {
            T result = default(T);

            // A value that is not a string makes `as` return null, and IsNullOrWhiteSpace then
            // counts it as blank, so the result stays default(T).
            if (v != null && !string.IsNullOrWhiteSpace(v as string))
            {
                result = (T)v;
            }

            return result;
        }
        private static T GetBoolTyped<T>(object v)
        {
            T result = default(T);

            if (v != null)
            {
                // The double cast through object lets the bool result be returned as T.
                // Convert.ToBoolean also accepts strings such as "True".
                result = (T)(object)Convert.ToBoolean(v);
            }

            return result;
        }
        private static T GetDateTimeTyped<T>(object v)
        {
            T result = default(T);

            // Only a non-blank string is converted. A stored boxed DateTime gives default(T),
            // DateTime.MinValue, which is why SetDateAsync stores dates as strings.
            if (v != null && !string.IsNullOrWhiteSpace(v as string))
            {
                result = (T)(object)Convert.ToDateTime(v);
            }

            return result;
        }
        internal static class Constants
        {
            public const string SettingsFolder = "MessageHistory";
            /// <summary>
            /// The format has no fractional seconds or offset, so a date read back loses its
            /// milliseconds and time-zone kind.
            /// </summary>
            public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        }
        #endregion Static Methods

        public MessageHistoryAgent(ISettingsAgent settingsAgent)
        {
            if (settingsAgent == null) { throw new ArgumentNullException("settingsAgent"); }

            _settingsAgent = settingsAgent;
        }

        /// <summary>
        /// Runs synchronously and wraps the result in a completed task. Returns null when the
        /// message has no container or the container is empty.
        /// </summary>
        public Task<MessageHistory> GetMessageHistoryAsync(Guid messageId)
        {
            MessageHistory result = null;

            object timesClicked = 0;
            object timesToasted = 0;
            object timesAdded = 0;
            object timesDisplayed = 0;
            object timesRemoved = 0;
            object hasBeenDisplayed = false;
            object dateAdded = DateTime.MinValue;
            object dateLastRemoved = DateTime.MinValue;
            object dateLastToasted = DateTime.MinValue;
            object dateLastClicked = DateTime.MinValue;

            //get the container (settings for the current message) from the settings agent
            var container = _settingsAgent.GetContainerValues(GetPathToMessage(messageId));

            //do we actually have settings for this message
            var hasHistory = container != null && container.Any();

            //if there is no history then there is nothing to do here
            if (hasHistory)
            {
                //if we have a container with history then get the settings
                container.TryGetValue("TimesClicked", out timesClicked);
                // TryGetValue sets its out argument to null when a key is missing. The `??`
                // fallbacks below then supply 0, MinValue or false.
                container.TryGetValue("TimesToasted", out timesToasted);
                container.TryGetValue("TimesAdded", out timesAdded);
                container.TryGetValue("TimesDisplayed", out timesDisplayed);
                container.TryGetValue("TimesRemoved", out timesRemoved);
                container.TryGetValue("DateLastToasted", out dateLastToasted);
                container.TryGetValue("DateAdded", out dateAdded);
                container.TryGetValue("DateLastRemoved", out dateLastRemoved);
                container.TryGetValue("DateLastClicked", out dateLastClicked);
                container.TryGetValue("HasBeenDisplayed", out hasBeenDisplayed);

                //create an instance of the settings and set the container value for them
                result = new MessageHistory()
                {
                    //actual settings for display and counters and stuff
                    TimesClicked = Convert.ToInt32(timesClicked ?? 0),
                    TimesToasted = Convert.ToInt32(timesToasted ?? 0),
                    TimesAdded = Convert.ToInt32(timesAdded ?? 0),
                    TimesDisplayed = Convert.ToInt32(timesDisplayed ?? 0),
                    TimesRemoved = Convert.ToInt32(timesRemoved ?? 0),

                    //settings for time, and stuff
                    DateLastToasted = Convert.ToDateTime(dateLastToasted ?? DateTime.MinValue),
                    DateLastClicked = Convert.ToDateTime(dateLastClicked ?? DateTime.MinValue),
                    DateAdded = Convert.ToDateTime(dateAdded ?? DateTime.MinValue),
                    DateRemoved = Convert.ToDateTime(dateLastRemoved ?? DateTime.MinValue),

                    //settings for logic n stuff
                    HasBeenDisplayed = Convert.ToBoolean(hasBeenDisplayed ?? false)
                };
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Only exactly int, string, bool and DateTime are supported. Any other T, including int?,
        /// throws TypeAccessException, but only after the value has been fetched.
        /// </summary>
        public async Task<T> GetTypedValueAsync<T>(Guid messageId, string settingName)
        {
            var functionMap = new Dictionary<Type, Func<object, T>>();
            functionMap.Add(typeof(int), GetNullableTyped<T>);
            functionMap.Add(typeof(string), GetStringTyped<T>);
            functionMap.Add(typeof(bool), GetBoolTyped<T>);
            functionMap.Add(typeof(DateTime), GetDateTimeTyped<T>);

            T result = default(T);

            var obj = await GetValueAsync(messageId, settingName);
            if (functionMap.ContainsKey(typeof(T)))
            {
                var mapFunction = functionMap[typeof(T)];

                // Each helper is called only for the T that matches its key, so the casts inside
                // the helpers match the requested type.
                result = mapFunction(obj);
            }
            else
            {
                throw new TypeAccessException(string.Format("Type {0} not supported", typeof(T)));
            }

            return result;
        }

        public Task<bool> SetValueAsync(Guid messageId, string settingName, object value)
        {
            // The store call runs on a pool thread. Any exception is logged and reported as false
            // instead of faulting the task.
            return Task.Factory.StartNew<bool>(() =>
            {
                var result = false;
                try
                {
                    if (_settingsAgent != null)
                    {
                        result = _settingsAgent.SetContainerValue(GetPathToMessage(messageId), settingName, value);
                    }
                }
                catch (Exception e)
                {
                    // Format placeholder {0} takes messageId and {1} takes the setting name, which
                    // is printed as "null" when the name is missing.
                    Logger.Log(e, "Unable to SET history setting <{1}> for message: <{0}>", messageId, settingName ?? "null");
                }

                return result;
            });
        }

        public Task<object> GetValueAsync(Guid messageId, string settingName)
        {
            // Returns null both when the setting is missing and when reading it throws, so callers
            // cannot tell the two cases apart.
            return Task.Factory.StartNew<object>(() =>
            {

                object value = null;

                try
                {
                    if (_settingsAgent != null)
                    {
                        value = _settingsAgent.GetContainerValue(GetPathToMessage(messageId), settingName);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(e, "Unable to GET history setting <{1}> for message: <{0}>", messageId, settingName ?? "null");
                }

                return value;
            });
        }

        public async Task<int> IncrementIntegerAsync(Guid messageId, string settingName)
        {
            var result = 0;
            try
            {
                var oldVal = await GetValueAsync(messageId, settingName);

                // A missing or non-int value counts as 0. For example, a stored 3 becomes 4, and a
                // stored string "3" becomes 1.
                result = (oldVal as int?) ?? 0;
                result += 1;

                // Writes through the settings agent directly rather than SetValueAsync. A failed
                // write returns 0, the same value returned after an exception.
                if (!_settingsAgent.SetContainerValue(GetPathToMessage(messageId), settingName, result))
                {
                    result = 0;
                }
            }
            catch (Exception e)
            {
                Logger.Log(e, "Unable to increment history setting <{1}> for message: <{0}>", messageId, settingName ?? "null");
            }

            return result;
        }

        #region SetMethods
        public Task<bool> SetDateAsync(Guid messageId, string settingName, DateTime value)
        {
            // Stores the date as a string in Constants.DateTimeFormat so that
            // GetTypedValueAsync<DateTime> and GetMessageHistoryAsync can parse it back with
            // Convert.ToDateTime.
            return this.SetValueAsync(messageId, settingName, value.ToString(Constants.DateTimeFormat));
        }
        #endregion SetMethods
    }
}
