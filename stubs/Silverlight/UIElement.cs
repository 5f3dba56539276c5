// Silverlight stand-in: elements of the visual tree, their layout values and their input events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Rect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher { get; } = Deployment.Current.Dispatcher;
    }

    public class UIElement : DependencyObject
    {
        internal double Left;
        internal double Top;

        public Visibility Visibility { get; set; }

        public double Opacity { get; set; } = 1;

        public Geometry Clip { get; set; }

        internal UIElement VisualParent { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        internal virtual IEnumerable<UIElement> VisualChildren()
        {
            return Enumerable.Empty<UIElement>();
        }

        /// <summary>
        /// Mouse events bubble from the element up to the root.
        /// </summary>
        internal void RaiseMouse(string kind, MouseEventArgs e)
        {
            // Every handler up to the root runs, and the event args carry no Handled flag, so
            // bubbling cannot be stopped as it can in Silverlight.
            for (UIElement el = this; el != null; el = el.VisualParent)
            {
                if (kind == "down" && el.MouseLeftButtonDown != null)
                {
                    el.MouseLeftButtonDown(el, (MouseButtonEventArgs)e);
                }
                else if (kind == "up" && el.MouseLeftButtonUp != null)
                {
                    el.MouseLeftButtonUp(el, (MouseButtonEventArgs)e);
                }
                else if (kind == "move" && el.MouseMove != null)
                {
                    el.MouseMove(el, e);
                }
            }
        }

        /// <summary>
        /// Raised on this element alone, without the bubbling to parents that Silverlight key
        /// events have.
        /// </summary>
        internal void RaiseKey(bool down, KeyEventArgs e)
        {
            KeyEventHandler handler = down ? KeyDown : KeyUp;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseFocus(bool got)
        {
            RoutedEventHandler handler = got ? GotFocus : LostFocus;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope;

        public string Name { get; internal set; }

        /// <summary>
        /// The component whose XAML named this element.
        /// </summary>
        internal UIElement NameScopeOwner { get; set; }

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        public Cursor Cursor { get; set; }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            for (UIElement el = this; el != null; el = el.VisualParent)
            {
                FrameworkElement fe = el as FrameworkElement;
                if (fe != null && fe.NameScope != null)
                {
                    object found;
                    fe.NameScope.TryGetValue(name, out found);
                    return found;
                }
            }
            return null;
        }

        internal void OnLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs());
            }
        }
    }
}
