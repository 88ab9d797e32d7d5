using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using Aero;
using ActivePlayer.ViewModels;

namespace ActivePlayer
{
    public partial class App : Application
    {
        private bool _phoneApplicationInitialized;

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            Unity.App = new AppAssistent();
            Unity.AppStorage = new AppStorage();
            ((Unity.AResourceWrap<string, CultureInfo, ResourceManager>) LocalizationSource.Wrap).ActiveManager = Languages.English.ResourceManager;
            // Overrides the theme accent color application-wide by mutating the shared brush, so
            // every control bound to PhoneAccentBrush picks up this color.
            Current.Resources["PhoneAccentBrush"].Of<SolidColorBrush>().Color = new System.Windows.Media.Color { A = 255, B = 230, G = 245, R = 253 };

            UnhandledException += Application_UnhandledException;

            InitializeComponent();

            InitializePhoneApplication();

            // Disabling idle detection keeps the app running while the screen is locked, so
            // playback is not suspended.
            PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;

            // XNA MediaPlayer calls need the framework dispatcher pumped at least once before use.
            FrameworkDispatcher.Update();

            if (Debugger.IsAttached)
            {
                Current.Host.Settings.EnableFrameRateCounter = true;
            }
        }

        public static string Localize(string key, string format = null)
        {
            return Unity.App.Localize(key, format);
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Launch and activation both refresh the song view model, so the song list is rebuilt
            // after a cold start or a return from the background.
            ContextSugar.GetMediator(Store.Get<SongViewModel>(), Context.Refresh, this).Execute(null);
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            ContextSugar.GetMediator(Store.Get<SongViewModel>(), Context.Refresh, this).Execute(null);
        }       

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {           
            // Playback continues after close only when the user setting asks for it; otherwise the
            // player is stopped here.
            if (!Store.Get<SettingsViewModel>().ResumeWhenClosed)
            {
                MediaPlayer.Stop();
            }
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached) Debugger.Break();
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached) Debugger.Break();            

            // The dispatcher is pumped before the exception is marked handled, and marking it
            // handled keeps the app alive instead of terminating.
            FrameworkDispatcher.Update();
            e.Handled = true;
        }

        #region Код инициализации телефонного приложения

        // Avoid double-initialization
        private void InitializePhoneApplication()
        {
            if (_phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // RootVisual is assigned only after the first navigation completes, so the splash
            // screen stays until a page can render.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            _phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
