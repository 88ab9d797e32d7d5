// Replacement of the Aero library's view model base: properties by expression, their change events,
// and the handlers of commands.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Input;

namespace Aero
{
    public interface IExposable
    {
        void Expose();
    }

    public class PropertyContext
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void Raise(object sender, PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(sender, args);
        }
    }

    public class ExecutedEventArgs : EventArgs
    {
        public object Parameter { get; internal set; }
    }

    public class CanExecuteEventArgs : EventArgs
    {
        public object Parameter { get; internal set; }
        public bool CanExecute { get; set; }
    }

    public class CommandContext
    {
        public event EventHandler<ExecutedEventArgs> Executed;
        public event EventHandler<CanExecuteEventArgs> CanExecute;

        internal void Execute(object sender, object parameter)
        {
            Executed?.Invoke(sender, new ExecutedEventArgs { Parameter = parameter });
        }

        /// <summary>True unless a handler says otherwise.</summary>
        internal bool CanExecuteWith(object sender, object parameter)
        {
            var args = new CanExecuteEventArgs { Parameter = parameter, CanExecute = true };
            CanExecute?.Invoke(sender, args);
            return args.CanExecute;
        }
    }

    /// <summary>
    /// Values live in a dictionary made on first use, so an instance that a serializer made without
    /// running a constructor works too. A default read with Get is kept as the value.
    /// </summary>
    [DataContract]
    public class ContextObject : INotifyPropertyChanged
    {
        Dictionary<string, object> values;
        Dictionary<object, object> contexts;

        public event PropertyChangedEventHandler PropertyChanged;

        // Snapshots read the values on worker tasks, so they are read and written under a lock.
        Dictionary<string, object> Values
        {
            get { return LazyInitializer.EnsureInitialized(ref values); }
        }

        public PropertyContext this[Expression<Func<object>> property]
        {
            get { return ContextOf<PropertyContext>(NameOf(property)); }
        }

        public CommandContext this[ICommand command]
        {
            get { return ContextOf<CommandContext>(command); }
        }

        protected T Get<T>(Expression<Func<T>> property, T defaultValue = default(T))
        {
            object value;
            lock (Values)
                if (!Values.TryGetValue(NameOf(property), out value))
                    Values[NameOf(property)] = value = defaultValue;
            return (T)value;
        }

        /// <summary>Raises only on a change; an unset value counts as default(T).</summary>
        protected void Set<T>(Expression<Func<T>> property, T value)
        {
            object old;
            var name = NameOf(property);
            bool known;
            lock (Values)
            {
                known = Values.TryGetValue(name, out old);
                Values[name] = value;
            }
            if (!Equals(known ? old : default(T), value))
                RaisePropertyChanged(property);
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var args = new PropertyChangedEventArgs(NameOf(property));
            ContextOf<PropertyContext>(args.PropertyName).Raise(this, args);
            PropertyChanged?.Invoke(this, args);
        }

        internal T ContextOf<T>(object key) where T : new()
        {
            object context;
            if (contexts == null) contexts = new Dictionary<object, object>();
            if (!contexts.TryGetValue(key, out context)) contexts[key] = context = new T();
            return (T)context;
        }

        static string NameOf(LambdaExpression property)
        {
            var body = property.Body is UnaryExpression ? ((UnaryExpression)property.Body).Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
