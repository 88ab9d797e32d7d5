/*
 * Builds the song library view by grouping LibrarySongSet into per-artist and per-artist-album
 * sets and adding top-played and recent sets alongside the full library. Property-change handlers
 * drive the rest of the behaviour. A new CurrentSongSet rebuilds the initial-letter SearchSet. A
 * new ActiveSong starts playback and updates the persisted recent list. A new Filter, fed by the
 * Search command, narrows ActiveSongSet into a fresh CurrentSongSet after a delay.
 */
using ActivePlayer.Converters;
using ActivePlayer.Models;
using Aero;
using static Aero.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xna.Framework.Media;

namespace ActivePlayer.ViewModels
{
	internal class SongViewModel : LibraryViewModel
	{
		public SongSet CurrentSongSet {
			get { return Get<SongSet> (() => CurrentSongSet); }
			set { Set (() => CurrentSongSet, value); }
		}

		public ContextSet<SongSet> SongSets { get; set; }

		public ContextSet<SongSet> ArtistSongSets { get; set; }

		public ContextSet<SongSet> AlbumSongSets { get; set; }

		public ContextSet<char> SearchSet { get; set; }

		public bool IsBusy {
			get { return Get (() => IsBusy, false); }
			set { Set (() => IsBusy, value); }
		}

		public string Filter {
			get { return Get<string> (() => Filter); }
			set { Set (() => Filter, value); }
		}

		public override void Expose ()
		{
			base.Expose ();

			Store.Get<SettingsViewModel> ();

			ActiveSongSet = CurrentSongSet = LibrarySongSet;

			// One set per distinct artist, ordered by artist name, each holding that artist's
			// songs.
			ArtistSongSets = LibrarySongSet.Select (s => s.Artist).Distinct ().OrderBy (a => a).Select (
                artist => new SongSet (LibrarySongSet.Where (s => s.Artist == artist)) {Name = artist}).ToSet ();

			AlbumSongSets = new ContextSet<SongSet> ();

			// Album sets are named artist plus " #" plus album and are filtered from the whole
			// library by both artist and album.
			ArtistSongSets
				.Select (artistSongSet => new {artistSongSet, artistName = artistSongSet.Name})
				.Select (a => a.artistSongSet.Select (i => i.Album).Distinct ().Select (album => new SongSet (LibrarySongSet.Where (s => s.Artist == a.artistName && s.Album == album)) {Name = a.artistName + " #" + album}))
				.ForEach (s => s.ForEach (AlbumSongSets.Add));

			var settingsViewModel = Store.Get<SettingsViewModel> ();

			// Holds the TopSetSize songs with the highest PlayCount.
			var topSongSet = new SongSet (LibrarySongSet.OrderByDescending (s => s.PlayCount).Take (settingsViewModel.TopSetSize)) {Name = Unity.App.Localize ("Top")};

			// Restores recent song names from the stored snapshot, takes the first library song
			// with each name and drops names with no match.
			var recentSongSet =
				new SongSet (
					ContractFactory.Produce<ContextSet<string>> ("RecentSongSet").Select (n => LibrarySongSet.FirstOrDefault (t => t.Name == n))
                        .Where (s => s != null).ToSet ()) {Name = Unity.App.Localize ("Recent")};

			SongSets = new ContextSet<SongSet> {LibrarySongSet, topSongSet, recentSongSet};

		    // Subscribed before the raise below, so that raise builds SearchSet for the initial
		    // set.
		    this[() => CurrentSongSet].PropertyChanged += (sender, args) => {
                SearchSet = CurrentSongSet.Select (s => char.ToUpper (Decoder.ToSafeString (s.Name)[0])).Distinct ().ToSet ();
                RaisePropertyChanged (() => SearchSet);
            };
			RaisePropertyChanged (() => CurrentSongSet);

			this[() => ActiveSong].PropertyChanged += async delegate {
				if (ActiveSong != null) {
					// Playback restarts only for a different song or when not playing, and the
					// viewed set becomes the active one.
					if (MediaPlayer.Queue.ActiveSong != ActiveSong.LibraryItem || PlayState != MediaState.Playing) {
						if (ActiveSongSet != CurrentSongSet)
							ActiveSongSet = CurrentSongSet;
						MediaPlayer.Play (ActiveSong.LibraryItem);

						// Moves the song to the front and trims to RecentSetSize; with size 3,
						// [A,B,C] becomes [B,A,C] on playing B, or [D,A,B] on playing D.
						recentSongSet.Where (s => s == ActiveSong).ToList ().ForEach (s => recentSongSet.Remove (ActiveSong));
						recentSongSet.Insert (0, ActiveSong);
						recentSongSet.Skip (settingsViewModel.RecentSetSize).ToList ().ForEach (s => recentSongSet.Remove (s));
						await Task.Factory.StartNew (() => ContractFactory.Snapshot (recentSongSet.Select (s => s.Name).ToSet (), "RecentSongSet"));
					}
				}
				else {
					MediaPlayer.Stop ();
				}
			};

			this[() => Filter].PropertyChanged += async (sender, args) => {
				IsBusy = true;
				// Filter is read after the 1.6 second wait, so the latest typed value is used.
				await Task.Factory.StartNew (() => Thread.Sleep (1600));

				var pattern = Filter;

				if (Sugar.IsNullOrEmpty (pattern)) {
					CurrentSongSet = LibrarySongSet;

					IsBusy = false;
					return;
				}

				pattern = pattern.ToLower ();

				// A whitespace-only pattern keeps all of ActiveSongSet; otherwise the match is a
				// case-insensitive substring over name, album, artist and genre.
				var songs = string.IsNullOrWhiteSpace (pattern)
					? ActiveSongSet.ToList ()
					: ActiveSongSet.Where (s => (s.Name + " " + s.Album + " " + s.Artist + " " + s.Genre).ToLower ().Contains (pattern)).ToList ();

				CurrentSongSet = new SongSet (songs) {Name = ActiveSongSet.Name + "#" + Filter};

				IsBusy = false;
			};

			// A non-string parameter sets Filter to null, which restores the full library.
			this[(ICommand) Context.Get ("Search")].Executed += (sender, args) => Filter = args.Parameter as string;
		}
	}
}
