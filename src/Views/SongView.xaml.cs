/*
 * Code-behind for the song list page, which binds to the SongViewModel from Aero.Store and wires
 * gestures in the constructor. Taps on the progress and time bars scroll the list to the active
 * song, unless the user has dragged or flicked the list in the last four seconds. Double taps
 * switch the unlock toggle, and the back key uses that toggle to decide whether it may leave the
 * page. The filter button runs the context's Search command. Letter buttons jump to songs whose
 * names start with that letter.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Phone.Controls;
using ActivePlayer.ViewModels;
using System.Windows.Media.Animation;
using Aero;
using ActivePlayer.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActivePlayer.Views
{
    public partial class SongView : PhoneApplicationPage
    {
        #region Constructors

        public SongView()
        {
            this.InitializeComponent();
            this.DataContext = Aero.Store.Get<SongViewModel>();
            this.PlayPositionProgressBar.ManipulationStarted += delegate(object sender, ManipulationStartedEventArgs args)
            {
                this.ScrollIntoActiveSong();
            };

            this.Loaded += delegate(object sender, RoutedEventArgs args)
            {
                // Scrolls to the active song on load without the four-second check in
                // ScrollIntoActiveSong, because no user manipulation has happened yet.
                this.RootStoryboard.Begin();
                var activeSong = Aero.Store.Get<SongViewModel>().ActiveSong;

                if (activeSong != null)
                {
                    this.SongListBox.ScrollIntoView(activeSong);
                }
            };

            this.TimeBar.Tap += delegate(object sender, GestureEventArgs args)
            {
                this.ScrollIntoActiveSong();
            };

            this.TimeBar.DoubleTap += delegate(object sender, GestureEventArgs args)
            {
                // Double tapping the time bar locks the page and double tapping the time grid
                // unlocks it, and the back-key handler reads that state.
                this.UnlockButton.IsChecked = false;
            };
            this.TimeGrid.DoubleTap += delegate(object sender, GestureEventArgs args)
            {
                this.UnlockButton.IsChecked = true;
            };

            this.SongProgressBar.Tap += (sender, args) => MessageBox.Show(Aero.Unity.App.Localize("RewindTooltip", null));

            this.SongListBox.ManipulationCompleted += delegate(object sender, ManipulationCompletedEventArgs args)
            {
                this.ManipulationTimeStamp = DateTime.Now;
            };

            this.SongListBox.ManipulationStarted += delegate(object sender, ManipulationStartedEventArgs args)
            {
                this.ManipulationTimeStamp = DateTime.Now;
            };

            this.FilterButton.Click += delegate(object sender, RoutedEventArgs args)
            {
                // The button stays hidden after a search until the filter text changes, which
                // prevents running the same search again.
                this.FilterButton.Visibility = Visibility.Collapsed;
                Aero.ContextSugar.GetMediator(Aero.Store.Get<SongViewModel>(), (ICommand)Aero.Context.Get("Search"), this).Execute(this.FilterTextBox.Text);
            };

            this.FilterTextBox.TextChanged += delegate(object sender, TextChangedEventArgs args)
            {
                this.FilterButton.Visibility = Visibility.Visible;
            };

            this.BackKeyPress += delegate(object sender, CancelEventArgs args)
            {
                // A null or false toggle counts as locked, so back presses are swallowed entirely.
                if (this.UnlockButton.IsChecked != true)
                {
                    args.Cancel = true;
                    return;
                }

                var songViewModel = Aero.Store.Get<SongViewModel>();
                // From the library set, back runs the Rate command and is not cancelled, so the
                // page navigates away.
                if (songViewModel.CurrentSongSet == songViewModel.LibrarySongSet)
                {
                    var marketViewModel = Aero.Store.Get<MarketViewModel>();
                    Aero.ContextSugar.GetMediator(marketViewModel, Aero.Context.Rate, this).Execute(null);
                }
                else
                {
                    // Steps back one level per press: any other set goes to the active set, and
                    // the active set goes to the library. Navigation is cancelled so the page
                    // stays open.
                    songViewModel.CurrentSongSet = (songViewModel.ActiveSongSet == songViewModel.CurrentSongSet) ? songViewModel.LibrarySongSet : songViewModel.ActiveSongSet;
                    args.Cancel = true;
                }
            };
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Holds the last time the song list was dragged or flicked. It starts at
        /// DateTime.MinValue, so the first auto-scroll is never suppressed.
        /// </summary>
        private DateTime ManipulationTimeStamp { get; set; }

        #endregion Properties

        #region Methods

        private void ScrollIntoActiveSong()
        {
            // Example: if a flick ended at 10:00:00, a tap at 10:00:03 is ignored and a tap at
            // 10:00:05 scrolls.
            if (this.ManipulationTimeStamp.AddSeconds(4) > DateTime.Now)
            {
                return;
            }

            var activeSong = Aero.Store.Get<SongViewModel>().ActiveSong;
            if (activeSong != null)
            {
                this.SongListBox.ScrollIntoView(activeSong);
            }
        }

        private void SelectLetter(object sender, RoutedEventArgs e)
        {
            var start = Aero.Sugar.Of<Button>(sender).Content.ToString();
            // Names are decoded and upper-cased before matching, so the button's content is
            // matched against the upper-case form of each name.
            var models = from SongModel i in this.SongListBox.Items where Converters.Decoder.ToSafeString(i.Name).ToUpper().StartsWith(start) select i;
            var items = models.ToList();
            // Picks the middle match so that the whole run of matching songs tends to come into
            // view. With 5 matches it picks index 2, and with no matches nothing scrolls.
            var song = items.Any() ? items[items.Count / 2] : null;
            if (song != null)
            {
                this.SongListBox.ScrollIntoView(song);
            }
        }
        #endregion Methods
    }
}
