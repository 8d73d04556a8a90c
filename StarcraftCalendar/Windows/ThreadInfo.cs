/*
 * Bundles a TextBlock, a link string and a Stopwatch as settable properties, with no behavior.
 */
using System.Diagnostics;
using System.Windows.Controls;

namespace StarcraftCalendar.Windows
{
    public class ThreadInfo
    {
        public TextBlock ts { get; set; }
        public string link { get; set; }
        public Stopwatch sw { get; set; }

        public ThreadInfo() 
        {
        }
    }
}
