// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
using System;

namespace Evritra.Modern.CoreTypes.Utilities
{
    /// <summary>
    /// Finds the folders that the host service and the viewer share.
    /// </summary>
    public static class SpecialFolderProvider
    {
        /// <summary>
        /// The folders known.
        /// </summary>
        public enum SpecialFolder
        {
            /// <summary>The user's local application data.</summary>
            AppDataLocal,

            /// <summary>The machine-wide application data.</summary>
            ProgramData
        }

        /// <summary>
        /// Gets a folder's path; the user's folders are taken under the given user root folder.
        /// </summary>
        public static string GetFolder(SpecialFolder folder, string userRootFolder)
        {
            if (folder == SpecialFolder.ProgramData)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }

            var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var currentUserRoot = GetCurrentUserRootFolder();
            if (!string.IsNullOrEmpty(userRootFolder) && localAppData.StartsWith(currentUserRoot, StringComparison.OrdinalIgnoreCase))
            {
                return userRootFolder + localAppData.Substring(currentUserRoot.Length);
            }

            return localAppData;
        }

        /// <summary>
        /// Gets the current user's root (profile) folder.
        /// </summary>
        public static string GetCurrentUserRootFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }
    }
}
