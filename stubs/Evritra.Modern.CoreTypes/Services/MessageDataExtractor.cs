// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Evritra.Modern.CoreTypes.Models.AppTagList;
using Evritra.Modern.CoreTypes.Models.Messaging;
using Evritra.Modern.CoreTypes.Models.SystemInformation;

namespace Evritra.Modern.CoreTypes.Services
{
    /// <summary>
    /// Reads what a message shows and launches from its tile, whose XML takes this form:
    /// &lt;tile launch="uri"&gt;&lt;binding locale="en-US"&gt;&lt;image src="uri" /&gt;&lt;text&gt;...&lt;/text&gt;&lt;/binding&gt;&lt;/tile&gt;
    /// </summary>
    public static class MessageDataExtractor
    {
        /// <summary>
        /// Gets the image sources and texts of the tile's binding for the locale, else of its first binding.
        /// </summary>
        public static Tuple<IEnumerable<Uri>, IEnumerable<string>> ExtractApplicableBindingValues(string tileContent, string locale)
        {
            var bindings = XElement.Parse(tileContent).Elements("binding").ToList();
            var binding = bindings.FirstOrDefault(b => string.Equals((string)b.Attribute("locale"), locale, StringComparison.OrdinalIgnoreCase))
                          ?? bindings.FirstOrDefault();
            if (binding == null)
            {
                return Tuple.Create(Enumerable.Empty<Uri>(), Enumerable.Empty<string>());
            }

            var images = binding.Elements("image").Select(i => new Uri((string)i.Attribute("src"), UriKind.RelativeOrAbsolute)).ToList();
            var texts = binding.Elements("text").Select(t => t.Value).ToList();
            return Tuple.Create<IEnumerable<Uri>, IEnumerable<string>>(images, texts);
        }

        /// <summary>
        /// Gets the location that the message launches: its tile's launch attribute, or null.
        /// </summary>
        public static Uri ExtractApplicableAction(EvritraMessage message, MachineInformation machineInformation, AppAndTagCollection appsAndTags)
        {
            var tileContent = message?.MessageContent?.Tile?.InnerConetnt;
            var launch = string.IsNullOrWhiteSpace(tileContent) ? null : (string)XElement.Parse(tileContent).Attribute("launch");
            return string.IsNullOrWhiteSpace(launch) ? null : new Uri(launch, UriKind.RelativeOrAbsolute);
        }
    }
}
