/*
 * Code-behind for the settings overlay, whose only state is its visibility: Activate shows it,
 * while Deactivate and the close button hide it, and IsActive reads that back. A left-button press
 * on the outer panel is passed on to OnMouseDownHandler subscribers.
 */
namespace BelsaRa.StreamPlayer
{
    using Class;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for PlayerSettingssLayer.xaml
    /// </summary>
    public partial class PlayerSettingsLayer : UserControl
    {
        public PlayerSettingsLayer()
        {
            InitializeComponent();
            // Stretch makes the overlay fill the space its host gives it instead of sizing to its
            // content.
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
        }

        private void StreamClose_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the overlay's layout space reserved.
            base.Visibility = Visibility.Hidden;
        }

        public bool IsActive()
        {
            // Only Visible counts as active, so Collapsed also reads as inactive.
            return base.Visibility == Visibility.Visible;
        }

        public void Activate()
        {
            base.Visibility = Visibility.Visible;
        }

        public void Deactivate()
        {
            base.Visibility = Visibility.Hidden;
        }

        private void StartDrag(object sender, MouseButtonEventArgs e)
        {
            // The event fires for any mouse button, but it is forwarded only while the left button
            // is down.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                OnMouseDownHandler(e);
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Zero is the midpoint of the sliders' -1 to 1 range.
            Properties.Settings.Default.Brightness = 0;
            Properties.Settings.Default.Contrast = 0;
        }


        public delegate void OnClick(StreamInfo stream);
        public event OnClick OnClickHandler;

        public delegate void OnMouseDown(MouseButtonEventArgs e);
        public event OnMouseDown OnMouseDownHandler;
    }
}
