// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
using System;
using Evritra.Modern.CoreTypes.Models.AppTagList;
using Evritra.Modern.CoreTypes.Models.SystemInformation;
using Evritra.Modern.CoreTypes.Services.EligibilityFilter;

namespace Evritra.Modern.CoreTypes.Models.Messaging
{
    /// <summary>
    /// A message that the host service drops for the user, as read from and written to its XML file.
    /// </summary>
    public class EvritraMessage
    {
        /// <summary>
        /// The message's unique id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The message's name.
        /// </summary>
        public string FriendlyName { get; set; }

        /// <summary>
        /// The date from which the message may show, in <see cref="Constants.DateFormat"/> or <see cref="Constants.DateTimeFormat"/>.
        /// </summary>
        public string DateCreated { get; set; }

        /// <summary>
        /// The date from which the message no longer shows, in <see cref="Constants.DateFormat"/> or <see cref="Constants.DateTimeFormat"/>.
        /// </summary>
        public string DateExpired { get; set; }

        /// <summary>
        /// The message's rank: lower values show first.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Who published the message.
        /// </summary>
        public string Publisher { get; set; }

        /// <summary>
        /// What the message shows.
        /// </summary>
        public MessageContent MessageContent { get; set; }

        /// <summary>
        /// Decides whether a message applies to this machine and user.
        /// </summary>
        /// <returns>false when the history shows the message was removed or clicked before, true otherwise.</returns>
        /// <exception cref="EligibilityException">There is no machine information to decide on.</exception>
        public static bool IsApplicable(EvritraMessage message, MachineInformation machineInformation, AppAndTagCollection appsAndTags, MessageHistory history)
        {
            if (machineInformation == null)
            {
                throw new EligibilityException("No machine information to decide on");
            }

            return history == null || (history.TimesRemoved == 0 && history.TimesClicked == 0);
        }
    }

    /// <summary>
    /// The content of a message.
    /// </summary>
    public class MessageContent
    {
        /// <summary>
        /// The tile that the message list shows.
        /// </summary>
        public Tile Tile { get; set; }
    }

    /// <summary>
    /// A message's tile.
    /// </summary>
    public class Tile
    {
        /// <summary>
        /// The tile's XML as text, read by <see cref="Services.MessageDataExtractor"/>.
        /// </summary>
        public string InnerConetnt { get; set; }
    }
}
