using System;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace ActivePlayer.Aides
{
    /// <summary>
    /// Static navigation helpers over the frame that is the application's RootVisual; they work
    /// only after that frame has been assigned.
    /// </summary>
    class Navigator
    {
        public enum Mode
        {
            EnableBack,
            DisableBack,
            CleanBackStack
        }

        public static PhoneApplicationFrame Frame
        {
            get { return (PhoneApplicationFrame)Application.Current.RootVisual; }
        }

        public static void Navigate(Uri uri, Mode mode = Mode.EnableBack)
        {
            // The page being left joins the back stack only when the navigation completes, so the
            // mode is applied on Navigated; if the frame refuses, the back stack is left untouched.
            NavigatedEventHandler navigated = null;
            Frame.Navigated += navigated = (sender, args) =>
            {
                Frame.Navigated -= navigated;
                switch (mode)
                {
                    case Mode.DisableBack:
                        // DisableBack removes the page just left, so Back skips it.
                        Frame.RemoveBackEntry();
                        return;

                    case Mode.CleanBackStack:
                        CleanBackStack();
                        return;
                }
            };

            if (!Frame.Navigate(uri))
                Frame.Navigated -= navigated;
        }

        public static void Navigate(string relativeOrAbsoluteUri, Mode mode = Mode.EnableBack)
        {
            // A null string or the literal "GoBack" goes back instead of navigating, and that path
            // ignores the mode argument.
            if (relativeOrAbsoluteUri == null || relativeOrAbsoluteUri == "GoBack")
            {
                Frame.GoBack();
                return;
            }

            Navigate(new Uri(relativeOrAbsoluteUri, UriKind.RelativeOrAbsolute), mode);
        }
       
        public static void Navigate<TView>(Mode mode = Mode.EnableBack) where TView : PhoneApplicationPage
        {
            var path = GetViewPath<TView>(true);
            Navigate(path, mode);
        }

        /// <summary>
        /// Builds the path from the type name with the leading assembly name removed and dots turned
        /// into slashes; for example, App.Views.Main in assembly App gives "/Views/Main.xaml", or
        /// "/App;component/Views/Main.xaml" in full form.
        /// </summary>
        public static string GetViewPath<TView>(bool isFull = false)
        {
            var type = typeof(TView);

            string app = type.Assembly.GetName().Name;
            string view = type.FullName.Substring(type.FullName.StartsWith(app) ? app.Length : 0).Replace(".", "/");

            return isFull == false
                ? string.Format("{0}.xaml", view)
                : string.Format("/{0};component{1}.xaml", app, view);
        }

        public static void CleanBackStack()
        {
            while (Frame.BackStack.Any())
            {
                Frame.RemoveBackEntry();
            }
        }
    }
}
