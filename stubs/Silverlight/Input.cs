// Silverlight stand-in: keys, mouse and key events, and cursors.
using System;

namespace System.Windows.Input
{
    /// <summary>
    /// Only two keys exist here, where Silverlight's Key enum has many more.
    /// </summary>
    public enum Key
    {
        Enter,
        Escape
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point position;

        internal MouseEventArgs(Point position)
        {
            this.position = position;
        }

        /// <summary>
        /// The pointer, in the root's coordinates.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            // Ignores relativeTo, where Silverlight gives the position relative to that element.
            return position;
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position)
            : base(position)
        {
        }
    }

    public sealed class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Arrow { get; } = new Cursor();

        public static Cursor Hand { get; } = new Cursor();
    }
}
