/*
 * Implements IFeatureFilter by delegating to ActiveDirectoryFeatureFilter and turning any
 * exception into a disabled answer, logging the key or "<null>".
 */
using System;
using NotificationsView.Utilities;

namespace NotificationsView
{
    public class FeatureFilter : IFeatureFilter
    {
        /// <summary>
        /// Shared by every call and overwritten each time, so it only holds the latest answer.
        /// </summary>
        private bool isEnabled;
        ActiveDirectoryFeatureFilter _activeDirectoryFeatureFilter;
        public FeatureFilter()
        {
           _activeDirectoryFeatureFilter = new ActiveDirectoryFeatureFilter();
        }
        public bool IsFeatureEnabled( string key)
        {
            try
            {         
                isEnabled = _activeDirectoryFeatureFilter.IsSubKeyEnabled(key);
            }
            catch (Exception e)
            {
                isEnabled = false;
                Logger.Log(Logger.LogSeverity.Error, "Unable to get FeatureFilter setting " + (key ?? "<null>"), e);
            }

            return isEnabled;
}    
    }
    
}
