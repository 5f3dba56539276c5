/*
 * Starts a fresh game through Silverlight.Host with console output and error captured in new
 * StringWriters. It also reads the page's private world by reflection, polls for conditions, and
 * runs code on the dispatcher while blocking until that code ends. Parallel tests are off because
 * the console and the current application are shared by the whole process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using roobat;
using RoobatTestArbres;
using Silverlight;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace roobat.Tests
{
    /// <summary>
    /// Starts the game as the host does and keeps what it prints.
    /// </summary>
    internal static class Game
    {
        public static StringWriter Out;
        public static StringWriter Error;

        public static MainPage Start()
        {
            Out = new StringWriter();
            Error = new StringWriter();
            // Each Start replaces both writers, so later reads see only the newest run.
            Console.SetOut(TextWriter.Synchronized(Out));
            Console.SetError(TextWriter.Synchronized(Error));
            Host.Start(new App());
            return (MainPage)Application.Current.RootVisual;
        }

        public static Map WorldOf(MainPage page)
        {
            // GetField gives null if the field is renamed, and GetValue then throws
            // NullReferenceException.
            return (Map)typeof(MainPage).GetField("world", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }

        public static void WaitFor(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs the action on the dispatcher and waits for it.
        /// </summary>
        public static void OnUi(Action action)
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    action();
                    done.Set();
                });
                // If the action throws, done is never set and this fails after 5 seconds.
                Assert.True(done.Wait(5000));
            }
        }
    }
}
