using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Linq;
using NotificationsView.Utilities;
using Evritra.Modern.CoreTypes.Models.SystemInformation;
using NotificationsView.Services.SystemInformation;
using Evritra.MetricCollectionSDK;

namespace NotificationsView
{
    /// <summary>
    /// User Behavioral Metrics tracking class.  MUST BE IMMUTABLE -- Metrics are eventually consistent, behavior must be same.
    /// 
    /// Responsible for tracking events and sending them to metrics agent.
    /// </summary>
    public class UserMetricsAgent : IUserMetricsAgent
    {
        /// <summary>
        /// The static instance for Singleton pattern.
        /// </summary>
        private static IUserMetricsAgent _instance;
        private readonly EvritraMetricCollectionCSharp _metricCollectionWriter;
        /// <summary>
        /// Set behavior for IUserMetricsAgent on creation.  Should never change for lifetime of application.
        /// Singleton anti-pattern
        /// </summary>
        private bool _isMetricsEnabled;
        /// <summary>
        /// Returns a static instance of the UserMetricsAgent or creates one given the required dependencies
        /// </summary>
        /// <param name="systemInformationAgent">Used to load the machine information to provide context the metric</param>
        /// <returns>The static instance created upon the first call of this method.  Returns the same static instance for all subsequent calls.</returns>
        public static async Task<IUserMetricsAgent> GetInstanceAsync(ISystemInformationAgent systemInformationAgent, IFeatureFilter featureFilter)
        {
            // The arguments are used only on the call that creates the instance. Later calls
            // return the cached instance whatever is passed, including null.
            if (_instance == null)
            {
                if (systemInformationAgent == null || featureFilter == null)
                {
                    throw new ArgumentNullException("UserMetricLogger requires dependencies not null");
                }

                // Machine information and the feature flag are read once here, so the metric
                // context and enablement stay fixed for the process lifetime.
                var machineInformation = await systemInformationAgent.GetSystemInformationAsync();

                var isMetricsEnabled = featureFilter.IsFeatureEnabled(Constants.RegistryConstants.MetricCollectionKey);
                _instance = new UserMetricsAgent(machineInformation, isMetricsEnabled);
            }

            return _instance;
        }

        
        /// <summary>
        /// Private constructor for Singleton pattern
        /// </summary>
        /// <param name="machineInformation">The IMController MachineInformation instance used to draw context for the metric.  Manufacturer, Type-Machine-Model, Version, etc.</param>
        private UserMetricsAgent(MachineInformation machineInformation, bool isMetricsEnabled)
        {
            var isProduction = false;
            // machineInformation must be non-null, because its members are read below without a
            // check.
            _isMetricsEnabled = isMetricsEnabled;

            var appVersionText = GetApplicationVersionText();
            _metricCollectionWriter = new EvritraMetricCollectionCSharp(
                                           applicationName: Constants.Metrics.AppName,
                                           version: appVersionText,
                                           mtm: machineInformation.MTM,
                                           brand: machineInformation.Brand.ToString(),
                                           subBrand: machineInformation.SubBrand,
                                           family: machineInformation.Family,
                                           country: machineInformation.CountryCode,
                                           locale: machineInformation.Locale,
                                           reportSuiteId: Constants.Metrics.ReportSuiteId,
                                           isProduction: isProduction);
        }

        /// <summary>
        /// Log an event given the <see cref="MetricEvent"/> details to the MetricCollectionSDK.
        /// </summary>
        /// <param name="eventDetails">The MetricEvent details, including EventId and EventVariables</param>
        /// <returns>True if event was logged successfully, otherwise false</returns>
        public bool LogEvent(MetricEvent eventDetails)
        {
            var result = false;
            try
            {
                // Null, invalid and disabled events return false, and nothing is logged for them.
                if (eventDetails != null && eventDetails.IsValid() && _isMetricsEnabled)
                {
                    _metricCollectionWriter.LogEvent(eventId: eventDetails.EventId, eVars: eventDetails.EventVariables.ToArray());
                    result = true;
                }
            }
            catch (Exception ex)
            {
                if (eventDetails == null)
                {
                    Logger.Log(ex, "Unable to log event because null event");
                }
                else
                {
                    Logger.Log(ex, "Unable to log event: <{0}>", eventDetails.EventId);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string when the version cannot be read. Otherwise it returns all four
        /// components of this assembly's version, major.minor.build.revision.
        /// </summary>
        private string GetApplicationVersionText()
        {
            var result = string.Empty;
            try
            {
                var appAssembly = Assembly.GetExecutingAssembly();
                if (appAssembly != null)
                {
                    var appVersion = appAssembly.GetName().Version;
                    if (appVersion != null)
                    {
                        result = appVersion.ToString();
                    }
                }
            }
            catch (System.Exception) { }

            return result;
        }
    }

}
