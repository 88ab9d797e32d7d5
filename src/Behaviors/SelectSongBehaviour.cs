/*
 * When the attached control is tapped, the behaviour finds the first ListBoxItem among the
 * control's visual ancestors. It treats that item's DataContext as a SongModel and makes it the
 * active song on the shared SongViewModel.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Aero;
using ActivePlayer.Models;
using ActivePlayer.ViewModels;

namespace ActivePlayer.Behaviors
{
    public class SelectSongBehaviour : Behavior<Control>
    {
        protected override void OnAttached()
        {           
            AssociatedObject.Tap += (sender, args) =>
                                        {
                                            // First throws if the control has no ListBoxItem
                                            // ancestor, so the behaviour belongs only inside list
                                            // item templates.
                                            var song = sender
                                                .Of<Control>()
                                                .GetVisualAncestors<ListBoxItem>()
                                                .First().DataContext.Of<SongModel>();

                                            Store.Get<SongViewModel>().ActiveSong = song;
                                        };
        }
    }
}
