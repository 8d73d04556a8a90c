// Stand-in for the outside Cjc.ChromiumBrowser library (no served package): the browser control
// that the player embeds, handed on to WebView2's composition control, which draws inside WPF so
// that the player's own layers, opacity mask and transforms stay above and on it. Windows needs
// the WebView2 runtime for it. Source takes an address as text, and FinishLoading is raised when
// a navigation has completed.
namespace Cjc.ChromiumBrowser
{
    using System;
    using System.Windows.Controls;
    using Microsoft.Web.WebView2.Wpf;

    public class WebBrowser : ContentControl, IDisposable
    {
        private readonly WebView2CompositionControl browser = new WebView2CompositionControl();

        public WebBrowser()
        {
            browser.NavigationCompleted += (s, e) => FinishLoading?.Invoke(this, EventArgs.Empty);
            Content = browser;
        }

        public event EventHandler FinishLoading;

        public string Source
        {
            get { return browser.Source == null ? null : browser.Source.ToString(); }
            set { browser.Source = new Uri(value); }
        }

        public void Dispose()
        {
            browser.Dispose();
        }
    }
}
