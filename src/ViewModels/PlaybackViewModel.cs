using System;
using System.Windows.Threading;
using Aero;
using Microsoft.Xna.Framework.Media;

namespace ActivePlayer.ViewModels
{
    /// <summary>
    /// The player's position and state; once exposed, the position is raised every second, so the
    /// time and the progress bar follow the song.
    /// </summary>
    public class PlaybackViewModel : ContextObject, IExposable
    {
        public TimeSpan PlayPosition
        {
            get { return MediaPlayer.PlayPosition; }
        }

        public MediaState PlayState
        {
            get { return MediaPlayer.State; }
        }

        public virtual void Expose()
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (sender, args) => RaisePropertyChanged(() => PlayPosition);
            timer.Start();
        }
    }
}
