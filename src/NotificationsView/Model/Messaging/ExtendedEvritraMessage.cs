using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Evritra.Modern.CoreTypes.Models.Messaging;
using Evritra.Modern.CoreTypes;

namespace NotificationsView.Model.Messaging
{
    /// <summary>
    /// The NotifcationsView specific POCO for Evritra Messages.  Delegates to the Modern CoreTypes EvritraMessage.
    /// </summary>
    [XmlRoot("EvritraMessage", Namespace = "")]
    [DataContract(Name = "EvritraMessage", Namespace = "")]
    public class ExtendedEvritraMessage : EvritraMessage
    {
        public ExtendedEvritraMessage()
        { }

        public ExtendedEvritraMessage(string name)
            : this(name, Guid.NewGuid()) { }

        public ExtendedEvritraMessage(string name, Guid id)
        {
            this.FriendlyName = name;
            this.Id = id;
        }

        
        /// <summary>
        /// Converts the underlying messages DateCreated into a properlry formatted DateTime object.
        /// </summary>
        [IgnoreDataMember]
        public DateTime FormattedDateCreated
        {
            // Parsed again on every read; an empty or unparseable stamp gives DateTime.MinValue.
            get { return ConvertStringToDate(this.DateCreated); }
        }

        /// <summary>
        /// Converts the underlying messages DateExpired into a properlry formatted DateTime object.
        /// </summary>
        [IgnoreDataMember]
        public DateTime FormattedDateExpired
        {
            get { return ConvertStringToDate(this.DateExpired); }
        }

        /// <summary>
        ///  Date when possible that a notification will display if the DisplayDate > DateExpired then the notification will not display
        ///  It will first with the current date, if it is the display date, then it will display.
        ///  Although it is not on the XSD currently it is an element to the notification.
        /// </summary>
        [IgnoreDataMember]
        public DateTime FormattedDateAdded { get; set; }

        /// <summary>
        ///Validates a given ExtendedEvritraMessage instance is valid based on it's properties
        /// </summary>
        /// <param name="message">The ExtendedEvritraMessage message instance to validate</param>
        /// <returns>true if the message is valid, false otherwise</returns>
        public static bool IsValid(ExtendedEvritraMessage message)
        {
            if (message != null)
            {
                // A missing or unparseable expiry reads as MinValue and fails, while a missing
                // creation date reads as MinValue and passes. Both bounds are strict, and
                // FormattedDateAdded is not checked.
                return message.FormattedDateExpired > DateTime.Now && message.FormattedDateCreated < DateTime.Now;
            }

            return false;
        }

        private static DateTime ConvertStringToDate(string dateStamp)
        {
            // MinValue doubles as the "not parsed" marker that triggers the fallback below.
            DateTime convertedDateTime = DateTime.MinValue;

            if (!string.IsNullOrWhiteSpace(dateStamp))
            {
                try
                {
                    // DateFormat is tried first, then DateTimeFormat. Parse errors are swallowed,
                    // and both attempts use the invariant culture so the user's locale has no
                    // effect.
                    convertedDateTime = DateTime.ParseExact(dateStamp, Evritra.Modern.CoreTypes.Constants.DateFormat, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                { }

                if (convertedDateTime == DateTime.MinValue)
                {
                    try
                    {
                        convertedDateTime = DateTime.ParseExact(dateStamp, Evritra.Modern.CoreTypes.Constants.DateTimeFormat, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    { }
                }
            }

            return convertedDateTime;
        }
    }
}
