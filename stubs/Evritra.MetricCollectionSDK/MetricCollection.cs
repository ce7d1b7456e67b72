// Stand-in for Evritra.MetricCollectionSDK, the client of Evritra's analytics service (served by no registry):
// only the members that NotificationsView calls. It sends nothing: each event is appended to a local text file.
using System;
using System.IO;
using System.Linq;

namespace Evritra.MetricCollectionSDK
{
    /// <summary>
    /// One variable of an event: its number and value.
    /// </summary>
    public class eVarElement
    {
        /// <summary>
        /// Creates the variable.
        /// </summary>
        public eVarElement(int id, string value)
        {
            Id = id;
            Value = value;
        }

        /// <summary>The variable's number.</summary>
        public int Id { get; private set; }

        /// <summary>The variable's value.</summary>
        public string Value { get; private set; }
    }

    /// <summary>
    /// Records events with the context of the application and machine that they come from.
    /// </summary>
    public class EvritraMetricCollectionCSharp
    {
        private readonly string _context;

        /// <summary>
        /// Creates the client with the context that every event carries.
        /// </summary>
        public EvritraMetricCollectionCSharp(string applicationName, string version, string mtm, string brand, string subBrand,
                                             string family, string country, string locale, string reportSuiteId, bool isProduction)
        {
            _context = string.Join("\t", "app=" + applicationName, "version=" + version, "mtm=" + mtm, "brand=" + brand, "subBrand=" + subBrand,
                                   "family=" + family, "country=" + country, "locale=" + locale, "reportSuite=" + reportSuiteId, "production=" + isProduction);
        }

        /// <summary>
        /// Appends the event as one line to Evritra\MetricCollectionSDK\events.log in the user's local application data folder.
        /// </summary>
        public void LogEvent(int eventId, eVarElement[] eVars)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra", "MetricCollectionSDK");
            Directory.CreateDirectory(folder);
            var variables = string.Join(" ", eVars.Select(v => "eVar" + v.Id + "=" + v.Value));
            File.AppendAllText(Path.Combine(folder, "events.log"),
                               string.Join("\t", DateTime.UtcNow.ToString("o"), "event=" + eventId, variables, _context) + Environment.NewLine);
        }
    }
}
