/*
 * When the attached control is tapped, the behaviour finds the first ListBoxItem among the
 * control's visual ancestors. It treats that item's DataContext as a SongSet and makes it the
 * current set on the shared SongViewModel.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Aero;
using ActivePlayer.Models;
using ActivePlayer.ViewModels;

namespace ActivePlayer.Behaviors
{
    public class SelectSetBehaviour : Behavior<Control>
    {
        protected override void OnAttached()
        {            
            AssociatedObject.Tap += (sender, args) =>
                                        {
                                            // First throws if the control has no ListBoxItem
                                            // ancestor, so the behaviour belongs only inside list
                                            // item templates.
                                            var set = sender
                                                .Of<Control>()
                                                .GetVisualAncestors<ListBoxItem>()
                                                .First().DataContext.Of<SongSet>();

                                            Store.Get<SongViewModel>().CurrentSongSet = set;
                                        };
        }
    }
}
