/*
 * The logo of the site that a stream plays from, for the streams window.
 */
using System.Windows.Media;

namespace StarcraftCalendar.Class
{
    public partial class StreamInfo
    {
        public ImageSource ProviderLogoSource
        {
            get
            {
                string logo = Provider == StreamProviders.Own3D ? "owned.png"
                              : Provider == StreamProviders.Youtube ? "yt.gif"
                              : Provider == StreamProviders.Blip ? "blip.jpg"
                              : "selendis.gif";
                return (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,/images/logos/" + logo);
            }
        }
    }
}
