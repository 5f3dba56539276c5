// Silverlight stand-in: reads a component's embedded XAML and builds its tree onto the component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] Namespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation" };

        /// <summary>
        /// resourceLocator reads "/assembly;component/File.xaml"; the file is the embedded resource's name.
        /// </summary>
        public static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            // Silverlight finds the XAML by this URI inside the application package, but here the
            // text after ";component/" must match a manifest resource name exactly.
            string resource = path.Substring(path.IndexOf(";component/") + ";component/".Length);
            XElement root;
            using (Stream stream = component.GetType().Assembly.GetManifestResourceStream(resource))
            {
                root = XElement.Load(stream);
            }
            Dictionary<string, object> scope = new Dictionary<string, object>();
            if (component is FrameworkElement)
            {
                ((FrameworkElement)component).NameScope = scope;
            }
            Fill(component, root, component, scope);
        }

        private static object Create(XElement e, object component, Dictionary<string, object> scope)
        {
            Type type;
            string ns = e.Name.NamespaceName;
            if (ns.StartsWith("clr-namespace:"))
            {
                type = component.GetType().Assembly.GetType(ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + e.Name.LocalName, true);
            }
            else
            {
                type = StandInType(e.Name.LocalName);
            }
            object obj = Activator.CreateInstance(type);
            Fill(obj, e, component, scope);
            return obj;
        }

        private static Type StandInType(string name)
        {
            return Namespaces.Select(n => typeof(XamlLoader).Assembly.GetType(n + "." + name)).FirstOrDefault(t => t != null);
        }

        private static void Fill(object obj, XElement e, object component, Dictionary<string, object> scope)
        {
            Type type = obj.GetType();
            // An attribute that names no event, writable property or found attached setter is
            // dropped silently, where Silverlight's parser reports an error.
            foreach (XAttribute a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = a.Name.LocalName;
                int dot = name.IndexOf('.');
                // Of the x: attributes only Name has an effect, so others such as x:Class are
                // skipped.
                if (a.Name == Xaml + "Name")
                {
                    scope[a.Value] = obj;
                    if (obj is FrameworkElement)
                    {
                        ((FrameworkElement)obj).Name = a.Value;
                        ((FrameworkElement)obj).NameScopeOwner = component as UIElement;
                    }
                }
                else if (a.Name.Namespace == Xaml)
                {
                }
                else if (dot > 0)
                {
                    // An attached value such as Canvas.Left, set through the owner's static Set method.
                    Type owner = StandInType(name.Substring(0, dot));
                    MethodInfo set = owner == null ? null : owner.GetMethod("Set" + name.Substring(dot + 1));
                    if (set != null)
                    {
                        set.Invoke(null, new[] { obj, Convert(a.Value, set.GetParameters()[1].ParameterType) });
                    }
                }
                else if (type.GetEvent(name) != null)
                {
                    EventInfo ev = type.GetEvent(name);
                    ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, component, a.Value));
                }
                else if (type.GetProperty(name) != null && type.GetProperty(name).CanWrite)
                {
                    PropertyInfo p = type.GetProperty(name);
                    p.SetValue(obj, Convert(a.Value, p.PropertyType));
                }
            }
            if (obj is Storyboard)
            {
                ((Storyboard)obj).NameScope = scope;
            }
            foreach (XElement child in e.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot > 0)
                {
                    // A property element; one that is not modelled is built for its names only.
                    PropertyInfo p = type.GetProperty(name.Substring(dot + 1));
                    foreach (XElement item in child.Elements())
                    {
                        object value = Create(item, component, scope);
                        if (p != null)
                        {
                            p.SetValue(obj, value);
                        }
                    }
                }
                else
                {
                    object value = Create(child, component, scope);
                    PropertyInfo content = type.GetProperty("Children") ?? type.GetProperty("KeyFrames");
                    if (content != null)
                    {
                        ((IList)content.GetValue(obj)).Add(value);
                    }
                    else
                    {
                        type.GetProperty("Content").SetValue(obj, value);
                    }
                }
            }
        }

        /// <summary>
        /// Markup extensions such as {StaticResource} are not interpreted, and their text is
        /// converted like any other value.
        /// </summary>
        internal static object Convert(object value, Type type)
        {
            string text = value as string;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (text == null || type.IsAssignableFrom(typeof(string)))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Rect))
            {
                double[] n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Rect { X = n[0], Y = n[1], Width = n[2], Height = n[3] };
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
