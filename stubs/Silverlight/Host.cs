// Silverlight stand-in: the headless host that starts an application, runs its dispatcher and
// raises the input that a browser would, from typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Silverlight
{
    public static class Host
    {
        private static Application app;
        private static Point pointer;

        /// <summary>
        /// Starts the application on a new dispatcher, then reads commands from standard input.
        /// </summary>
        public static void Run(Application application)
        {
            Start(application);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string output = Command(line);
                if (output.Length != 0)
                {
                    Console.Write(output);
                }
            }
            Invoke(app.OnExit);
            Deployment.Current.Dispatcher.Shutdown();
        }

        /// <summary>
        /// Raises Startup, then Loaded on the RootVisual, on a dispatcher of its own; a dispatcher
        /// started before stops.
        /// </summary>
        public static void Start(Application application)
        {
            if (Deployment.Current.Dispatcher != null)
            {
                Deployment.Current.Dispatcher.Shutdown();
            }
            CompositionTarget.Clear();
            app = application;
            Dispatcher dispatcher = new Dispatcher();
            Deployment.Current.Dispatcher = dispatcher;
            Thread thread = new Thread(dispatcher.Run);
            thread.IsBackground = true;
            thread.Start();
            // Loaded is raised on the RootVisual alone, not on each element of the tree as
            // Silverlight does.
            Invoke(delegate
            {
                app.OnStartup();
                ((FrameworkElement)app.RootVisual).OnLoaded();
            });
        }

        /// <summary>
        /// Runs one typed command on the dispatcher and returns what it prints.
        /// </summary>
        public static string Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            string result = string.Empty;
            int needed = words[0] == "move" ? 4 : words[0] == "show" || words[0] == "focus" || words[0] == "blur" ? 1 : 2;
            if (words.Length < needed)
            {
                return "missing words after " + words[0] + "\n";
            }
            switch (words[0])
            {
                case "show":
                    Invoke(delegate { result = Show(); });
                    return result;
                case "wait":
                    Thread.Sleep(int.Parse(words[1]));
                    return result;
                case "focus":
                case "blur":
                    // Focus and key input go to the RootVisual only, not to a focused element as a
                    // browser would route them.
                    Invoke(delegate { app.RootVisual.RaiseFocus(words[0] == "focus"); });
                    return result;
                case "key":
                    Key key;
                    if (!Enum.TryParse(words[1], true, out key))
                    {
                        return "no key " + words[1] + "\n";
                    }
                    Invoke(delegate
                    {
                        app.RootVisual.RaiseKey(true, new KeyEventArgs(key));
                        app.RootVisual.RaiseKey(false, new KeyEventArgs(key));
                    });
                    return result;
                case "click":
                case "move":
                case "end":
                    Invoke(delegate { result = OnElement(words); });
                    return result;
            }
            return "unknown command " + words[0] + "\n";
        }

        private static string OnElement(string[] words)
        {
            UIElement element = Find(words[1]);
            if (element == null)
            {
                return "no element " + words[1] + "\n";
            }
            if (words[0] == "end")
            {
                ((MediaElement)element).OnMediaEnded();
            }
            else if (words[0] == "move")
            {
                pointer = new Point(double.Parse(words[2], CultureInfo.InvariantCulture), double.Parse(words[3], CultureInfo.InvariantCulture));
                element.RaiseMouse("move", new MouseEventArgs(pointer));
            }
            else if (!IsVisible(element))
            {
                return "not visible " + words[1] + "\n";
            }
            else
            {
                element.RaiseMouse("down", new MouseButtonEventArgs(pointer));
                element.RaiseMouse("up", new MouseButtonEventArgs(pointer));
            }
            return string.Empty;
        }

        private static void Invoke(Action action)
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        /// <summary>
        /// Dotted names, each found below the one before, and numbers taking a panel's child.
        /// </summary>
        private static UIElement Find(string path)
        {
            UIElement current = app.RootVisual;
            foreach (string step in path.Split('.'))
            {
                int index;
                if (int.TryParse(step, out index))
                {
                    Panel panel = current as Panel;
                    current = panel != null && index >= 0 && index < panel.Children.Count ? panel.Children[index] : null;
                }
                else
                {
                    current = Below(current).FirstOrDefault(e => e is FrameworkElement && ((FrameworkElement)e).Name == step);
                }
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        private static IEnumerable<UIElement> Below(UIElement element)
        {
            Queue<UIElement> queue = new Queue<UIElement>(element.VisualChildren());
            while (queue.Count != 0)
            {
                UIElement e = queue.Dequeue();
                yield return e;
                foreach (UIElement child in e.VisualChildren())
                {
                    queue.Enqueue(child);
                }
            }
        }

        private static string PathOf(UIElement element)
        {
            FrameworkElement fe = element as FrameworkElement;
            string step;
            UIElement anchor;
            if (element == app.RootVisual)
            {
                return string.Empty;
            }
            if (fe != null && fe.Name != null)
            {
                step = fe.Name;
                anchor = fe.NameScopeOwner;
            }
            else
            {
                anchor = element.VisualParent;
                step = ((Panel)anchor).Children.IndexOf(element).ToString();
            }
            string head = PathOf(anchor);
            return head.Length == 0 ? step : head + "." + step;
        }

        /// <summary>
        /// Visible up to the root, and not wholly outside a parent's clip.
        /// </summary>
        private static bool IsVisible(UIElement element)
        {
            for (UIElement e = element; e != null; e = e.VisualParent)
            {
                if (e.Visibility != Visibility.Visible)
                {
                    return false;
                }
                RectangleGeometry clip = e.VisualParent == null ? null : e.VisualParent.Clip as RectangleGeometry;
                FrameworkElement fe = e as FrameworkElement;
                if (clip != null && fe != null)
                {
                    Rect r = clip.Rect;
                    if (e.Left + fe.Width <= r.X || e.Left >= r.X + r.Width || e.Top + fe.Height <= r.Y || e.Top >= r.Y + r.Height)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static string Show()
        {
            StringBuilder text = new StringBuilder();
            foreach (UIElement e in Below(app.RootVisual))
            {
                FrameworkElement fe = e as FrameworkElement;
                if (fe != null && fe.Name != null && IsVisible(e))
                {
                    text.Append(PathOf(e));
                    if (e is TextBlock)
                    {
                        text.Append(" \"").Append(((TextBlock)e).Text).Append('"');
                    }
                    text.Append('\n');
                }
            }
            return text.ToString();
        }
    }
}
