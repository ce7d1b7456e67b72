/*
 * Manages containers, which are registry keys under HKEY_CURRENT_USER: it deletes one value,
 * deletes an empty child key and lists child key names. Each method opens the key by a path
 * relative to the current user hive and disposes it before returning. Each one catches any
 * exception, logs it through Logger and then returns false or an empty sequence instead of
 * throwing. The methods share no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using NotificationsView.Utilities;

namespace NotificationsView.Services.Settings
{
    public partial class RegistrySettingsAgent
    {
        /// <summary>
        /// Returns true once the key opens, even when the value is absent, because DeleteValue is
        /// told not to throw on a missing value; a missing key gives false.
        /// </summary>
        public bool DeleteContainerValue(string containerPath, string keyName)
        {
            var result = false;
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(containerPath, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(keyName, false);
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to DELETE registry value <{0}>, <{1}>", containerPath ?? "null", keyName ?? "null");
            }
            return result;
        }

        public bool DeleteSubContainer(string parentContainerPath, string nameOfContainerToDelete)
        {
            var result = false;
            try
            {
                using (var parent = Registry.CurrentUser.OpenSubKey(parentContainerPath, true))
                using (var container = parent?.OpenSubKey(nameOfContainerToDelete))
                {
                    // Only a child key with no values is removed; one that still holds values is
                    // kept and false is returned. A child with keys of its own makes DeleteSubKey
                    // throw, which is logged and yields false.
                    if (container != null && container.ValueCount == 0)
                    {
                        parent.DeleteSubKey(nameOfContainerToDelete);
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to DELETE registry key <{0}>, <{1}>", parentContainerPath ?? "null", nameOfContainerToDelete ?? "null");
            }
            return result;
        }

        public IEnumerable<string> GetSubContainers(string containerPath)
        {
            IEnumerable<string> results = Enumerable.Empty<string>();
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(containerPath))
                {
                    if (key != null)
                    {
                        // Holds the names of direct children only, not deeper keys; a missing key
                        // leaves the empty sequence.
                        results = key.GetSubKeyNames();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to GET registry keys <{0}>", containerPath ?? "null");
            }
            return results;
        }
    }
}
