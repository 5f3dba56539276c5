// Silverlight stand-in: transforms, clip geometry, the frame event and storyboards.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

namespace System.Windows.Media
{
    public class ScaleTransform : DependencyObject
    {
        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;
    }

    public class Geometry : DependencyObject
    {
    }

    public class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }

    public static class CompositionTarget
    {
        public static event EventHandler Rendering;

        internal static void OnRendering()
        {
            EventHandler handler = Rendering;
            if (handler != null)
            {
                // Raised with plain EventArgs, where Silverlight passes RenderingEventArgs.
                handler(null, EventArgs.Empty);
            }
        }

        internal static void Clear()
        {
            Rendering = null;
        }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        internal string TargetName;
        internal string TargetProperty;

        /// <summary>
        /// The values this timeline sets, each at its time from Begin.
        /// </summary>
        internal virtual IEnumerable<KeyValuePair<TimeSpan, object>> Steps()
        {
            yield break;
        }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }

        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Gives From at the start and To at Duration with nothing in between, where Silverlight
        /// interpolates the value over the duration.
        /// </summary>
        internal override IEnumerable<KeyValuePair<TimeSpan, object>> Steps()
        {
            if (From.HasValue)
            {
                yield return new KeyValuePair<TimeSpan, object>(TimeSpan.Zero, From.Value);
            }
            if (To.HasValue)
            {
                yield return new KeyValuePair<TimeSpan, object>(Duration, To.Value);
            }
        }
    }

    public class DiscreteObjectKeyFrame : DependencyObject
    {
        public TimeSpan KeyTime { get; set; }

        public object Value { get; set; }
    }

    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();

        internal override IEnumerable<KeyValuePair<TimeSpan, object>> Steps()
        {
            foreach (DiscreteObjectKeyFrame frame in KeyFrames)
            {
                yield return new KeyValuePair<TimeSpan, object>(frame.KeyTime, frame.Value);
            }
        }
    }

    public sealed class Storyboard : Timeline
    {
        internal Dictionary<string, object> NameScope;
        private readonly List<Dispatcher.Scheduled> pending = new List<Dispatcher.Scheduled>();

        public List<Timeline> Children { get; } = new List<Timeline>();

        public event EventHandler Completed;

        public static void SetTargetName(Timeline element, string name)
        {
            element.TargetName = name;
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.TargetProperty = path;
        }

        /// <summary>
        /// Sets each value at its time, then raises Completed after the last one.
        /// </summary>
        public void Begin()
        {
            Stop();
            TimeSpan end = TimeSpan.Zero;
            foreach (Timeline child in Children)
            {
                object target = NameScope[child.TargetName];
                string property = child.TargetProperty;
                foreach (KeyValuePair<TimeSpan, object> step in child.Steps())
                {
                    object value = step.Value;
                    if (step.Key == TimeSpan.Zero)
                    {
                        Apply(target, property, value);
                    }
                    else
                    {
                        pending.Add(Dispatcher.Schedule(step.Key, delegate { Apply(target, property, value); }));
                    }
                    if (step.Key > end)
                    {
                        end = step.Key;
                    }
                }
            }
            pending.Add(Dispatcher.Schedule(end, OnCompleted));
        }

        /// <summary>
        /// Only cancels pending steps and leaves values as last set, where Silverlight's Stop also
        /// returns animated properties to their values from before Begin.
        /// </summary>
        public void Stop()
        {
            foreach (Dispatcher.Scheduled s in pending)
            {
                Dispatcher.Cancel(s);
            }
            pending.Clear();
        }

        private void OnCompleted()
        {
            pending.Clear();
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        private static void Apply(object target, string property, object value)
        {
            if (property == "(Canvas.Top)")
            {
                Canvas.SetTop((UIElement)target, (double)value);
            }
            else if (property == "(Canvas.Left)")
            {
                Canvas.SetLeft((UIElement)target, (double)value);
            }
            else
            {
                System.Reflection.PropertyInfo info = target.GetType().GetProperty(property);
                info.SetValue(target, XamlLoader.Convert(value, info.PropertyType));
            }
        }
    }
}
