// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
namespace Evritra.Modern.CoreTypes.Models.SystemInformation
{
    /// <summary>
    /// The machine's description, written by the host service as MachineInformation.xml.
    /// </summary>
    public class MachineInformation
    {
        /// <summary>The machine type and model.</summary>
        public string MTM { get; set; }

        /// <summary>The brand.</summary>
        public string Brand { get; set; }

        /// <summary>The sub-brand.</summary>
        public string SubBrand { get; set; }

        /// <summary>The product family.</summary>
        public string Family { get; set; }

        /// <summary>The country code, such as "us".</summary>
        public string CountryCode { get; set; }

        /// <summary>The locale, such as "en-US".</summary>
        public string Locale { get; set; }
    }
}
