using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Models.AppTagList;

namespace NotificationsView.Services.AppTagList
{
    /// <summary>
    /// Defines the App Tag List API service interface which is used for getting latest (Mandatory) Titles for apps from catalog server
    /// </summary>
    public interface IAppTagListAgent
    {
        /// <summary>
        /// Gets the active App and Tag Collection.
        /// Note, tries to reload from network (if network is available), if it fails to reload
        /// or the network is not available, it will first try to load from cache (if available). If both network and cache
        /// are not available then returns empty collection.
        /// </summary>
        /// <returns>Instance of <see cref="AppAndTagCollection"/> if available else returns an empty collection.</returns>
        Task<AppAndTagCollection> GetAppsAndTagsAsync();
    }
}
