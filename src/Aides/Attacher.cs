/*
 * Registers four attached properties on Attacher, a string Text and three ImageSource slots, so
 * any DependencyObject can carry extra text and images set from XAML or code. Each property
 * follows one pattern: a static field registered once, plus a Set/Get pair that XAML finds by
 * naming convention on the owner type. All four default to null, so reading an element that never
 * had one set returns null.
 */
using System.Windows;
using System.Windows.Media;

namespace ActivePlayer.Aides
{
    public static class Attacher
    {
        /// <summary>
        /// The name "Text" and owner Attacher are what XAML resolves as Attacher.Text, so the
        /// SetText/GetText pair below must keep the same name stem or the parser cannot find the
        /// attached property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(Attacher), new PropertyMetadata(default(string)));

        public static void SetText(DependencyObject element, string value)
        {
            element.SetValue(TextProperty, value);
        }

        public static string GetText(DependencyObject element)
        {
            // The cast holds because the property is registered as string; an element with no
            // value set gives the null default.
            return (string)element.GetValue(TextProperty);
        }

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.RegisterAttached("ImageSource", typeof(ImageSource), typeof(Attacher), new PropertyMetadata(null));

        public static void SetImageSource(DependencyObject element, ImageSource value)
        {
            element.SetValue(ImageSourceProperty, value);
        }

        public static ImageSource GetImageSource(DependencyObject element)
        {
            return (ImageSource)element.GetValue(ImageSourceProperty);
        }

        /// <summary>
        /// ImageSource1 and ImageSource2 are separate slots with the same type and null default,
        /// and nothing here ties them to ImageSource or to each other.
        /// </summary>
        public static readonly DependencyProperty ImageSource1Property = DependencyProperty.RegisterAttached("ImageSource1", typeof(ImageSource), typeof(Attacher), new PropertyMetadata(null));

        public static void SetImageSource1(DependencyObject element, ImageSource value)
        {
            element.SetValue(ImageSource1Property, value);
        }

        public static ImageSource GetImageSource1(DependencyObject element)
        {
            return (ImageSource)element.GetValue(ImageSource1Property);
        }

        public static readonly DependencyProperty ImageSource2Property = DependencyProperty.RegisterAttached("ImageSource2", typeof(ImageSource), typeof(Attacher), new PropertyMetadata(null));

        public static void SetImageSource2(DependencyObject element, ImageSource value)
        {
            element.SetValue(ImageSource2Property, value);
        }

        public static ImageSource GetImageSource2(DependencyObject element)
        {
            return (ImageSource)element.GetValue(ImageSource2Property);
        }
    }
}
