/*
 * Drives music playback over the device media library. On Expose it builds a name-sorted song set
 * from the library's songs, then wires the shuffle and repeat flags, the play position and the
 * media commands to handlers. The next and previous commands ask CanMoveBy whether a move is
 * allowed and GetBy for the target song, which is then assigned to ActiveSong. UpdateState runs
 * when a mode flag or the player's media state changes: it refreshes command availability and
 * playback properties, or advances when a track has just ended. The navigation and play handlers
 * read ActiveSongSet without a null check, so it needs a value before they run.
 */
using System.ComponentModel;
using System.Linq;
using ActivePlayer.Models;
using Aero;
using static Aero.Unity;
using Microsoft.Xna.Framework.Media;
using System;
using System.Windows.Input;

namespace ActivePlayer.ViewModels
{
    public class LibraryViewModel : PlaybackViewModel
    {
        public SongModel ActiveSong
        {
            get { return Get(() => ActiveSong); }
            // A null assignment keeps the current song, so the Stop command clears ActiveSong by
            // calling Set directly instead of using this setter.
            set { Set(() => ActiveSong, value ?? ActiveSong); }
        }

        public SongSet ActiveSongSet
        {
            get { return Get(() => ActiveSongSet); }
            set { Set(() => ActiveSongSet, value); }
        }

        /// <summary>
        /// Holds the whole library and is filled once in Expose; ActiveSongSet is a separate
        /// property and may hold another set.
        /// </summary>
        public SongSet LibrarySongSet { get; private set; }

        public bool UseShuffle
        {
            get { return Get(() => UseShuffle); }
            set { Set(() => UseShuffle, value); }
        }

        public bool UseRepeat
        {
            get { return Get(() => UseRepeat); }
            set { Set(() => UseRepeat, value); }
        }

        public bool UseOnceRepeat
        {
            get { return Get(() => UseOnceRepeat); }
            set { Set(() => UseOnceRepeat, value); }
        }

        public override void Expose()
        {
            base.Expose();
            
            LibrarySongSet = new SongSet
                                 {
                                     Name = App.Localize("Library")
                                 };
            (from Song s in new MediaLibrary().Songs select new SongModel(s))
                .OrderBy(song => song.Name)
                .ForEach(LibrarySongSet.Add);

            this[() => UseRepeat].PropertyChanged += (sender, args) => UpdateState();
            this[() => UseOnceRepeat].PropertyChanged += (sender, args) => UpdateState();
            this[() => UseShuffle].PropertyChanged += (sender, args) => UpdateState();

            // Each position change is checked so that a finished or missing song re-raises
            // ActiveSong.
            this[() => PlayPosition].PropertyChanged += HandleLibraryItemWatcher;

            this[MediaCommands.NextTrack].CanExecute += (sender, args) => args.CanExecute = CanMoveBy(1);
            this[MediaCommands.NextTrack].Executed += (sender, args) => ActiveSong = GetBy(1);

            this[MediaCommands.PreviousTrack].CanExecute += (sender, args) => args.CanExecute = CanMoveBy(-1);
            this[MediaCommands.PreviousTrack].Executed += (sender, args) => ActiveSong = GetBy(-1);

            this[MediaCommands.Stop].Executed += (sender, args) => Set(() => ActiveSong, null);

            // Toggles playback: while playing it pauses. Otherwise it selects the first song of
            // ActiveSongSet when none is active, resumes a paused song, or starts the active
            // song's library item.
            this[MediaCommands.Play].Executed += (sender, args) =>
                {
                    if (MediaPlayer.State != MediaState.Playing)
                    {
                        if (ActiveSong == null)
                            ActiveSong = ActiveSongSet.FirstOrDefault();
                        else if (MediaPlayer.State == MediaState.Paused)
                            MediaPlayer.Resume();
                        else
                            MediaPlayer.Play(ActiveSong.LibraryItem);
                    }
                    else
                        MediaPlayer.Pause();
                };

            this[Context.Refresh].Executed += (sender, args) =>
                                                  {
                                                      // When the queue's current song is not in the
                                                      // library, FirstOrDefault yields null and the setter
                                                      // keeps the current song.
                                                      ActiveSong = LibrarySongSet.FirstOrDefault(i => i.LibraryItem == MediaPlayer.Queue.ActiveSong);
                                                  };

            MediaPlayer.MediaStateChanged += (sender, args) => UpdateState(true);
        }

