/*
 * SafeProgressBar declares its own Value, Minimum and Maximum dependency properties, which hide
 * the ProgressBar ones. Each change callback copies the new number onto the matching base
 * property. Bindings and setters on SafeProgressBar therefore land here first, and the base bar
 * receives a value only after it has been stored here.
 */
using System.Windows;
using System.Windows.Controls;
using Aero;

namespace ActivePlayer.Controls
{
    public class SafeProgressBar : ProgressBar
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(SafeProgressBar), new PropertyMetadata((o, args) =>
        {
            // Going through the ProgressBar view makes the assignment reach the hidden base Value;
            // assigning through SafeProgressBar would only set this property again.
            o.Of<ProgressBar>().Value = o.Of<SafeProgressBar>().Value;
        }));

        public double Value
        {
            get { return (double) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(SafeProgressBar), new PropertyMetadata((o, args) =>
        {
            // The callbacks run only when the stored value actually changes, so setting the same
            // number again does not push it to the base bar a second time.
            o.Of<ProgressBar>().Minimum = o.Of<SafeProgressBar>().Minimum;
        }));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(SafeProgressBar), new PropertyMetadata((o, args) =>
        {
            o.Of<ProgressBar>().Maximum = o.Of<SafeProgressBar>().Maximum;
        }));

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
    }
}
