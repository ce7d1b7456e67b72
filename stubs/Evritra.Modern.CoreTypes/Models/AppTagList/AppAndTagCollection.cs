// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
namespace Evritra.Modern.CoreTypes.Models.AppTagList
{
    /// <summary>
    /// The installed apps and tags, written by the host service as AppsAndTags.xml. The viewer only hands it on.
    /// </summary>
    public class AppAndTagCollection
    {
    }
}
