// Silverlight stand-in: panels, the user control and the leaf elements that roobat's XAML holds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Reassigns the parent even when the item already has one, where Silverlight throws for an
        /// element that is already a child elsewhere.
        /// </summary>
        protected override void InsertItem(int index, UIElement item)
        {
            item.VisualParent = owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        internal override IEnumerable<UIElement> VisualChildren()
        {
            return Children;
        }
    }

    public class Canvas : Panel
    {
        public static void SetLeft(UIElement element, double length)
        {
            element.Left = length;
        }

        public static void SetTop(UIElement element, double length)
        {
            element.Top = length;
        }

        public static double GetLeft(UIElement element)
        {
            return element.Left;
        }

        public static double GetTop(UIElement element)
        {
            return element.Top;
        }
    }

    public class Grid : Panel
    {
    }

    public class UserControl : FrameworkElement
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                content = value;
                // A null value throws here, whereas Silverlight accepts null Content.
                content.VisualParent = this;
            }
        }

        internal override IEnumerable<UIElement> VisualChildren()
        {
            return content == null ? new UIElement[0] : new[] { content };
        }
    }

    public class Image : FrameworkElement
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = string.Empty;
    }

    /// <summary>
    /// Plays nothing: Play prints what speakers would give out.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        public TimeSpan Position { get; set; }

        public double Volume { get; set; } = 0.5;

        public double Balance { get; set; }

        public event RoutedEventHandler MediaEnded;

        /// <summary>
        /// Prints the name, volume and balance instead of playing any media.
        /// </summary>
        public void Play()
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "play {0} volume {1:0.##} balance {2:0.##}", Name, Volume, Balance));
        }

        internal void OnMediaEnded()
        {
            if (MediaEnded != null)
            {
                MediaEnded(this, new RoutedEventArgs());
            }
        }
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
    }
}
