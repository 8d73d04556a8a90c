/*
 * Plays one stream in an embedded WebBrowser. The constructor picks a service page by provider and
 * passes the stream's DataLink to it in the query. Clicking "Chat" opens a single ChatPlayer
 * window beside the player. The `chatPlayer` field holds that window while it is open. Minimizing,
 * restoring, clicking and closing the player are passed on to it. Every way of closing the window
 * disposes the browser through the Closing handler.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using BelsaRa.StreamPlayer;
using PreEmptive.Attributes;
using StarcraftCalendar.Class;
using log4net;


namespace StarcraftCalendar.Windows
{
    /// <summary>
    /// Interaction logic for OldStreamPlayer.xaml
    /// </summary>
    public partial class OldStreamPlayer
    {
        private static readonly ILog Log =
                   LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public OldStreamPlayer()
        {
            InitializeComponent();
            webBrowser1.Source = new Uri("http://sccalendar.example/test/test.htm");
        }
        public OldStreamPlayer(string link)
        {
            InitializeComponent();
            webBrowser1.Source = new Uri(link);

        }

        /// <summary>
        /// Holds the stream so ShowChat can read its title and chat info later.
        /// </summary>
        StreamInfo streamInfo;

        [Feature("Show Old Stream Player")]
        public OldStreamPlayer(StreamInfo si)
        {
            InitializeComponent();
            
            
            // Places the window at a random spot 20 to 119 pixels in from the top-left of the main
            // screen's work area, since `Next(100)` returns 0 to 99. This keeps several players
            // from stacking exactly on top of each other.
            System.Drawing.Rectangle primaryScreenWorkingArea = Cache.MainScreen.WorkingArea;
            Random r = Cache.MahRandom;
            this.Left = primaryScreenWorkingArea.Left + 20 + r.Next(100);
            this.Top = primaryScreenWorkingArea.Top + 20 + r.Next(100);
            
            streamInfo = si;
            // Streams with no chat info get no Chat label, so ShowChat cannot be reached for them.
            if(string.IsNullOrEmpty(streamInfo.ChatInfo))
            {
                chtlbl.Visibility = Visibility.Collapsed;
            }
            if (si.Provider == StreamProviders.Justin)
            {
                webBrowser1.Source = new System.Uri("http://sccalendar.example/telririx/streamer/justin?link=" + si.DataLink);


            }
            else if (si.Provider == StreamProviders.Blip)
            {
                webBrowser1.Source = new System.Uri("http://sccalendar.example/telririx/streamer/blip?link=" + si.DataLink);


            }
            else
            {
                webBrowser1.Source = new System.Uri("http://sccalendar.example/telririx/streamer/index?link=" + si.DataLink);

            }

            ImageSourceConverter converter = new ImageSourceConverter();
            // LogoSource may be a packaged resource URI or a web image URL. ImageSourceConverter
            // accepts either; an empty one leaves the default icon.
            if (!string.IsNullOrEmpty(si.LogoSource)) Icon = (ImageSource)converter.ConvertFromString(si.LogoSource);

            stitle.Text = streamInfo.Title;

        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void MinimizeB(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
            if (chatPlayer != null)
            {
                chatPlayer.WindowState = WindowState.Minimized;
            }
        }
        private void CloseB(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (chatPlayer != null)
            {
                chatPlayer.Close();
            }
            webBrowser1.Dispose();
            Close();
        }
        /// <summary>
        /// Restores the 720×475 size declared in the XAML.
        /// </summary>
        private void OriginalSize(object sender, MouseButtonEventArgs e)
        {


            WindowState = WindowState.Normal;
            this.Height = 475;
            this.Width = 720;
        }
       
        
        /// <summary>
        /// Null whenever no chat window is open.
        /// </summary>
        ChatPlayer chatPlayer;
        
        
  
        
        
        


        private void webBrowser1_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        private void ShowChat(object sender, MouseButtonEventArgs e)
        {

            // Only one chat window can exist; further clicks do nothing while it is open. It opens
            // 5 pixels to the right of the player, with the same top edge.
            if (chatPlayer == null)
            {
                chatPlayer = new ChatPlayer(streamInfo.Title, streamInfo.ChatInfo);
                chatPlayer.Closing += ClearChatPlayer;

                chatPlayer.Left = Left + this.Width + 5;
                chatPlayer.Top = Top;

                chatPlayer.Show();

            }

        }
        /// <summary>
        /// Clearing the field on close lets the next click open a new chat window.
        /// </summary>
        private void ClearChatPlayer(object sender, CancelEventArgs cancelEventArgs)
        {
            chatPlayer = null;
        }

        /// <summary>
        /// Any click in the player also brings the chat window forward, so the pair behaves as one
        /// unit.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(chatPlayer != null)
            {
                chatPlayer.Activate();
            }
        }

        /// <summary>
        /// A restore to Normal is passed on to the chat window; maximizing is not.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                if (chatPlayer != null)
                {
                    chatPlayer.WindowState = WindowState.Normal;
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (chatPlayer != null)
            {
                chatPlayer.Close();
            }
            Close();
        }

        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {

            if (WindowState != WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
            if (chatPlayer != null)
            {
                chatPlayer.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Runs on every close path, including the title-bar buttons, so the browser is always
        /// disposed.
        /// </summary>
        private void MainW_Closing(object sender, CancelEventArgs e)
        {
            webBrowser1.Dispose();
        }
    }
}
