// The phone's part: starts the player as the phone does, prints its screen, and passes on the
// touches, the back key and the life cycle read from standard input, one command a line.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using ActivePlayer;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;

// The path is made absolute and put in MEDIA_LIBRARY before the App is created. Without an
// argument it is MediaLibrary.tsv beside the program.
var library = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "MediaLibrary.tsv");
Environment.SetEnvironmentVariable("MEDIA_LIBRARY", Path.GetFullPath(library));

App app = null;
Dispatcher.Invoke(() => app = new App());
// Current is the last PhoneApplicationService constructed, so it is null unless creating the App
// made one.
var service = PhoneApplicationService.Current;
service.RaiseLaunching();
var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
// The start page comes from the manifest's DefaultTask, found by local name. A value such as
// "Main.xaml" becomes the Uri "/Main.xaml".
var page = manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
Dispatcher.Invoke(() => app.RootFrame.Navigate(new Uri("/" + page, UriKind.Relative)));
Print();

string line;
while ((line = Console.ReadLine()) != null)
{
    // The line splits only at the first space, so "tap Play all" targets "Play all".
    var words = line.Trim().Split(' ', 2);
    var target = words.Length > 1 ? words[1] : "";
    switch (words[0])
    {
        // Find reports a miss and returns null, which ?. skips.
        case "tap": Find(target)?.PerformTap(); break;
        case "doubletap": Find(target)?.PerformDoubleTap(); break;
        case "swipe": Find(target)?.PerformManipulation(); break;
        case "type":
            // "type Search new song" puts "new song" into Search, and "type Search" empties it. A
            // match that is not a TextBox is ignored.
            var box = Find(target.Split(' ')[0]) as TextBox;
            if (box != null) box.Text = target.Contains(' ') ? target.Substring(target.IndexOf(' ') + 1) : "";
            break;
        case "back":
            // This is read before the press, because the press may go back. The app closes when
            // the page did not cancel and there was no page behind it.
            var first = !app.RootFrame.BackStack.Any();
            if (!app.RootFrame.PressBackKey() && first)
            {
                service.RaiseClosing();
                return;
            }
            break;
        // The wait is in seconds, so "wait 1.5" sleeps one and a half seconds. A number that does
        // not parse throws.
        case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(target))); break;
        case "leave": service.RaiseDeactivated(); break;
        case "return": service.RaiseActivated(); break;
        // Unknown commands and empty lines print nothing.
        default: continue;
    }
    Print();
}
service.RaiseClosing();

// What an element shows: text, content, checked, value; null for nothing.
static string Shown(DependencyObject element)
{
    if (element is TextBlock) return ((TextBlock)element).Text;
    if (element is TextBox) return "[" + ((TextBox)element).Text + "]";
    // This is tested before content, since a ToggleButton is also a ContentControl and would
    // otherwise show its content.
    if (element is ToggleButton) return ((ToggleButton)element).IsChecked == true ? "checked" : "unchecked";
    // Both numbers are rounded: 37.6 of 100 prints "38 of 100".
    if (element is RangeBase) return ((RangeBase)element).Value.ToString("0") + " of " + ((RangeBase)element).Maximum.ToString("0");
    var content = (element as ContentControl)?.Content;
    return content is DependencyObject ? null : content?.ToString();
}

static void Print()
{
    Dispatcher.Invoke(() =>
    {
        var song = MediaPlayer.Queue.ActiveSong;
        // Only the minutes part and the seconds are shown: 83 seconds prints "1:23", and hours are
        // dropped.
        Console.WriteLine("--- player: {0}{1} {2:m\\:ss}", MediaPlayer.State, song == null ? "" : " " + song.Name, MediaPlayer.PlayPosition);
        Show((DependencyObject)((ContentControl)Application.Current.RootVisual).Content, 0);
    });
}

// Each element with a name or something shown, lists with their items; the item scrolled into view is marked.
static void Show(DependencyObject element, int depth)
{
    var framework = (FrameworkElement)element;
    var shown = Shown(element);
    // The content of a ListBoxItem in a ListBox gets "> " when its DataContext is the same object
    // as ScrolledIntoView.
    var list = (framework.Parent as ListBoxItem)?.Parent as ListBox;
    // Elements that are not printed still pass depth + 1, so the indentation follows the tree.
    if (!string.IsNullOrEmpty(framework.Name) || shown != null || element is ItemsControl)
        Console.WriteLine("{0}{1}{2}{3}{4}{5}", new string(' ', depth * 2), list != null && list.ScrolledIntoView == framework.DataContext ? "> " : "",
            element.GetType().Name, string.IsNullOrEmpty(framework.Name) ? "" : " " + framework.Name, shown == null ? "" : ": " + shown,
            framework.Visibility == Visibility.Collapsed ? " (hidden)" : "");
    for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        Show(VisualTreeHelper.GetChild(element, i), depth + 1);
}

// The element with that name, or that shows that text.
static UIElement Find(string nameOrText)
{
    UIElement found = null;
    // The first match wins, searching depth first and parent before children, by exact name or
    // shown text. A TextBox holding "abc" is found as "[abc]".
    Dispatcher.Invoke(() => found = Search(((ContentControl)Application.Current.RootVisual).Content as DependencyObject, nameOrText));
    if (found == null) Console.WriteLine("no element named or showing '{0}'", nameOrText);
    return found;
}

static UIElement Search(DependencyObject element, string nameOrText)
{
    if (((FrameworkElement)element).Name == nameOrText || Shown(element) == nameOrText) return (UIElement)element;
    return Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element))
        .Select(i => Search(VisualTreeHelper.GetChild(element, i), nameOrText)).FirstOrDefault(e => e != null);
}
