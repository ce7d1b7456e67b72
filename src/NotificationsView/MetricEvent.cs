using System.Collections.Generic;
using Evritra.MetricCollectionSDK;

namespace NotificationsView
{
    /// <summary>
    /// A POCO container object that represents a Metric Event instance.  This adapts and abstracts Notifications implementation to 
    /// align with the required MetricEvent structure of the Metric Collection Agent call to LogEvent
    /// </summary>
    public class MetricEvent
    {
        /// <summary>
        /// Ctor responsible for creating a MetricEvent instance that can be used to log an event.
        /// </summary>
        /// <param name="eventId">The integer based ID of this event.  Must align with the SiteCatalyst metric id. Sample Values 1, 2, 3, 4, 5, etc.</param>
        /// <param name="eventVariables">A list of <see cref="Evritra.MetricCollectionSDK.eVarElement"/> which must be valid. For example, you MUST provide eVarElements up to and including 
        /// the highest eVar value you map for an event.</param>
        public MetricEvent(int eventId, IEnumerable<eVarElement> eventVariables)
        {
            this.EventId = eventId;
            // Stored as given without a null check; a null list only shows up later through
            // IsValid.
            this.EventVariables = eventVariables;
        }

        /// <summary>
        /// Private constructor to enforce Factory pattern
        /// </summary>
        private MetricEvent()
        { }

        /// <summary>
        /// The Id of the event, should align with the event id in SiteCatalyst.  Sample values include 1, 2, 3, etc. 
        /// </summary>
        public int EventId { get; private set; }

        /// <summary>
        /// The variables associated with the particular site catalyst event.  In addition to SiteCatalyst Event (ex. App Status)
        /// we can further add Variables (ex. App Opened) which will provide more details to the KPI's.
        /// See Also: SiteCatalyst e-var (http://help.adobe.com/en_US/SiteCatalyst/14.0/help/admin/m_admin_conversion_event_evars.htm)
        /// </summary>
        public IEnumerable<eVarElement> EventVariables { get; set; }

        /// <summary>
        /// Validates if the MetricEvent instance is null or not, primarily for use before calling Metric Collection methods.
        /// </summary>
        /// <returns>True if the MetricEvent instance is valid for use.  Otherwise False.</returns>
        public bool IsValid()
        {
            // Zero counts as a valid id and only negatives fail, so a default EventId of 0 passes.
            // The empty instance is rejected only because EventVariables is null.
            return EventId >= 0 && EventVariables != null;
        }

        /// <summary>
        /// Gets an instance of MetricEvent representing an Empty instance.  This instance is invalid for use with any calling method.
        /// </summary>
        /// <returns></returns>
        public static MetricEvent GetEmpty()
        {
            // The result has EventId 0 and null EventVariables. Because the EventVariables setter
            // is public, assigning a list later turns it into a valid event with id 0.
            return new MetricEvent();
        }
    }
}
