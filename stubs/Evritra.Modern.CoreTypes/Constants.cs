// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
namespace Evritra.Modern.CoreTypes
{
    /// <summary>
    /// Formats shared by the host service and the viewer.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The format of a message date without a time.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// The format of a message date with a time.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
    }
}
