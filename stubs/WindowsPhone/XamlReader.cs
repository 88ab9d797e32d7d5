// Stand-in for the phone's XAML parser: builds the tree that an embedded .xaml describes.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;

namespace System.Windows
{
    static class XamlReader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>The .xaml embedded under its path, from "/Assembly;component/path" or "/path" of the app; null if none.</summary>
        internal static XElement Read(Uri uri)
        {
            var match = Regex.Match(uri.OriginalString, @"^/?(?:([^;/]+);component/)?(.+)$");
            var assembly = match.Groups[1].Success ? Assembly.Load(match.Groups[1].Value) : Application.Current.GetType().Assembly;
            var stream = assembly.GetManifestResourceStream(match.Groups[2].Value);
            return stream == null ? null : XElement.Load(stream);
        }

        /// <summary>The most derived public property of that name.</summary>
        internal static PropertyInfo Property(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null) return property;
            }
            return null;
        }

        internal static Type TypeOf(XName name)
        {
            var clr = Regex.Match(name.NamespaceName, "^clr-namespace:([^;]+)");
            if (name.Namespace == Presentation)
                return typeof(XamlReader).Assembly.GetTypes().First(t => t.Name == name.LocalName && t.Namespace.StartsWith("System.Windows"));
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(clr.Groups[1].Value + "." + name.LocalName)).First(t => t != null);
        }

        internal static object Build(XElement xaml, object root, FrameworkElement parent, bool named)
        {
            var element = Activator.CreateInstance(TypeOf(xaml.Name));
            var framework = element as FrameworkElement;
            if (framework != null) framework.Parent = parent;
            Fill(element, xaml, root, framework ?? parent, named);
            return element;
        }

        /// <summary>
        /// Sets the attributes and content of the element; events go to the root's methods, and names
        /// outside templates into the root's name scope.
        /// </summary>
        internal static void Fill(object element, XElement xaml, object root, FrameworkElement scope, bool named)
        {
            foreach (var attribute in xaml.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != X))
            {
                var name = attribute.Name.LocalName;
                var value = attribute.Value;
                var handler = element.GetType().GetEvent(name);
                var property = Property(element.GetType(), name);
                // Only a Path and a StaticResource Converter are read from a binding;
                // Silverlight's parser also accepts parts such as Mode or ElementName, which this
                // pattern does not match.
                var binding = Regex.Match(value, @"^\{Binding\s*(?:Path=)?([\w.]*)\s*(?:,\s*Converter=\{StaticResource (\w+)\})?\}$");
                if (handler != null)
                    handler.AddEventHandler(element, Delegate.CreateDelegate(handler.EventHandlerType, root,
                        root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
                else if (binding.Success)
                    ((FrameworkElement)element).Bind(property, binding.Groups[1].Value,
                        binding.Groups[2].Success ? (IValueConverter)Resource(scope, binding.Groups[2].Value) : null);
                else if (value.StartsWith("{StaticResource "))
                    property.SetValue(element, Resource(scope, value.Substring(16).TrimEnd('}')));
                else
                    property.SetValue(element, Literal(value, property.PropertyType));
            }

            var key = xaml.Attribute(X + "Name");
            if (key != null)
            {
                if (element is FrameworkElement) ((FrameworkElement)element).Name = key.Value;
                if (named) ((FrameworkElement)root).Names[key.Value] = element;
            }

            foreach (var child in xaml.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    Add(element, Build(child, root, scope, named));
                    continue;
                }

                // A property element: the element's own property, or an attached one read with GetX.
                var name = child.Name.LocalName.Substring(dot + 1);
                var property = Property(element.GetType(), name);
                var target = property != null
                    ? property.GetValue(element)
                    : TypeOf(child.Name.Namespace + child.Name.LocalName.Remove(dot)).GetMethod("Get" + name).Invoke(null, new[] { element });
                foreach (var item in child.Elements())
                {
                    var value = item.Name.LocalName == "DataTemplate"
                        ? new DataTemplate { Content = item.Elements().First(), Root = root }
                        : Build(item, root, scope, named);
                    if (target is IDictionary)
                        ((IDictionary)target)[(string)item.Attribute(X + "Key") ?? (string)item.Attribute(X + "Name")] = value;
                    else if (target is IList)
                        ((IList)target).Add(value);
                    else
                        property.SetValue(element, value);
                }
            }
        }

        static void Add(object element, object child)
        {
            if (element is Panel)
                ((Panel)element).Children.Add((UIElement)child);
            else
                ((ContentControl)element).Content = child;
        }

        static object Resource(FrameworkElement scope, string key)
        {
            for (; scope != null; scope = scope.Parent)
                if (scope.Resources.ContainsKey(key)) return scope.Resources[key];
            return Application.Current.Resources[key];
        }

        static object Literal(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return Enum.Parse(type, value);
            // Only enums and types that Convert.ChangeType handles are turned from text, unlike
            // Silverlight's parser, which also applies type converters for values such as brushes
            // or margins.
            return type == typeof(object) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
