/*
 * Shows a splash window with a random three-word status line. It is placed, by the system DPI,
 * against the right and bottom edges of the main screen's working area. Closing it clears
 * the shared splash reference.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using BExtension;

namespace StarcraftCalendar.Windows
{
    public partial class LoadingWindow
    {
        public LoadingWindow()
        {
            InitializeComponent();
            loading.Content = LoadingMessage();

            var graphics = Graphics.FromHwnd(IntPtr.Zero);
            // A DPI of 144 maps to 150 percent and 120 maps to 125; any other value counts as 100.
            int scaleY = (int)graphics.DpiY == 144 ? 150 : (int)graphics.DpiY == 120 ? 125 : 100;
            int scaleX = (int)graphics.DpiX == 144 ? 150 : (int)graphics.DpiX == 120 ? 125 : 100;
            graphics.Dispose();

            var area = Cache.MainScreen.WorkingArea;
            // For example, a 1920-wide working area at 144 DPI gives 1920*100/150 = 1280, so Left
            // is the area's left edge plus 1280, minus 382.
            Left = area.Left + Cache.MainScreen.WorkingArea.Width * 100 / scaleY - 382;
            Top = area.Top + Cache.MainScreen.WorkingArea.Height * 100 / scaleX - 218;
            // The base size of 382 by 218 is in units already, as the offsets above are.
            Height = 218;
            Width = 382;
        }

        private string LoadingMessage()
        {
            var actions = new[] { "Recalibrating", "Excavating", "Finalizing", "Acquiring", "Locking", "Fueling", "Extracting", "Binding" };
            var materials = new[] { "flux", "data", "spline", "storage", "plasma", "cache", "laser" };
            var parts = new[] { "capacitor", "conductor", "assembler", "disk", "detector", "post-processor", "integrator" };
            // Each word is picked on its own from its array, which gives 8*7*7 = 392 possible
            // lines.
            return Cache.MahRandom.OneOf(actions) + " " + Cache.MahRandom.OneOf(materials) + " " + Cache.MahRandom.OneOf(parts);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The reference is cleared on close, so other code sees that no splash is open.
            Cache.LoadingWindow = null;
        }
    }
}
