// Stand-in for the phone's Microsoft.Xna.Framework: its music library, read from a file, a player
// that plays no sound but keeps time, and the Guide's message box.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        /// <summary>The player raises its events on the UI thread by itself, so there is nothing to pump.</summary>
        public static void Update() { }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public class Artist { public string Name { get; internal set; } }
    public class Album { public string Name { get; internal set; } }
    public class Genre { public string Name { get; internal set; } }

    public class Song
    {
        public string Name { get; internal set; }
        public Artist Artist { get; internal set; }
        public Album Album { get; internal set; }
        public Genre Genre { get; internal set; }
        public TimeSpan Duration { get; internal set; }
        public int PlayCount { get; internal set; }
    }

    /// <summary>
    /// The phone's songs: the tab-separated file named by the MEDIA_LIBRARY setting, a header line then
    /// Name, Artist, Album, Genre, Duration (m:ss), PlayCount; none set: no songs.
    /// </summary>
    public class MediaLibrary
    {
        public MediaLibrary()
        {
            var path = Environment.GetEnvironmentVariable("MEDIA_LIBRARY");
            Songs = path == null ? new List<Song>() : File.ReadAllLines(path).Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).Select(c => new Song
            {
                Name = c[0],
                Artist = new Artist { Name = c[1] },
                Album = new Album { Name = c[2] },
                Genre = new Genre { Name = c[3] },
                Duration = TimeSpan.ParseExact(c[4], @"m\:ss", CultureInfo.InvariantCulture),
                PlayCount = int.Parse(c[5])
            }).ToList();
        }

        public List<Song> Songs { get; private set; }
    }

    public class MediaQueue
    {
        public Song ActiveSong { get; internal set; }
    }

    /// <summary>
    /// Keeps time without sound. A song ends by itself after its Duration and then reports Paused at
    /// position zero, as the phone does; MediaStateChanged comes on a change of state.
    /// </summary>
    public static class MediaPlayer
    {
        static readonly Stopwatch Clock = new Stopwatch();
        static TimeSpan offset;
        static int run;
        static Timer end;

        public static MediaState State { get; private set; }
        public static MediaQueue Queue { get; } = new MediaQueue();
        public static event EventHandler<EventArgs> MediaStateChanged;

        public static TimeSpan PlayPosition
        {
            get { return State == MediaState.Playing ? offset + Clock.Elapsed : offset; }
        }

        public static void Play(Song song)
        {
            Queue.ActiveSong = song;
            offset = TimeSpan.Zero;
            Start();
        }

        public static void Resume()
        {
            if (State == MediaState.Paused) Start();
        }

        public static void Pause()
        {
            if (State != MediaState.Playing) return;
            offset = PlayPosition;
            Change(MediaState.Paused);
        }

        public static void Stop()
        {
            offset = TimeSpan.Zero;
            Change(MediaState.Stopped);
        }

        static void Start()
        {
            var current = ++run;
            Clock.Restart();
            if (end != null) end.Dispose();
            var left = Queue.ActiveSong.Duration - offset;
            end = new Timer(_ => Dispatcher.Invoke(() =>
            {
                if (current != run || State != MediaState.Playing) return;
                offset = TimeSpan.Zero;
                Change(MediaState.Paused);
            }), null, left < TimeSpan.Zero ? TimeSpan.Zero : left, Timeout.InfiniteTimeSpan);
            Change(MediaState.Playing);
        }

        static void Change(MediaState state)
        {
            if (state != MediaState.Playing) run++;
            if (state == State) return;
            State = state;
            MediaStateChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None }

    public static class Guide
    {
        /// <summary>Unpaid: no store here says otherwise. Only a test sets it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>Prints the box and reads the answer as a line of standard input; the callback runs at once.</summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            var result = Task.FromResult(System.Windows.MessageBox.Ask(title, text, buttons.ToList()));
            callback?.Invoke(result);
            return result;
        }

        /// <summary>The index of the button chosen; null for none.</summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }
    }
}
