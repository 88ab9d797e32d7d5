using System.Collections.Generic;
using System.ComponentModel;
using Aero;

namespace ActivePlayer.Models
{
    /// <summary>
    /// A named list of songs; a new name is announced, so a renamed set shows its new name.
    /// </summary>
    public class SongSet : ContextSet<SongModel>
    {
        private string _name;

        public SongSet()
        {
        }

        public SongSet(IEnumerable<SongModel> songs) : base(songs)
        {
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Name"));
            }
        }
    }
}
