using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NotificationsView.Model.Messaging;

namespace NotificationsView.Services.Messaging
{
    /// <summary>
    /// interface of the message repository
    /// </summary>
    public interface IMessageRepository
    {
        /// <summary>
        /// Adds the specified new message.
        /// </summary>
        /// <param name="newMessage">The new message.</param>
        /// <returns>returns true if inserted successfully else false.</returns>
        Task<bool> AddMessageAsync(ExtendedEvritraMessage newMessage);

        /// <summary>
        /// Adds the multiple messages in a single transaction.
        /// </summary>
        /// <param name="newMessages">The new messages.</param>
        /// <returns>returns true if successfully inserted else false.</returns>
        Task<bool> AddMultipleMessageAsync(IList<ExtendedEvritraMessage> newMessages);

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>returns the message.</returns>
        Task<ExtendedEvritraMessage> GetMessageAsync(Guid id);

        /// <summary>
        /// Deletes the message.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>returns true if deleted successfully</returns>
        Task<bool> DeleteMessageAsync(Guid id);

        /// <summary>
        /// Deletes all messages.
        /// </summary>
        /// <returns>true if delete all was successful else false.</returns>
        Task<bool> DeleteAllMessagesAsync();

        /// <summary>
        /// Gets all messages.
        /// </summary>
        /// <returns>Returns a collection of all messages.</returns>
        Task<IEnumerable<ExtendedEvritraMessage>> GetAllAsync();

        /// <summary>
        /// Update the specific message.
        /// </summary>
        /// <param name="messageReplacement">The message.</param>
        /// <returns>true if update was successful else false.</returns>
        Task<bool> UpdateMessageAsync(ExtendedEvritraMessage messageReplacement);
    }
}
