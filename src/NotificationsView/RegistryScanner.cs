/*
 * Finds a product registry key under a given root and reads a metric-collection flag from beneath
 * it. CheckKeyAvailability opens RegistryConstants.PathToMachineKey under the root, then the named
 * child, and keeps that child in EvritraMessengerKey. ReadSubKeys reads from EvritraMessengerKey,
 * so it returns false until CheckKeyAvailability has found the key. Both results are also kept in
 * public fields, which later calls overwrite.
 */
using Microsoft.Win32;
using static NotificationsView.Constants;
using NotificationsView.Utilities;
using System;
using System.IO;

namespace NotificationsView
{
    public class RegistryScanner
    {
        /// <summary>
        /// Left open so ReadSubKeys can use it. It becomes null when the named key is missing, and
        /// is left unchanged when the root is null, the intermediate key is missing, or opening
        /// throws.
        /// </summary>
        public RegistryKey EvritraMessengerKey { get; set; }

        /// <summary>
        /// Not reset on a null root, a missing intermediate key or an exception, so in those cases
        /// CheckKeyAvailability returns whatever an earlier call left here (false on a new
        /// instance).
        /// </summary>
        public bool _isRegistryKeyExists = false;
        public bool _isMetricCollectionEnabled;

        public bool CheckKeyAvailability(RegistryKey mainKey, String registryKeyName)
        {
            if (mainKey != null)
            {
                try
                {
                    // The intermediate key is only needed to reach the child. Disposing it here
                    // does not close EvritraMessengerKey, which has its own handle.
                    using (RegistryKey systemMachineKey = mainKey.OpenSubKey(RegistryConstants.PathToMachineKey))
                    {
                        if (systemMachineKey != null)
                        {
                            Utilities.Logger.Log(Utilities.Logger.LogSeverity.Information, "Opening " + Path.Combine(mainKey.Name, RegistryConstants.PathToMachineKey));

                            EvritraMessengerKey = systemMachineKey.OpenSubKey(registryKeyName);

                            if (EvritraMessengerKey != null)
                            {
                                Utilities.Logger.Log(Utilities.Logger.LogSeverity.Information, Path.Combine(mainKey.Name, RegistryConstants.PathToMachineKey, registryKeyName) + " Exists");
                                _isRegistryKeyExists = true;
                            }
                            else
                            {
                                Utilities.Logger.Log(Utilities.Logger.LogSeverity.Information, Path.Combine(mainKey.Name, RegistryConstants.PathToMachineKey, registryKeyName) + " does not Exist");
                                _isRegistryKeyExists = false;
                            }
                        }
                        else
                        {
                            Utilities.Logger.Log(Utilities.Logger.LogSeverity.Information, Path.Combine(mainKey.Name, RegistryConstants.PathToMachineKey) + "does not exists");

                        }
                    }
                }
                catch (Exception ex)
                {
                    Utilities.Logger.Log(Utilities.Logger.LogSeverity.Error, "There was an exception caused during checking for existance of registry key:", ex);
                }
            }
            return _isRegistryKeyExists;
        }

        /// <summary>
        /// Returns false without reading anything when CheckKeyAvailability found no key; otherwise
        /// the result comes from the MetricCollectionKey subkey.
        /// </summary>
        public bool ReadSubKeys(String key)
        {
            if (EvritraMessengerKey != null)
            {
                using (RegistryKey metricCollectionKey = EvritraMessengerKey.OpenSubKey(RegistryConstants.MetricCollectionKey))
                {
                    try
                    {
                        if (metricCollectionKey != null)
                        {
                            // Every value is converted and the last one enumerated wins; a subkey
                            // with no values leaves the field as it was. A DWORD 0 gives false and
                            // a 1 gives true, while a string other than "True" or "False" throws
                            // FormatException and ends up false through the catch.
                            foreach (string valueName in metricCollectionKey.GetValueNames())
                            {
                                _isMetricCollectionEnabled = Convert.ToBoolean(metricCollectionKey.GetValue(valueName));
                            }
                        }
                        else
                        {
                            // An absent subkey counts as collection enabled.
                            _isMetricCollectionEnabled = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        _isMetricCollectionEnabled = false;
                        Utilities.Logger.Log(ex, "Unable to read MetricCollection value in registry");
                    }
                }
            }
            else
            {
                _isMetricCollectionEnabled = false;
            }
            return _isMetricCollectionEnabled;
        }
    }

}