        void UpdateState(bool mediaStateChanged = false)
        {
            // A pause at position zero after a state change is taken as the end of a track, so it
            // moves to the next song and skips the refresh below.
            if (mediaStateChanged && PlayState == MediaState.Paused && PlayPosition == TimeSpan.Zero && CanMoveBy(1))
            {
                ActiveSong = GetBy(1);
                return;
            }
            
            MediaCommands.Play.RaiseCanExecuteChanged();
            MediaCommands.Pause.RaiseCanExecuteChanged();
            MediaCommands.NextTrack.RaiseCanExecuteChanged();
            MediaCommands.PreviousTrack.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => PlayPosition);
            RaisePropertyChanged(() => PlayState);
        }

        /// <summary>
        /// With repeat and shuffle off, in a 3-song set with the active song at index 2, step 1
        /// gives 3, which is not below Count, so next is disabled. If ActiveSong is not in the set,
        /// IndexOf gives -1 and step 1 gives index 0.
        /// </summary>
        bool CanMoveBy(int step)
        {
            // Single repeat always allows moving, repeat and shuffle in a non-empty set; otherwise
            // the target index must stay within 0..Count-1.
            return UseOnceRepeat ||
                   ((UseRepeat || UseShuffle) && ActiveSongSet.Any() ||
                    (ActiveSongSet.IndexOf(ActiveSong) + step < ActiveSongSet.Count &&
                     (ActiveSongSet.IndexOf(ActiveSong) + step >= 0)));
        }

        SongModel GetBy(int step)
        {
            // Single repeat stops the player, re-raises ActiveSong and returns the same song.
            if (UseOnceRepeat)
            {
                MediaPlayer.Stop();
                RaisePropertyChanged(() => ActiveSong);
                return ActiveSong;
            }

            var nextOrCurrIndex = ActiveSongSet.IndexOf(ActiveSong) + step;
            // A negative index wraps from the end: in a 5-song set at index 0, step -1 gives -1
            // and then 4.
            nextOrCurrIndex = nextOrCurrIndex < 0 ? ActiveSongSet.Count + nextOrCurrIndex : nextOrCurrIndex;

            // Shuffle picks by the current millisecond modulo Count; otherwise the modulo wraps
            // past the end, so index 4 with step 1 gives 5 % 5 = 0.
            var nextOrCurrBoundIndex = UseShuffle
                                           ? DateTime.Now.Millisecond%ActiveSongSet.Count
                                           : Math.Abs(nextOrCurrIndex%ActiveSongSet.Count);

            return ActiveSongSet[nextOrCurrBoundIndex];
        }
        
        #region Handlers

        void HandleLibraryItemWatcher(object sender, PropertyChangedEventArgs args)
        {
            // Returns while the position is within the song's duration; it raises only when there
            // is no song or the position has passed the duration.
            if (ActiveSong != null && !(PlayPosition > ActiveSong.Duration)) return;
            RaisePropertyChanged(() => ActiveSong);
        }

        #endregion
    }

    /// <summary>
    /// Store and advertising settings held as constants, plus an IsFree flag that, unlike the
    /// constants, can be changed at run time.
    /// </summary>
    public static class AppMarketData
    {
        public const string TargetBuyApp = @"00000000-0000-0000-0000-000000000000";
        public const string AdUnitId = "AD_UNIT_ID";
        public const string AdAppId = "00000000-0000-0000-0000-000000000000";
        public static bool IsFree = true;
    }
}
