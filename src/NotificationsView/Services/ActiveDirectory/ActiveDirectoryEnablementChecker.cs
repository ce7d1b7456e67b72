/*
 * Works out whether metric collection has been switched off by a registry value, and reports both
 * where the value came from and what it says. IsMetricCollectionDisabled first reads the value
 * under HKEY_LOCAL_MACHINE. Only if that is missing or blank does it ask RegistrySettingsAgent for
 * the same location and value name, tagging the result Policy or Preference to match the source.
 * Each reader logs its own exceptions and returns null, which the caller treats as not configured.
 */
using static NotificationsView.Constants;
using NotificationsView.Services.Settings;
using NotificationsView.Utilities;

namespace NotificationsView.Services.ActiveDirectory
{
    public class ActiveDirectoryEnablementChecker
    {

        /// <summary>
        /// The registry location and value name shared by both lookups; the value name is used
        /// exactly as written.
        /// </summary>
        internal static class constants
        {
            public const string MetricCollectionFeatureActiveDirectorySetting = "422FDE50-51D5-4A5B-9A44-7B19BCD03A29";

            public static readonly string MetricCollectionLocation = "Software\\Policies\\Evritra\\EvritraMessenger\\Feature.MetricCollection";
        }

        /// <summary>
        /// Created once per checker and used only for the fallback lookup.
        /// </summary>
        RegistrySettingsAgent registrySettingAgent;

        public ActiveDirectoryEnablementChecker()
        {
            this.registrySettingAgent = new RegistrySettingsAgent();
        }

        /// <summary>
        /// Returns NotConfigured for both Type and Value when neither source holds non-blank text,
        /// or when an exception reaches the catch. A machine value, when present, decides the
        /// result, and the fallback is then never read. Convert.ToString turns null into an empty
        /// string, so a missing value counts as blank.
        /// </summary>
        public ActiveDirectoryResults IsMetricCollectionDisabled()
        {
            ActiveDirectoryResults results = new ActiveDirectoryResults();
            try
            {
                var localMachineSetting = this.GetSettingForLocalMachine();
                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(localMachineSetting)))
                {
                    results.Type = ActiveDirectoryResults.SettingType.Policy;
                    // After trimming, "0" or "false" in any casing means Disabled, and any other
                    // non-blank text means Enabled. A DWORD 0 becomes "0" and so gives Disabled; a
                    // DWORD 1, "True" or "yes" gives Enabled.
                    if (System.Convert.ToString(localMachineSetting).Trim().Equals("0", System.StringComparison.OrdinalIgnoreCase) ||
                        System.Convert.ToString(localMachineSetting).Trim().Equals(bool.FalseString, System.StringComparison.OrdinalIgnoreCase))
                    {
                        results.Value = ActiveDirectoryResults.SettingValue.Disabled;
                    }
                    else
                    {
                        results.Value = ActiveDirectoryResults.SettingValue.Enabled;
                    }
                }
                else
                {
                    // Reached only when the machine value is blank; the same 0/false rule applies.
                    var currentUserSetting = this.GetSettingForCurrentUser();
                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(currentUserSetting)))
                    {
                        results.Type = ActiveDirectoryResults.SettingType.Preference;
                        if (System.Convert.ToString(currentUserSetting).Trim().Equals("0", System.StringComparison.OrdinalIgnoreCase) ||
                            System.Convert.ToString(currentUserSetting).Trim().Equals(bool.FalseString, System.StringComparison.OrdinalIgnoreCase))
                        {
                            results.Value = ActiveDirectoryResults.SettingValue.Disabled;
                        }
                        else
                        {
                            results.Value = ActiveDirectoryResults.SettingValue.Enabled;
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                Logger.Log(ex, "Unable to determine if messaging is disabled through AD");
            }

            return results;
        }

        /// <summary>
        /// Returns null if the agent throws, so the caller sees the same outcome as for an absent
        /// value.
        /// </summary>
        private object GetSettingForCurrentUser()
        {
            object result = null;
            try
            {
                result = this.registrySettingAgent.GetContainerValue(constants.MetricCollectionLocation, constants.MetricCollectionFeatureActiveDirectorySetting);
            }
            catch (System.Exception ex)
            {
                Logger.Log(ex, "Unable to detect if AD disabled messenger via HKCU");
            }

            return result;
        }

        /// <summary>
        /// Opens the key read-only. A missing key and a missing value both leave the result null.
        /// </summary>
        private object GetSettingForLocalMachine()
        {
            object result = null;
            try
            {
                using (var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(constants.MetricCollectionLocation))
                {
                    if (registryKey != null)
                    {
                        result = registryKey.GetValue(constants.MetricCollectionFeatureActiveDirectorySetting);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log(ex, "Unable to detect if AD disabled messenger via HKLM");
            }

            return result;
        }
    }
}
