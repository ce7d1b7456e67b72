/*
 * Stores and reads named values under per-user registry keys (HKEY_CURRENT_USER), with a container
 * path selecting the subkey. Errors are logged and turned into fallbacks: null for a single value,
 * an empty dictionary for a listing, and false for a write.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using NotificationsView.Utilities;

namespace NotificationsView.Services.Settings
{
    public partial class RegistrySettingsAgent : ISettingsAgent
    {
        /// <summary>
        /// Opens the key read-only; a missing key or an absent value yields null, the same as a
        /// failed read.
        /// </summary>
        public object GetContainerValue(string containerPath, string keyName)
        {
            object value = null;
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(containerPath))
                {
                    if (key != null)
                    {
                        value = key.GetValue(keyName);                    
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to GET registry value <{0}>, <{1}>", containerPath ?? "null", keyName ?? "null");
            }
            return value;
        }

        /// <summary>
        /// Never returns null: a missing key or any failure gives an empty dictionary, and the map
        /// holds raw registry objects keyed by value name.
        /// </summary>
        public IReadOnlyDictionary<string, object> GetContainerValues(string containerPath)
        {
            Dictionary<string, object> results = null;
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(containerPath))
                {
                    if (key != null)
                    {
                        var valueNames = key.GetValueNames();
                        if (valueNames != null)
                        {
                            results = new Dictionary<string, object>();
                            foreach (var valueName in valueNames)
                            {
                                results.Add(valueName, key.GetValue(valueName));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to GET registry valueS <{0}>", containerPath ?? "null");
            }
            return results ?? new Dictionary<string, object>();
        }

        public bool SetContainerValue(string containerPath, string keyName, object value)
        {
            var result = false;
            try
            {
                // Opens for writing and creates the key path if it is missing, so a first write to
                // a new container succeeds.
                var key = Registry.CurrentUser.OpenSubKey(containerPath, true);
                if (key == null)
                {
                    key = Registry.CurrentUser.CreateSubKey(containerPath);
                }
                if (key != null)
                {
                    // The key is disposed right after the write; true is returned only when
                    // SetValue did not throw.
                    using (key)
                    {
                        key.SetValue(keyName, value);
                    }
                    result = true;
                }
                else
                {
                    // This throw is caught just below, so the caller sees only a false result and
                    // a log entry.
                    throw new KeyNotFoundException($"The key {containerPath ?? "[null]"}, {keyName ?? "[null]"} was not found, and was unable to be created");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to SET registry value <{0}>, <{1}>", containerPath ?? "null", keyName ?? "null");
            }
            return result;
        }
    }
}
