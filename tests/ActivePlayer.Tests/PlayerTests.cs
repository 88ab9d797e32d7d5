/*
 * Runs the whole app through the phone stubs as one shared instance. The static constructor writes
 * a four-song library file, points MEDIA_LIBRARY at it, empties isolated storage, creates the App
 * on the UI dispatcher, raises Launching and navigates to SongView, all once for the whole class.
 * Because every test works on that single App and its stores, parallel runs are disabled and most
 * tests first call Library to reset the modes, sets and back stack. The helpers run work on the UI
 * thread, execute commands through mediators, poll with Until, find buttons by their text in the
 * tree, and script message-box answers through the console.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ActivePlayer.Aides;
using ActivePlayer.Controls;
using ActivePlayer.Converters;
using ActivePlayer.Models;
using ActivePlayer.ViewModels;
using ActivePlayer.Views;
using Aero;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActivePlayer.Tests
{
    /// <summary>The app started once, as the phone starts it, on a library of four songs.</summary>
    public class PlayerTests
    {
        /// <summary>
        /// The one app every test drives; it is set only by the static constructor.
        /// </summary>
        static App App;

        static PlayerTests()
        {
            var library = Path.GetTempFileName();
            File.WriteAllText(library, "Name\tArtist\tAlbum\tGenre\tDuration\tPlayCount\nBeta\tAnn\tTwo\tRock\t3:00\t9\n" +
                "Alpha\tAnn\tOne\tJazz\t0:01\t5\n\u00C7\u00E2\u00E5\u00E7\u00E4\u00E0\tBob\tOne\tFolk\t2:00\t1\nBravo\tBob\tThree\tPop\t2:30\t7\n");
            Environment.SetEnvironmentVariable("MEDIA_LIBRARY", library);
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            // Emptying the store keeps settings and recent songs saved by an earlier run out of
            // these tests.
            store.GetFileNames("*").ToList().ForEach(store.DeleteFile);
            // Building the App inside Invoke runs its constructor with the UI synchronization
            // context set and under the dispatcher lock.
            Dispatcher.Invoke(() => App = new App());
            PhoneApplicationService.Current.RaiseLaunching();
            Dispatcher.Invoke(() => App.RootFrame.Navigate(new Uri("/Views/SongView.xaml", UriKind.Relative)));
        }

        static SongView View { get { return (SongView)App.RootFrame.Content; } }
        static SongViewModel Songs { get { return Store.Get<SongViewModel>(); } }

        static void Ui(Action action) { Dispatcher.Invoke(action); }

        static void Run(string command, ContextObject target = null)
        {
            // The command runs on the UI thread against the given context object, or the song view
            // model when none is given.
            Ui(() => ContextSugar.GetMediator(target ?? Songs, Context.Get(command), null).Execute(null));
        }

        static bool CanRun(string command)
        {
            // Unlike Run, this reads CanExecute directly on the test thread.
            return ContextSugar.GetMediator(Songs, Context.Get(command), null).CanExecute(null);
        }

        /// <summary>Waits up to five seconds for the condition, read on the UI thread.</summary>
        static void Until(Func<bool> done)
        {
            var met = false;
            // Up to 100 tries with 50 ms between them gives 100 × 50 = 5000 ms. Once met is true,
            // the loop stops without sleeping again.
            for (var i = 0; i < 100 && !met; i++, Thread.Sleep(met ? 0 : 50)) Ui(() => met = done());
            Assert.True(met);
        }

        static string Names(System.Collections.IEnumerable items)
        {
            // Songs and sets show by Name and anything else by ToString, so the letters of
            // SearchSet come out as "A,B,З".
            return string.Join(",", items.Cast<object>().Select(i => i is SongModel ? ((SongModel)i).Name : i is SongSet ? ((SongSet)i).Name : i.ToString()));
        }

        /// <summary>The button on the page that shows the text.</summary>
        static Button Shown(string text, DependencyObject element = null)
        {
            element = element ?? View;
            // Convert.ToString lets content that is not a string compare by its text, and Equals
            // copes with null content.
            if (element is Button && Equals(Convert.ToString(((Button)element).Content), text)) return (Button)element;
            // A depth-first search in child order; FirstOrDefault stops at the first match, and
            // the result is null when no button shows the text.
            return Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element)).Select(i => Shown(text, VisualTreeHelper.GetChild(element, i))).FirstOrDefault(b => b != null);
        }

        /// <summary>
        /// MessageBox.Ask and the Guide stub read one answer line per box from these answers, and
        /// the returned writer holds what they printed.
        /// </summary>
        static StringWriter Console(string answers)
        {
            var output = new StringWriter();
            System.Console.SetIn(new StringReader(answers));
            System.Console.SetOut(output);
            return output;
        }

        static void Library()
        {
            // Resets the state the shared App keeps between tests: no repeat or shuffle, the
            // library both active and current, unlocked, and an empty back stack.
            Ui(() =>
            {
                Songs.UseRepeat = Songs.UseShuffle = Songs.UseOnceRepeat = false;
                Songs.ActiveSongSet = Songs.CurrentSongSet = Songs.LibrarySongSet;
                View.UnlockButton.IsChecked = true;
                Navigator.CleanBackStack();
            });
        }

        [Fact]
        public void Start_ShowsTheSortedLibraryItsSetsAndLetters()
        {
            Library();
            Assert.Equal("Alpha,Beta,Bravo,\u00C7\u00E2\u00E5\u00E7\u00E4\u00E0", Names(View.SongListBox.Items));
            Assert.NotNull(Shown("Звезда"));
            Assert.Equal("Library,Top,Recent", Names(Songs.SongSets));
            Assert.Equal("Beta,Bravo,Alpha,\u00C7\u00E2\u00E5\u00E7\u00E4\u00E0", Names(Songs.SongSets[1]));
            Assert.Equal("Ann,Bob", Names(Songs.ArtistSongSets));
            // Two artists with an album of the same name get a set each.
            Assert.Equal("Ann #One,Ann #Two,Bob #Three,Bob #One", Names(Songs.AlbumSongSets));
            // The letters are the first letters of the repaired names, so the escaped song adds З.
            Assert.Equal("A,B,З", Names(Songs.SearchSet));
        }

        [Fact]
        public void TappedSong_PlaysAndGoesFirstInRecentOnceTrimmedAndStored()
        {
            Library();
            // With a size of 2, the taps Beta, Bravo, Beta, Alpha, Beta leave the most recent
            // distinct songs Beta, Alpha, Bravo, which trim to "Beta,Alpha".
            Ui(() => Store.Get<SettingsViewModel>().RecentSetSize = 2);
            foreach (var name in new[] { "Beta", "Bravo", "Beta", "Alpha", "Beta" })
                Shown(name).PerformTap();
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Equal("Beta", MediaPlayer.Queue.ActiveSong.Name);
            Assert.Equal("Beta,Alpha", Names(Songs.SongSets[2]));
            // The stored copy is polled for up to five seconds rather than read once.
            Until(() => string.Join(",", ContractFactory.Produce<ContextSet<string>>("RecentSongSet")) == "Beta,Alpha");
        }

        [Fact]
        public void Transport_MovesWithinTheActiveSetByItsModes()
        {
            Library();
            Run("Stop");
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            // From Stop, Play starts the first song of the sorted library, Alpha. The next two
            // Plays pause and then resume it.
            Run("Play");
            Assert.Equal("Alpha", Songs.ActiveSong.Name);
            Run("Play");
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            Run("Play");
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // Alpha is first, so PreviousTrack is refused until repeat is on; with repeat it wraps
            // to the last song, the escaped one.
            Assert.False(CanRun("PreviousTrack"));
            Ui(() => Songs.UseRepeat = true);
            Run("PreviousTrack");
            Assert.Equal("\u00C7\u00E2\u00E5\u00E7\u00E4\u00E0", Songs.ActiveSong.Name);
            Ui(() => Songs.UseRepeat = false);
            // From the last song, NextTrack needs repeat or shuffle. An empty set refuses it even
            // with shuffle on.
            Assert.False(CanRun("NextTrack"));
            Ui(() => Songs.UseShuffle = true);
            Assert.True(CanRun("NextTrack"));
            Ui(() => Songs.ActiveSongSet = new SongSet());
            Assert.False(CanRun("NextTrack"));
            Ui(() => Songs.ActiveSongSet = Songs.LibrarySongSet);
            Ui(() => Songs.UseShuffle = false);
            // Previous from the escaped song, last in Alpha, Beta, Bravo and it, gives Bravo.
            Run("PreviousTrack");
            Assert.Equal("Bravo", Songs.ActiveSong.Name);
            // Single repeat plays the same song again.
            Ui(() => Songs.UseOnceRepeat = true);
            Run("NextTrack");
            Assert.Equal("Bravo", Songs.ActiveSong.Name);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }

        [Fact]
        public void SongThatEnds_MovesOnToTheNext_OrAgainWithSingleRepeat()
        {
            Library();
            Shown("Alpha").PerformTap();
            // Alpha's 0:01 ends in the stub player after one second, and the app is expected to
            // move on to Beta.
            Until(() => Songs.ActiveSong.Name == "Beta");
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Ui(() => Songs.UseOnceRepeat = true);
            Shown("Alpha").PerformTap();
            // 1.5 s is past Alpha's one second, so the repeat must already have happened.
            Thread.Sleep(1500);
            Assert.Equal("Alpha", Songs.ActiveSong.Name);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }

        [Fact]
        public void TappedSet_BecomesCurrentWithItsLetters()
        {
            Library();
            Shown("Bob").PerformTap();
            // Bob's songs are Bravo and the escaped one, and their letters are B and З.
            Assert.Equal("Bravo,\u00C7\u00E2\u00E5\u00E7\u00E4\u00E0", Names(View.SongListBox.Items));
            Assert.Equal("B,З", Names(Songs.SearchSet));
        }

        [Fact]
        public void Filter_NarrowsTheActiveSetOnNameAlbumArtistGenre_EmptyGivesTheLibrary()
        {
            Library();
            // Each entry is "filter|expected". The last entry's expected list is read when the
            // array is built, right after Library, so an empty filter must give back the whole
            // library.
            foreach (var filter in new[] { "ALP|Alpha", "three|Bravo", "ann|Alpha,Beta", "jazz|Alpha", "|" + Names(View.SongListBox.Items) })
            {
                // Going back to the Top set each round lets the Until below see the filter replace
                // the current set.
                Ui(() => Songs.CurrentSongSet = Songs.SongSets[1]);
                View.FilterTextBox.Text = filter.Split('|')[0];
                View.FilterButton.PerformClick();
                Until(() => !Songs.IsBusy && Songs.CurrentSongSet != Songs.SongSets[1]);
                Assert.Equal(filter.Split('|')[1], Names(View.SongListBox.Items));
            }
        }

        [Fact]
        public void Letter_ScrollsToTheMiddleSongStartingWithIt()
        {
            Library();
            Shown("B").PerformTap();
            // Of the B songs, Beta and Bravo, Bravo is expected to be scrolled into view.
            Assert.Equal("Bravo", ((SongModel)View.SongListBox.ScrolledIntoView).Name);
            Shown("З").PerformTap();
            Assert.Equal("Звезда", ((SongModel)View.SongListBox.ScrolledIntoView).Name.ToSafeString());
        }

        [Fact]
        public void BackKey_SwallowedWhenLocked_SwitchesSets_AsksForRatingUntilAccepted()
        {
            Library();
            // Unrated, so leaving the app is expected to ask for a rating.
            Ui(() => IsolatedStorageSettings.ApplicationSettings["HasRated"] = false);
            // The double tap on TimeBar locks the page, so Back is swallowed; the double tap on
            // TimeGrid unlocks it again.
            View.TimeBar.PerformDoubleTap();
            Assert.True(App.RootFrame.PressBackKey());
            View.TimeGrid.PerformDoubleTap();
            // A non-library current set makes Back return to the library and is swallowed, whether
            // or not that set is also the active one.
            Ui(() => Songs.CurrentSongSet = Songs.ArtistSongSets[0]);
            Assert.True(App.RootFrame.PressBackKey());
            Assert.Same(Songs.LibrarySongSet, Songs.CurrentSongSet);
            Ui(() => Songs.ActiveSongSet = Songs.CurrentSongSet = Songs.ArtistSongSets[0]);
            Assert.True(App.RootFrame.PressBackKey());
            Assert.Same(Songs.LibrarySongSet, Songs.CurrentSongSet);

            // Back on the library is not swallowed. The first rating box gets "cancel" and stays
            // unrated, the second gets "ok" and rates, and the third Back asks nothing.
            var output = Console("cancel\nok\n");
            Assert.False(App.RootFrame.PressBackKey());
            Assert.False(Store.Get<MarketViewModel>().HasRated);
            Assert.False(App.RootFrame.PressBackKey());
            Assert.True(Store.Get<MarketViewModel>().HasRated);
            Assert.False(App.RootFrame.PressBackKey());
            // Ask prints the title in brackets, so this counts the rating boxes: two.
            Assert.Equal(2, output.ToString().Split("[Rate]").Length - 1);
            Assert.Contains("review page", output.ToString());
        }

        [Fact]
        public void Settings_KeptForTheNextStart_LanguageRenamesTheSetsWithFallback()
        {
            var settings = Store.Get<SettingsViewModel>();
            Ui(() =>
            {
                settings.ResumeWhenClosed = false;
                settings.ShowSystemTray = true;
                settings.TopSetSize = 3;
                Songs.SongSets[0].Name = "x";
                // Setting English is expected to rename the sets back from "x".
                settings.Language = typeof(Languages.English);
            });
            Assert.Equal("Library,Top,Recent", Names(Songs.SongSets));
            // An unknown language falls back on the UI culture's, then English.
            Ui(() =>
            {
                Songs.SongSets[2].Name = "x";
                // "Klingon" with no Language set is expected to fall back, so the set is renamed
                // "Recent" and LanguageName reads "English" in the next instance.
                settings.LanguageName = "Klingon";
                settings.Language = null;
            });
            Assert.Equal("Recent", Songs.SongSets[2].Name);
            // Until polls for the saved size; after that, a freshly produced SettingsViewModel is
            // expected to read back the other saved settings.
            Until(() => ContractFactory.Produce<SettingsViewModel>().TopSetSize == 3);
            var next = ContractFactory.Produce<SettingsViewModel>();
            Assert.False(next.ResumeWhenClosed);
            Assert.True(next.ShowSystemTray);
            Assert.Equal("English", next.LanguageName);
        }

        [Fact]
        public void Market_CountsLaunches_ShowsAds_OffersPurchaseOrTrialBox()
        {
            var output = Console("buy\n");
            var free = new MarketViewModel();
            var launches = free.StartupCounter;
            // Expose runs on the UI thread and is expected to count one launch, with ads shown in
            // the free copy.
            Ui(free.Expose);
            Assert.Equal(launches + 1, free.StartupCounter);
            Assert.True(free.UseAdvertising);
            // Hiding the ad in the free copy sends to the store page without a trial box.
            Run("HideAdUnit", free);
            Assert.Contains("Store: the page of", output.ToString());
            Assert.DoesNotContain("[Trial]", output.ToString());

            // Paid and in trial: hiding the ad is expected to show the trial box, answered by
            // "buy", and a second store page, two in all with the free one.
            AppMarketData.IsFree = false;
            Guide.IsTrialMode = true;
            try
            {
                var paid = new MarketViewModel();
                Ui(paid.Expose);
                Until(() => paid.UseAdvertising);
                Run("HideAdUnit", paid);
                Assert.Contains("[Trial]", output.ToString());
                Assert.Equal(2, output.ToString().Split("Store: the page of").Length - 1);
                // A paid copy asks for a rating only from the seventh launch.
                Run("Rate", paid);
                Assert.DoesNotContain("[Rate]", output.ToString());
            }
            finally
            {
                // Restoring IsFree lets the other tests run as the free copy.
                AppMarketData.IsFree = true;
            }
        }

        [Fact]
        public void LifeCycle_RefreshesFromTheQueue_ClosingStopsUnlessResume_ExceptionsHandled()
        {
            Library();
            // Index 2 of the sorted library is Bravo, played straight through the player so that
            // Activated has to read it from the queue.
            MediaPlayer.Play(Songs.LibrarySongSet[2].LibraryItem);
            PhoneApplicationService.Current.RaiseActivated();
            Assert.Equal("Bravo", Songs.ActiveSong.Name);
            Ui(() => Store.Get<SettingsViewModel>().ResumeWhenClosed = true);
            // Closing with ResumeWhenClosed on leaves the song playing; with it off, Closing stops
            // it.
            PhoneApplicationService.Current.RaiseClosing();
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Ui(() => Store.Get<SettingsViewModel>().ResumeWhenClosed = false);
            PhoneApplicationService.Current.RaiseClosing();
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);

            var grid = new Grid();
            grid.Tap += (sender, args) => { throw new InvalidOperationException(); };
            // Dispatcher.Invoke hands the exception to Application.Report. It is rethrown, failing
            // the test, unless the App's handler marks it handled.
            grid.PerformTap();
        }

        [Fact]
        public void Display_MinutesRepairedNamesProgressBarAndAttachedSlots()
        {
            var minutes = new AbsMinutesConverter();
            // 1 day, 2 h, 5 min 59 s is 1440 + 120 + 5 = 1565 whole minutes; the 59 s are dropped.
            // A null value gives "**".
            Assert.Equal("1565", minutes.Convert(new TimeSpan(1, 2, 5, 59), null, null, null));
            Assert.Equal("**", minutes.Convert(null, null, null, null));
            Assert.Equal("Звезда", "\u00C7\u00E2\u00E5\u00E7\u00E4\u00E0".ToSafeString());
            Assert.Equal("Привет", "Привет".ToSafeString());

            var bar = new SafeProgressBar { Maximum = 180, Value = 42 };
            // Values set on the SafeProgressBar are expected to be read back through the base
            // ProgressBar.
            Assert.Equal(42, ((ProgressBar)bar).Value);
            Assert.Equal(180, ((ProgressBar)bar).Maximum);

            var element = new Grid();
            Aides.Attacher.SetText(element, "label");
            Aides.Attacher.SetImageSource1(element, new Image());
            Assert.Equal("label", Aides.Attacher.GetText(element));
            // ImageSource1 is kept apart from ImageSource, so setting one leaves the other null.
            Assert.Null(Aides.Attacher.GetImageSource(element));
            Assert.NotNull(Aides.Attacher.GetImageSource1(element));
        }

        /// <summary>
        /// ImageSource is abstract, so the test needs a subclass of its own.
        /// </summary>
        class Image : ImageSource { }

        [Fact]
        public void Navigator_ByUriStringAndView_WithBackModes()
        {
            Library();
            Assert.Equal("/Views/SongView.xaml", Navigator.GetViewPath<SongView>());
            // Starting from the empty stack Library leaves, two forward navigations give two
            // entries.
            Ui(() => Navigator.Navigate<SongView>());
            Ui(() => Navigator.Navigate(new Uri("/Views/SongView.xaml", UriKind.Relative)));
            Assert.Equal(2, Navigator.Frame.BackStack.Count());
            // DisableBack, and CleanBackStack to a page that has no view, are both expected to
            // leave the count at two.
            Ui(() => Navigator.Navigate("/ActivePlayer;component/Views/SongView.xaml", Navigator.Mode.DisableBack));
            Assert.Equal(2, Navigator.Frame.BackStack.Count());
            Ui(() => Navigator.Navigate("/Views/None.xaml", Navigator.Mode.CleanBackStack));
            Assert.Equal(2, Navigator.Frame.BackStack.Count());
            // "GoBack" drops one entry, and CleanBackStack to SongView empties the stack.
            Ui(() => Navigator.Navigate("GoBack"));
            Assert.Single(Navigator.Frame.BackStack);
            Ui(() => Navigator.Navigate<SongView>(Navigator.Mode.CleanBackStack));
            Assert.Empty(Navigator.Frame.BackStack);
        }
    }
}
