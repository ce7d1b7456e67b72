using System;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Models.Messaging;
using NotificationsView.Model.Messaging;

namespace NotificationsView.Services.Messaging
{
    /// <summary>
    /// Per-message tracking store keyed by message id. Each message carries named settings that can
    /// be read, written, incremented or date-stamped. Message ID and Initial Creation Date are
    /// read-only and are not written through SetValueAsync. GetValueAsync returns the stored object
    /// as is, while GetTypedValueAsync is for callers that already know the stored type.
    /// </summary>
    internal interface IMessageHistoryAgent
    {
        /// <summary>
        /// Retrieves the tracking information for given notification message.
        /// </summary>
        /// <param name="messageId">The notification message id.</param>
        /// <returns>return an instance of <see cref="MessageHistory"/></returns>
        Task<MessageHistory> GetMessageHistoryAsync(Guid messageId);

        /// <summary>
        /// Sets the value of the setting against the notification message, settings not supported by 
        /// this method are Message ID and Initial Creation Date (these settings are always readonly).
        /// </summary>
        /// <param name="messageId">The notification message id.</param>
        /// <param name="settingName">The setting name.</param>
        /// <param name="value">The setting value.</param>
        /// <returns>returns true if successfully updated the setting else false.</returns>
        Task<bool> SetValueAsync(Guid messageId, string settingName, object value);

        /// <summary>
        /// Gets the value of the setting against the notification message.
        /// </summary>
        /// <typeparam name="T">The type of the setting value expected.</typeparam>
        /// <param name="messageId">The message id.</param>
        /// <param name="settingName">The setting name.</param>
        /// <returns>returns the value as unboxed object.</returns>
        Task<T> GetTypedValueAsync<T>(Guid messageId, string settingName);

        /// <summary>
        /// Gets the value of the setting against the notification message.
        /// </summary>
        /// <param name="messageId">The message id.</param>
        /// <param name="settingName">The setting name.</param>
        /// <returns>returns the value as unboxed object.</returns>
        Task<object> GetValueAsync(Guid messageId, string settingName);

        /// <summary>
        /// Increments the value of the integer setting against the notification message.
        /// </summary>
        /// <param name="messageId">The message id.</param>
        /// <param name="settingName">Name of the setting.</param>
        /// <returns>returns the value after increment.</returns>
        Task<int> IncrementIntegerAsync(Guid messageId, string settingName);

        /// <summary>
        /// Sets the value date setting against the notification message.
        /// </summary>
        /// <param name="messageId">The message id.</param>
        /// <param name="settingName">The setting name.</param>
        /// <param name="value">The value.</param>
        /// <returns>returns true if successfully updated</returns>
        Task<bool> SetDateAsync(Guid messageId, string settingName, DateTime value);
    }
}
