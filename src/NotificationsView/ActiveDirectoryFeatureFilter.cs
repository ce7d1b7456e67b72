/*
 * Decides whether a policy feature is on by looking for the package key under the machine hive,
 * then the user hive, and reading the requested sub key from whichever is found. With neither hive
 * holding the key, the feature counts as enabled. The first answer is cached and returned for
 * every later call, whatever key is passed.
 */
using System;
using NotificationsView.Utilities;
using Microsoft.Win32;

namespace NotificationsView
{ 
    public class ActiveDirectoryFeatureFilter
    {
        RegistryScanner registryScanner;
        /// <summary>
        /// Null until a lookup finishes; it stays null after an exception, so the next call tries
        /// again.
        /// </summary>
        private bool? _cachedPolicySetting;
        public ActiveDirectoryFeatureFilter()
        {
            registryScanner = new RegistryScanner();  
        }
        public bool IsSubKeyEnabled(string key)
        {
            try
            {
                if (_cachedPolicySetting == null)
                {
                   
                    if (registryScanner.CheckKeyAvailability(Microsoft.Win32.Registry.LocalMachine, Constants.RegistryConstants.PackageName))
                    {
                        _cachedPolicySetting = registryScanner.ReadSubKeys(key);
                    }
                    else if (registryScanner.CheckKeyAvailability(Microsoft.Win32.Registry.CurrentUser, Constants.RegistryConstants.PackageName))
                    {
                        _cachedPolicySetting = registryScanner.ReadSubKeys(key);
                    }
                    else
                    {
                        _cachedPolicySetting = true;
                        Logger.Log(Logger.LogSeverity.Information, "Unable to find Evritra Messenger in Local Machine and User level registry settings");
                    }                                          
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Warning, "Unable to read settings for MetricCollection", ex);
            }
            // A first lookup that threw before setting the cache yields false.
            return _cachedPolicySetting ?? false;
            
        }
    }
}
