// Stand-in for Microsoft.Phone: the frame and its pages, the application service and the store tasks.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public event EventHandler<CancelEventArgs> BackKeyPress;

        internal bool OnBackKeyPress()
        {
            var args = new CancelEventArgs();
            BackKeyPress?.Invoke(this, args);
            return args.Cancel;
        }
    }

    /// <summary>Shows one page at a time; the page comes from the x:Class of the .xaml at the Uri.</summary>
    public class PhoneApplicationFrame : ContentControl
    {
        readonly List<JournalEntry> backStack = new List<JournalEntry>();

        public event NavigatedEventHandler Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>The pages to go back to, the last one left first.</summary>
        public IEnumerable<JournalEntry> BackStack
        {
            get { return backStack; }
        }

        /// <summary>
        /// Navigation is synchronous here: the page is created and shown before this returns, where
        /// the phone's frame navigates asynchronously.
        /// </summary>
        public bool Navigate(Uri source)
        {
            var xaml = XamlReader.Read(source);
            var type = xaml == null ? null : Application.Current.GetType().Assembly.GetType((string)xaml.Attribute((System.Xml.Linq.XNamespace)"http://schemas.microsoft.com/winfx/2006/xaml" + "Class"));
            if (type == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }

            if (Content != null) backStack.Insert(0, new JournalEntry { Page = Content });
            Show(Activator.CreateInstance(type));
            return true;
        }

        public void GoBack()
        {
            var entry = RemoveBackEntry();
            Show(entry.Page);
        }

        public JournalEntry RemoveBackEntry()
        {
            var entry = backStack.First();
            backStack.RemoveAt(0);
            return entry;
        }

        /// <summary>The host's back key: true when the page cancelled it; else the frame goes back if it can.</summary>
        public bool PressBackKey()
        {
            var cancelled = false;
            Dispatcher.Invoke(() =>
            {
                cancelled = ((PhoneApplicationPage)Content).OnBackKeyPress();
                // With an empty back stack this does nothing, while on the phone the back key
                // would then close the app.
                if (!cancelled && backStack.Any()) GoBack();
            });
            return cancelled;
        }

        void Show(object page)
        {
            Content = page;
            // The event args carry no Uri or content, and the page gets no OnNavigatedTo call,
            // unlike the phone's frame.
            Navigated?.Invoke(this, new NavigationEventArgs());
            ((FrameworkElement)page).RaiseLoaded();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        // The host's life cycle: each runs on the UI thread.
        public void RaiseLaunching() { Dispatcher.Invoke(() => Launching?.Invoke(this, new LaunchingEventArgs())); }
        public void RaiseActivated() { Dispatcher.Invoke(() => Activated?.Invoke(this, new ActivatedEventArgs())); }
        public void RaiseDeactivated() { Dispatcher.Invoke(() => Deactivated?.Invoke(this, new DeactivatedEventArgs())); }
        public void RaiseClosing() { Dispatcher.Invoke(() => Closing?.Invoke(this, new ClosingEventArgs())); }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications }

    /// <summary>There is no store here: the task prints the page it would open.</summary>
    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }
        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Console.WriteLine("Store: the page of {0} {1}", ContentType, ContentIdentifier);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("Store: the review page of this app");
        }
    }
}
