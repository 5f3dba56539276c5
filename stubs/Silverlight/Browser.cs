// Silverlight stand-in: the hosting page; what a browser would show is printed.
using System;

namespace System.Windows.Browser
{
    public class HtmlPopupWindowOptions
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class HtmlWindow
    {
        /// <summary>
        /// Prints the script and returns null; Silverlight runs it in the page.
        /// </summary>
        public object Eval(string code)
        {
            Console.Error.WriteLine("eval " + code);
            return null;
        }
    }

    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();

        public static HtmlWindow PopupWindow(Uri navigateToUri, string target, HtmlPopupWindowOptions options)
        {
            Console.WriteLine("popup " + navigateToUri);
            return new HtmlWindow();
        }
    }
}
