using System;
using Microsoft.Xna.Framework.Media;

namespace ActivePlayer.Models
{
    /// <summary>
    /// A song of the phone's library, with the names of its artist, album and genre.
    /// </summary>
    public class SongModel
    {
        public SongModel(Song song)
        {
            LibraryItem = song;
            Name = song.Name;
            Artist = song.Artist.Name;
            Album = song.Album.Name;
            Genre = song.Genre.Name;
            Duration = song.Duration;
            PlayCount = song.PlayCount;
        }

        public Song LibraryItem { get; private set; }

        public string Name { get; private set; }

        public string Artist { get; private set; }

        public string Album { get; private set; }

        public string Genre { get; private set; }

        public TimeSpan Duration { get; private set; }

        public int PlayCount { get; private set; }
    }
}
