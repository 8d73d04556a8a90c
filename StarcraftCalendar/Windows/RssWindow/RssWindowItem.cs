/*
 * What the RSS window's search and kind filters need of each item in its list, whatever kind of
 * control shows it.
 */
using System;
using System.Windows;

namespace StarcraftCalendar.Windows.RssWindow
{
    public interface RssWindowItem
    {
        string Source();
        string Title();
        string Link();
        string Description();
        DateTime Pubdate();
        void SetVisibility(Visibility vis);
    }
}
