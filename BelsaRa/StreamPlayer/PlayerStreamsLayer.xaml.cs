/*
 * Overlay that lists the online streams of the shared cache as NewStreamTag rows, the current one
 * in bold. A click on a row passes its Pid to OnClickHandler, which switches the player's stream; a
 * left-button press on the panel is passed on to OnMouseDownHandler.
 */
namespace BelsaRa.StreamPlayer
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for PlayerStreamsLayer.xaml
    /// </summary>
    public partial class PlayerStreamsLayer : UserControl
    {
        public PlayerStreamsLayer()
        {
            InitializeComponent();
        }

        public delegate void OnClick(string id);
        public event OnClick OnClickHandler;

        public delegate void OnMouseDown(MouseButtonEventArgs e);
        public event OnMouseDown OnMouseDownHandler;

        public bool IsActive()
        {
            return Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Fills the list anew from the cache, so streams that came online since are shown.
        /// </summary>
        public void Activate(string id)
        {
            StreamList.Children.Clear();
            foreach (var stream in Cache.CachedStreams.Where(x => x.Online))
            {
                var tag = new NewStreamTag { StreamTagInfo = stream };
                if (stream.Pid == id)
                {
                    tag.FontWeight = FontWeights.Bold;
                }
                tag.SelectedHandler += StreamChosen;
                tag.OpenStreamHandler += StreamChosen;
                StreamList.Children.Add(tag);
            }
            Visibility = Visibility.Visible;
        }

        public void Deactivate()
        {
            Visibility = Visibility.Hidden;
        }

        private void StreamChosen(string id)
        {
            if (OnClickHandler != null)
            {
                OnClickHandler(id);
            }
        }

        private void StreamClose_Click(object sender, RoutedEventArgs e)
        {
            Deactivate();
        }

        private void StartDrag(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && OnMouseDownHandler != null)
            {
                OnMouseDownHandler(e);
            }
        }
    }
}
