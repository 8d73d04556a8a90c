/*
 * Shows one stream as a clickable row and turns mouse clicks into events carrying the stream id
 * held in the collapsed hiddenid text block.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelsaRa.Class;

namespace BelsaRa.StreamPlayer
{
    /// <summary>
    /// Interaction logic for NewStreamTag.xaml
    /// </summary>
    public partial class NewStreamTag : UserControl
    {
        public static DependencyProperty StreamTagInfoProperty = DependencyProperty.Register("StreamTagInfo", typeof(StreamInfo), typeof(NewStreamTag));

        public event Selected SelectedHandler;

        public event Open OpenStreamHandler;

        public delegate void Selected(string id);
        public delegate void Open(string id);

        public StreamInfo StreamTagInfo
        {
            get { return (StreamInfo)GetValue(StreamTagInfoProperty); }
            set { SetValue(StreamTagInfoProperty, value); }
        }

        public NewStreamTag()
        {
            InitializeComponent();            
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            hiddenid.Text = StreamTagInfo.Pid;
            Title.Text = string.IsNullOrEmpty(StreamTagInfo.TName) ? StreamTagInfo.Title : StreamTagInfo.TName;
            Viewerlbl.Content = StreamTagInfo.CurrentViewerCount;
            Providerlbl.Source = Utility.GetProviderLogo(StreamTagInfo.Provider);
            FeaturedImage.Visibility = StreamTagInfo.Featured ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Left clicks only: a double-click raises Selected on its first press and Open on its
        /// second, since ClickCount reaches 2 only on the second press; higher counts do nothing.
        /// Both events need subscribers, as they are invoked without a null check.
        /// </summary>
        private void StreamSelected(object sender, MouseButtonEventArgs e)
        {

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.ClickCount == 1)
                {
                    SelectedHandler(hiddenid.Text);
                }
                else if (e.ClickCount == 2)
                {
                    OpenStreamHandler(hiddenid.Text);
                }

            }

        }
    }
}
