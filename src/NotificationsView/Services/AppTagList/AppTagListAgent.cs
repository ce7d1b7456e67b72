/*
 * Loads the apps-and-tags collection from a serialized file in the current user's local
 * application data and keeps it in a shared instance. Callers get that instance from GetInstance
 * and call GetAppsAndTagsAsync. A semaphore lets only one caller load at a time, and once a load
 * succeeds the cached object is returned without touching the disk. A failed load is logged rather
 * than cached and is answered with an empty collection, so the next call reads the file again.
 */
using Evritra.Modern.CoreTypes.Models.AppTagList;
using Evritra.Modern.CoreTypes.Utilities;
using static NotificationsView.Constants;
using NotificationsView.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NotificationsView.Services.AppTagList
{
    public class AppTagListAgent : IAppTagListAgent
    {
        private static IAppTagListAgent _instance;
        private AppAndTagCollection _appAndTagCollection;

        /// <summary>
        /// An initial count of 1 makes this a lock around the check-and-load in GetDataAsync. The
        /// async wait means a caller does not block a thread while another load runs.
        /// </summary>
        System.Threading.SemaphoreSlim _getSemaphore = new System.Threading.SemaphoreSlim(1);

        private AppTagListAgent()
        {
            
        }
        internal static IAppTagListAgent GetInstance()
        {
            return _instance ?? (_instance = new AppTagListAgent());
        }
        public Task<AppAndTagCollection> GetAppsAndTagsAsync()
        {
            return GetDataAsync();
        }

        private async Task<AppAndTagCollection> GetDataAsync()
        {
            string pathToFile = null;
            try
            {
                await _getSemaphore.WaitAsync();
                if(_appAndTagCollection == null)
                {
                    pathToFile = PredictPathOfFile();
                    _appAndTagCollection = ExtractDataFromFile(pathToFile);
                }
            }
            catch(Exception ex)
            {
               Logger.Log(ex, "Unable to retrieve generated Apps and tags from: " + pathToFile);
            }
            finally
            {
                _getSemaphore.Release();
            }

            // Callers never receive null. After a failure they get a new empty collection, which
            // is not stored.
            return _appAndTagCollection ?? new AppAndTagCollection();
        }

        /// <summary>
        /// Throws ArgumentException for a blank or missing path, and a general Exception when the
        /// file is empty or whitespace or deserializes to null. GetDataAsync relies on these throws
        /// to skip caching.
        /// </summary>
        private static AppAndTagCollection ExtractDataFromFile(string filePath)
        {
            AppAndTagCollection result = null;

            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                throw new ArgumentException(string.Format("Invalid (or missing) file path for machine information: <{0}>", filePath));
            }

            var theData = File.ReadAllText(filePath);
            if (!string.IsNullOrWhiteSpace(theData))
            {
                result = Serializer.Deserialize<AppAndTagCollection>(theData);
            }

            if (result == null)
            {
                throw new Exception(string.Format("Unable to retrieve AppsAndTags.xml from file: <{0}>", filePath));
            }

            return result;
        }

        private static string PredictPathOfFile()
        {
            var sharedDataFolder = GetAndCreateSharedDataFolder();

            var result = Path.Combine(sharedDataFolder, FileStorage.Names.AppsAndTagsFileName);

            return result;
        }

        /// <summary>
        /// Joins the current user's local app data root with PathToUserSharedData and creates the
        /// folder if needed. A missing file inside it still makes ExtractDataFromFile throw.
        /// </summary>
        private static string GetAndCreateSharedDataFolder()
        {
            var storageRoot = SpecialFolderProvider.GetFolder(
                SpecialFolderProvider.SpecialFolder.AppDataLocal,
                SpecialFolderProvider.GetCurrentUserRootFolder());

            var dataFolder = Path.Combine(storageRoot, FileStorage.Locations.PathToUserSharedData);

            if (!Directory.Exists(dataFolder))
            {
                Directory.CreateDirectory(dataFolder);
            }

            return dataFolder;
        }
    }
}
