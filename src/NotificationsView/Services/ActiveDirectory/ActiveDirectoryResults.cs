/*
 * Holds the outcome of a metric-collection check: which kind of registry source supplied the value
 * and whether that value enables or disables collection. Both start as NotConfigured until a
 * source is found.
 */
namespace NotificationsView.Services.ActiveDirectory
{
    public class ActiveDirectoryResults
    {
        public ActiveDirectoryResults()
        {
            this.Value = SettingValue.NotConfigured;
            this.Type = SettingType.NotConfigured;
        }

        public SettingValue Value { get; set; }

        public SettingType Type { get; set; }

        public enum SettingType
        {
            NotConfigured,
            Policy,
            Preference
        }

        public enum SettingValue
        {
            NotConfigured,
            Disabled,
            Enabled
        }
    }
}
