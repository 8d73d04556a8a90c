/*
 * Feedback dialog that posts the feedback text, a space and the optional contact text as a UTF-8
 * request body to a fixed web service. SendClick checks that feedback was entered, shows the
 * sending overlay and hands the combined text to a BackgroundWorker. Its completion handler
 * clears the cursor override and, on success, reports it and starts the fade-out storyboard, whose
 * Completed event closes the window; a failure is shown and the window stays.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using StarcraftCalendar.Class;
using log4net;

namespace StarcraftCalendar.Windows
{
    /// <summary>
    /// Interaction logic for FeedbackWindow.xaml
    /// </summary>
    public partial class FeedbackWindow
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Replaced with a new worker on every Send click.
        /// </summary>
        BackgroundWorker _backgroundWorker;

        public FeedbackWindow()
        {
            InitializeComponent();
            Cursor = Utility.GetCursor("images/cursor/SC2-cursor-small.cur");
            ContactBox.Cursor = Utility.GetCursor("images/cursor/SC2-ibeam-small.cur");
            feedbackbox.Cursor = Utility.GetCursor("images/cursor/SC2-ibeam-small.cur");
            Log.Info("Feedback Window Created");
        }
	
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Persists application settings before the window goes away.
            Properties.Settings.Default.Save();
            Close();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

		/// <summary>
		/// Sends the same body synchronously on the calling thread, blocking it until the request
		/// stream is written.
		/// </summary>
		private void SendFeedback(object sender, RoutedEventArgs e)
        {
            var data = feedbackbox.Text + " " + ContactBox.Text;

            UTF8Encoding utf8encoding = new System.Text.UTF8Encoding();
            byte[] bytes = utf8encoding.GetBytes(data);
            
            var uri = new Uri("http://feedback.example/telririx/services/Feedback"); // target URI
            
            var req = (HttpWebRequest) WebRequest.Create(uri); // prepare POST request to URI
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";  // data will be in form x-www-form-urlencoded
            req.ContentLength = bytes.Length;  // we have supplied content length so that headers are OK                

            // get stream reference for POST request
            Stream writeStream = req.GetRequestStream();
            writeStream.Write(bytes, 0, bytes.Length);
            writeStream.Close();
            req.GetResponse().Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// On success the overlay text changes, both boxes are cleared and the fade-out runs, which
        /// closes the window. On error or cancellation a message says so, the overlay goes and the
        /// boxes keep their text. Either way the cursor override is dropped.
        /// </summary>
        void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Mouse.OverrideCursor = null;
            if (!e.Cancelled && (e.Error==null))
            {
                Sit.Content = "SENT!";
                ContactBox.Text = "";
                feedbackbox.Text = "";
            }
            else
            {
                sendingarea.Visibility = Visibility.Collapsed;
                MessageBox.Show("Can not send the feedback at this moment. Please try again later.");
                return;
            }
            ((System.Windows.Media.Animation.Storyboard)FindResource("FormFadeOut")).Begin(this);
        }

        /// <summary>
        /// Runs on the worker thread, so it builds the body from e.Argument instead of reading the
        /// text boxes, which belong to the UI thread. An exception here surfaces as e.Error in the
        /// completion handler.
        /// </summary>
        void SendFeedback(object sender, DoWorkEventArgs e)
        {
            UTF8Encoding utf8encoding = new System.Text.UTF8Encoding();
            byte[] bytes = utf8encoding.GetBytes(e.Argument.ToString());

            var uri = new Uri("http://feedback.example/telririx/services/Feedback"); // target URI

            var req = (HttpWebRequest)WebRequest.Create(uri); // prepare POST request to URI
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";  // data will be in form x-www-form-urlencoded
            req.ContentLength = bytes.Length;  // we have supplied content length so that headers are OK                

            // get stream reference for POST request
            Stream writeStream = req.GetRequestStream();
            writeStream.Write(bytes, 0, bytes.Length);
            writeStream.Close();
            req.GetResponse().Close();

        }

        private void SendClick(object sender, RoutedEventArgs e)
        {
            // Whitespace-only feedback passes this check; only an empty box is rejected.
            if(string.IsNullOrEmpty(feedbackbox.Text))
            {
                MessageBox.Show("You must enter a feedaback.");
                return;
            }
            // The busy cursor stays until the completion handler drops the override.
            Mouse.OverrideCursor = Utility.GetCursor("images/cursor/SC2-cursor-busy.ani");
            sendingarea.Visibility = Visibility.Visible;   
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += SendFeedback;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            // The text is combined here on the UI thread and passed as the worker argument.
            _backgroundWorker.RunWorkerAsync(feedbackbox.Text + " " + ContactBox.Text);
        }

        private void FormFadeOut_Completed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
