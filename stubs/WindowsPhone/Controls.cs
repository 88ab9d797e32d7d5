// Stand-in for the phone's System.Windows.Controls: the controls that the app and its XAML use,
// holding their state only. No layout, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }

    public class ContentControl : Control
    {
        object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value is FrameworkElement) ((FrameworkElement)value).Parent = this;
            }
        }

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { if (content is FrameworkElement) yield return (FrameworkElement)content; }
        }
    }

    public class Button : Primitives.ButtonBase { }

    public class ListBoxItem : ContentControl { }

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// Text starts null here, so an untouched TextBlock shows nothing; the phone's TextBlock
        /// starts with an empty string.
        /// </summary>
        public string Text { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }

    public class TextBox : Control
    {
        string text;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>The host types into the box by setting Text.</summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                Dispatcher.Invoke(() => TextChanged?.Invoke(this, new TextChangedEventArgs()));
            }
        }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return Children.OfType<FrameworkElement>(); }
        }
    }

    public class Grid : Panel { }

    /// <summary>Items holds the data items; each gets a container whose DataContext is the item.</summary>
    public class ItemsControl : Control
    {
        IEnumerable source;
        DataTemplate template;
        readonly List<FrameworkElement> containers = new List<FrameworkElement>();

        public List<object> Items { get; } = new List<object>();

        public IEnumerable ItemsSource
        {
            get { return source; }
            set
            {
                if (value == source) return;
                if (source is INotifyCollectionChanged) ((INotifyCollectionChanged)source).CollectionChanged -= Rebuild;
                source = value;
                if (source is INotifyCollectionChanged) ((INotifyCollectionChanged)source).CollectionChanged += Rebuild;
                Rebuild(null, null);
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return template; }
            set { template = value; Rebuild(null, null); }
        }

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return containers; }
        }

        internal virtual ContentControl CreateContainer()
        {
            return new ContentControl();
        }

        void Rebuild(object sender, NotifyCollectionChangedEventArgs args)
        {
            Items.Clear();
            containers.Clear();
            foreach (var item in source ?? new object[0])
            {
                var container = CreateContainer();
                container.Parent = this;
                container.DataContext = item;
                container.Content = template == null ? item : template.LoadContent(container);
                Items.Add(item);
                containers.Add(container);
            }
        }
    }

    public class ListBox : ItemsControl
    {
        /// <summary>The item last scrolled into view, for the host to show.</summary>
        public object ScrolledIntoView { get; private set; }

        /// <summary>
        /// This only records the item; the phone's ListBox scrolls so that the item is visible.
        /// </summary>
        public void ScrollIntoView(object item)
        {
            ScrolledIntoView = item;
        }

        internal override ContentControl CreateContainer()
        {
            return new ListBoxItem();
        }
    }

    public class ProgressBar : Primitives.RangeBase { }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        public void PerformClick()
        {
            Dispatcher.Invoke(OnClick);
        }

        internal virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }

        internal override void OnTapped()
        {
            OnClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; }

        /// <summary>
        /// It flips between checked and unchecked, and a null state becomes checked. Only Click is
        /// raised, while the phone's ToggleButton also raises Checked or Unchecked.
        /// </summary>
        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class RangeBase : Control
    {
        /// <summary>
        /// These are plain values: Value is not kept between Minimum and Maximum and no
        /// ValueChanged is raised, as the phone's RangeBase would do.
        /// </summary>
        public double Value { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }
}
