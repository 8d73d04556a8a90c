/*
 * Shows a chat page in a borderless window whose own title bar drags, minimizes and closes it.
 * Once the native handle exists, a message hook answers hit tests so the window's side edges and
 * corners resize it, and passes min/max sizing requests with the stored handle to WindowHelper.
 * The constructors point the embedded browser at a chat address with the given query text
 * appended.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using BelsaRa.Class;
using System.Windows.Forms;

namespace BelsaRa.StreamPlayer
{
    /// <summary>
    /// Interaction logic for ChatPlayer.xaml
    /// </summary>
    public partial class ChatPlayer : Window
    {
        /// <summary>
        /// Size in device-independent units of the band along each edge that acts as a resize
        /// border.
        /// </summary>
        private const double ResizeHeight = 6;
        private const double ResizeWidth = 6;

        private IntPtr _hWnd;

        #region WM_GETMINMAXINFO Elements

        /// <summary>
        /// The native handle exists only from this point on, so the hook is added and the handle
        /// stored here; WndProc needs that handle for min/max sizing messages.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;

            source.AddHook(WndProc);

            _hWnd = source.Handle;
        } 
        #endregion

        #region WM_NCHITTEST Elements
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            switch (msg)
            {
                case StreamPlayer.WM_NCHITTEST:
                    {
                        // The low word of lParam holds the screen x; values above 32767 are read
                        // as negative, e.g. 65531 becomes 65531 - 65536 = -5, for monitors left of
                        // the primary. Shifting the signed int right keeps the sign of y from the
                        // high word.
                        int x = ((lParam.ToInt32() & 0xFFFF) > 0x7FFF ? (lParam.ToInt32() & 0xFFFF) - 0x10000 : lParam.ToInt32() & 0xFFFF);
                        int y = lParam.ToInt32() >> 16;

                        System.Windows.Point location = new System.Windows.Point(x, y);

                        // Converts screen pixels to window coordinates in device-independent units
                        // so they compare with ActualWidth and the resize bands.
                        location = this.PointFromScreen(location);

                        Class.WindowConstants.HitTestValues hitTestValue = Class.WindowConstants.HitTestValues.HTCLIENT;

                        // Bottom-right
                        if (((ActualWidth - location.X) <= ResizeWidth * 2) && ((ActualHeight - location.Y) <= ResizeHeight) || ((ActualWidth - location.X) <= ResizeWidth) && ((ActualHeight - location.Y) <= ResizeHeight * 2))
                            hitTestValue = Class.WindowConstants.HitTestValues.HTBOTTOMRIGHT;

                        // Left
                        else if (location.X <= ResizeWidth)
                        {
                            // Top-left
                            if (location.Y <= ResizeHeight)
                                hitTestValue = Class.WindowConstants.HitTestValues.HTTOPLEFT;

                            // Bottom-left
                            else if ((ActualHeight - location.Y) <= ResizeHeight)
                                hitTestValue = Class.WindowConstants.HitTestValues.HTBOTTOMLEFT;

                            // Left
                            else
                                hitTestValue = Class.WindowConstants.HitTestValues.HTLEFT;
                        }

                        // Right
                        else if ((ActualWidth - location.X) <= ResizeWidth && (ActualWidth - location.X) >= 0)
                        {
                            // Top-right
                            if (location.Y <= ResizeHeight)
                                hitTestValue = Class.WindowConstants.HitTestValues.HTTOPRIGHT;

                            // Bottom-right
                            else if ((ActualHeight - location.Y) <= ResizeHeight)
                                hitTestValue = Class.WindowConstants.HitTestValues.HTBOTTOMRIGHT;

                            // Right
                            else
                                hitTestValue = Class.WindowConstants.HitTestValues.HTRIGHT;
                        }
                                                                       
                        // Handling the message replaces default processing: points outside every
                        // band return HTCLIENT, and no top or bottom edge band is tested, so only
                        // the left and right edges and the corners resize; the bottom-right grip
                        // is L-shaped, 12 by 6 or 6 by 12 units.
                        handled = true;

                        return new IntPtr((int)hitTestValue);
                    }

                case StreamPlayer.WM_GETMINMAXINFO:
                    WindowHelper.GetMinMaxInfo(this, _hWnd, lParam);
                    // Marked handled so default processing does not also act on the message after
                    // WindowHelper.
                    handled = true;

                    break;
            }

            // Any other message returns zero with handled left false, so normal window processing
            // takes it.
            return IntPtr.Zero;
        }
        #endregion  
        
        public ChatPlayer()
        {
            InitializeComponent();
        }

        public ChatPlayer(string chatinfo)
        {
            InitializeComponent();
            // The query text is appended unencoded, so chatinfo must already form a valid query;
            // an invalid result makes the Uri constructor throw.
            webBrowser1.Source = new Uri("http://streamcalendar.example/telririx/streamer/chat?" + chatinfo);
            
        }

        public ChatPlayer(string title , string chatinfo)
        {
            InitializeComponent();
            this.stitle.Text = title;
            webBrowser1.Source = new Uri("http://streamcalendar.example/telririx/streamer/chat?" + chatinfo);          
        }

        /// <summary>
        /// Wired to the title bar's left-button press, which DragMove needs to be down.
        /// </summary>
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        } 

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            webBrowser1.Dispose();
        }      
    }
}
