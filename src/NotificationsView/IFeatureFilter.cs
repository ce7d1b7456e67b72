/*
 * Declares one boolean check of whether a keyed feature is enabled.
 */
namespace NotificationsView
{
    public interface IFeatureFilter
    {
        bool IsFeatureEnabled(string key);
    }
}
