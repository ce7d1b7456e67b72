using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using NotificationsView.Resources;
using NotificationsView.Utilities;

namespace NotificationsView
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    /// <remarks> 
    /// It is very important that all xaml instances that require localizable text first reference the 
    /// generated NotificationsView_Resources class (Which refernces the .resx files) before any 
    /// usage of the xaml instances that contain the localizable text.  This class handles setting the 
    /// NotificationsView_Resources.Culture to the CurrentCulture during application startup
    /// </remarks>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            //Turn on Log tracing. For unresolve, we are going to need the logging by default.
            //We don't want to burden users regarding this matter at this time
            Logger.IsLoggingEnabled = true;
            // Must run before any XAML with localizable text loads, so it comes first after
            // logging is enabled; a failure is only logged and startup goes on.
            PrepareLocalizationResources();
            // Startup is raised on the application's UI thread, which is why registration happens
            // here.
            UiInvoker.RegisterUiThread();

            // Register event handlers for unhandled exceptions
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // The handler leaves e.Handled false, so after logging the exception still ends the
            // app.
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;

            HighContrastThemeAgent.SetHighContrastDictionary(new Uri("pack://application:,,,/NotificationsView;component/View/Themes/HighContrastThemeDictionary.xaml", UriKind.Absolute));
            // Relies on the dictionary set on the previous line, so the two calls must keep this
            // order.
            HighContrastThemeAgent.GetInstance().ApplyHighContrastThemeIfNecessary(false);
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Log(Logger.LogSeverity.Error, "Unhandled dispatcher exception caught at app level");
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Log(Logger.LogSeverity.Error, "Unhandled domain exception caught at app level");
        }

        private static void PrepareLocalizationResources()
        {
            try
            {
                NotificationsView_Resources.Culture = CultureInfo.CurrentCulture;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to set current culture");
            }
        }

    }
}
