// Stand-in for the phone's System.Windows (Silverlight for Windows Phone 8): dependency properties,
// the element tree, bindings, application, dialogs and the UI thread. No layout, no drawing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs { }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(PropertyChangedCallback callback) : this(null, callback) { }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback callback)
        {
            DefaultValue = defaultValue;
            Callback = callback;
        }

        internal object DefaultValue;
        internal PropertyChangedCallback Callback;
    }

    public class DependencyProperty
    {
        internal PropertyMetadata Metadata;
        internal object Default;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            // An unset value type reads as its default, whatever the metadata says.
            var value = metadata == null ? null : metadata.DefaultValue;
            return new DependencyProperty { Metadata = metadata, Default = value ?? (propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null) };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            return Register(name, propertyType, ownerType, metadata);
        }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty property)
        {
            object value;
            return values.TryGetValue(property, out value) ? value : property.Default;
        }

        public void SetValue(DependencyProperty property, object value)
        {
            var old = GetValue(property);
            values[property] = value;
            // The callback gets empty event args in this stub, unlike Silverlight, whose
            // DependencyPropertyChangedEventArgs carry the property and its old and new values.
            if (!Equals(old, value) && property.Metadata != null && property.Metadata.Callback != null)
                property.Metadata.Callback(this, new DependencyPropertyChangedEventArgs());
        }
    }

    public enum Visibility { Visible, Collapsed }

    public class RoutedEventArgs : EventArgs { }

    public class ResourceDictionary : Dictionary<object, object> { }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        // The host's gestures: each runs on the UI thread.
        public void PerformTap()
        {
            Dispatcher.Invoke(() =>
            {
                Tap?.Invoke(this, new GestureEventArgs());
                OnTapped();
            });
        }

        public void PerformDoubleTap()
        {
            Dispatcher.Invoke(() => DoubleTap?.Invoke(this, new GestureEventArgs()));
        }

        public void PerformManipulation()
        {
            Dispatcher.Invoke(() =>
            {
                ManipulationStarted?.Invoke(this, new ManipulationStartedEventArgs());
                ManipulationCompleted?.Invoke(this, new ManipulationCompletedEventArgs());
            });
        }

        internal virtual void OnTapped() { }
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        readonly List<Action> bindings = new List<Action>();
        internal Dictionary<string, object> Names;

        public string Name { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event EventHandler<RoutedEventArgs> Loaded;

        /// <summary>Inherited from the parent unless set here.</summary>
        public object DataContext
        {
            get { return dataContext ?? (Parent == null ? null : Parent.DataContext); }
            set { dataContext = value; Refresh(); }
        }

        /// <summary>
        /// Only names that LoadComponent recorded on the element it filled are found; any other
        /// element has no Names and gives null here, unlike Silverlight, which searches the
        /// element's name scope.
        /// </summary>
        public object FindName(string name)
        {
            object found = null;
            if (Names != null) Names.TryGetValue(name, out found);
            return found;
        }

        internal virtual IEnumerable<FrameworkElement> Kids { get { yield break; } }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }

        internal void Refresh()
        {
            bindings.ForEach(b => b());
            foreach (var kid in Kids.Where(k => k.dataContext == null).ToList())
                kid.Refresh();
        }

        /// <summary>A one-way binding of a property to a path of the DataContext.</summary>
        internal void Bind(PropertyInfo target, string path, IValueConverter converter)
        {
            var parts = path.Length == 0 ? new string[0] : path.Split('.');
            object source = null;
            Action update = null;
            PropertyChangedEventHandler changed = (sender, args) => { if (args.PropertyName == parts[0]) update(); };
            update = () =>
            {
                var context = DataContext;
                if (context != source && parts.Length > 0)
                {
                    if (source is INotifyPropertyChanged) ((INotifyPropertyChanged)source).PropertyChanged -= changed;
                    if (context is INotifyPropertyChanged) ((INotifyPropertyChanged)context).PropertyChanged += changed;
                }
                source = context;
                var value = parts.Aggregate(context, (o, part) => o == null ? null : XamlReader.Property(o.GetType(), part).GetValue(o));
                if (converter != null)
                    value = converter.Convert(value, target.PropertyType, null, System.Globalization.CultureInfo.CurrentCulture);
                var type = target.PropertyType;
                target.SetValue(this, value ?? (type.IsValueType ? Activator.CreateInstance(type) : null));
            };
            bindings.Add(update);
            update();
        }
    }

    public class DataTemplate
    {
        internal Xml.Linq.XElement Content;
        internal object Root;

        internal FrameworkElement LoadContent(FrameworkElement parent)
        {
            return (FrameworkElement)XamlReader.Build(Content, Root, parent, false);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            // The accent brush here has the default Color, not the phone theme's accent colour.
            Resources["PhoneAccentBrush"] = new SolidColorBrush();
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            if (component is FrameworkElement) ((FrameworkElement)component).Names = new Dictionary<string, object>();
            XamlReader.Fill(component, XamlReader.Read(resourceLocator), component, component as FrameworkElement, true);
        }

        /// <summary>Offers an exception to UnhandledException; true when a handler marked it handled.</summary>
        internal bool Report(Exception exception)
        {
            // The args carry no exception in this stub, unlike Silverlight, whose
            // ApplicationUnhandledExceptionEventArgs give it as ExceptionObject.
            var args = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    /// <summary>Prints the box and reads the answer as a line of standard input.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var buttons = button == MessageBoxButton.OK ? new[] { "OK" } : new[] { "OK", "Cancel" };
            return Ask(caption, messageBoxText, buttons) == 0 ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }

        /// <summary>The index of the button whose text starts with the answer; null for none.</summary>
        internal static int? Ask(string title, string text, IList<string> buttons)
        {
            Console.WriteLine("[{0}] {1} ({2})", title, text, string.Join(" / ", buttons));
            var answer = (Console.ReadLine() ?? "").Trim();
            var index = buttons.ToList().FindIndex(b => answer.Length > 0 && b.StartsWith(answer, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? (int?)null : index;
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The phone's UI thread: the host's gestures, timers, the player's events and the continuations
    /// of awaits begun there run one at a time. An exception goes to Application.UnhandledException,
    /// and on up unless a handler marked it handled.
    /// </summary>
    public sealed class Dispatcher : SynchronizationContext
    {
        static readonly Dispatcher Ui = new Dispatcher();

        public static void Invoke(Action action)
        {
            lock (Ui)
            {
                var old = Current;
                SetSynchronizationContext(Ui);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (Application.Current == null || !Application.Current.Report(e)) throw;
                }
                finally
                {
                    SetSynchronizationContext(old);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            // The callback runs on a thread-pool thread while it holds the dispatcher's lock, not
            // queued to the one UI thread as on the phone.
            Task.Run(() => Invoke(() => d(state)));
        }
    }

    public class DispatcherTimer
    {
        // Started timers are kept alive, as the phone's dispatcher keeps them.
        static readonly List<DispatcherTimer> Running = new List<DispatcherTimer>();
        Timer timer;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            lock (Running) Running.Add(this);
            timer = new Timer(_ => Dispatcher.Invoke(() => Tick?.Invoke(this, EventArgs.Empty)), null, Interval, Interval);
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }
    public class ManipulationStartedEventArgs : RoutedEventArgs { }
    public class ManipulationCompletedEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    public class SolidColorBrush
    {
        public Color Color { get; set; }
    }

    public abstract class ImageSource { }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? null : element.Parent;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? 0 : element.Kids.Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).Kids.ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>Nothing is drawn, so a storyboard has nothing to animate.</summary>
    public class Storyboard : DependencyObject
    {
        public void Begin() { }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs { }

    public class JournalEntry
    {
        internal object Page;
    }
}

namespace System.Windows.Interactivity
{
    public abstract class Behavior
    {
        internal abstract void Attach(DependencyObject associatedObject);
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached() { }

        internal override void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }
    }

    /// <summary>Behaviours attach to the element when added.</summary>
    public class BehaviorCollection : System.Collections.ObjectModel.Collection<Behavior>
    {
        internal DependencyObject Owner;

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(Owner);
        }
    }

    public static class Interaction
    {
        static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction), null);

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null) obj.SetValue(BehaviorsProperty, behaviors = new BehaviorCollection { Owner = obj });
            return behaviors;
        }
    }
}
