// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
using System;

namespace Evritra.Modern.CoreTypes.Models.Messaging
{
    /// <summary>
    /// What has happened to a message so far.
    /// </summary>
    public class MessageHistory
    {
        /// <summary>How often the message was clicked.</summary>
        public int TimesClicked { get; set; }

        /// <summary>How often the message was toasted.</summary>
        public int TimesToasted { get; set; }

        /// <summary>How often the message was added.</summary>
        public int TimesAdded { get; set; }

        /// <summary>How often the message was displayed.</summary>
        public int TimesDisplayed { get; set; }

        /// <summary>How often the message was removed.</summary>
        public int TimesRemoved { get; set; }

        /// <summary>When the message was last toasted.</summary>
        public DateTime DateLastToasted { get; set; }

        /// <summary>When the message was last clicked.</summary>
        public DateTime DateLastClicked { get; set; }

        /// <summary>When the message was added.</summary>
        public DateTime DateAdded { get; set; }

        /// <summary>When the message was last removed.</summary>
        public DateTime DateRemoved { get; set; }

        /// <summary>Whether the message has been displayed.</summary>
        public bool HasBeenDisplayed { get; set; }
    }
}
