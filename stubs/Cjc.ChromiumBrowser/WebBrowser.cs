// Stand-in for the outside Cjc.ChromiumBrowser library (no served package): the browser control
// that the player embeds, over WPF's own WebBrowser. Source takes an address as text, and
// FinishLoading is raised when a page has loaded.
namespace Cjc.ChromiumBrowser
{
    using System;
    using System.Windows.Controls;

    public class WebBrowser : ContentControl, IDisposable
    {
        private readonly System.Windows.Controls.WebBrowser browser = new System.Windows.Controls.WebBrowser();

        public WebBrowser()
        {
            browser.LoadCompleted += (s, e) => FinishLoading?.Invoke(this, EventArgs.Empty);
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
