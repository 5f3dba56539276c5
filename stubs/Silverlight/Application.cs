// Silverlight stand-in: the application object, its events and the deployment's dispatcher.
using System;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex)
        {
            ExceptionObject = ex;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Builds the XAML embedded in the component's assembly onto the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void OnStartup()
        {
            if (Startup != null)
            {
                Startup(this, new StartupEventArgs());
            }
        }

        internal void OnExit()
        {
            if (Exit != null)
            {
                Exit(this, EventArgs.Empty);
            }
        }

        internal void OnUnhandledException(ApplicationUnhandledExceptionEventArgs e)
        {
            if (UnhandledException != null)
            {
                UnhandledException(this, e);
            }
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        /// <summary>
        /// Null until Host.Start sets one, unlike Silverlight, where a running deployment always
        /// has its dispatcher.
        /// </summary>
        public Dispatcher Dispatcher { get; internal set; }
    }
}
