/*
 * Holds four strings: name, link, user count and description.
 */
namespace StarcraftCalendar.Class
{
    public class isi
    {
        #region Properties

        public string Name { get; set; }
        public string Link { get; set; }
        public string UserCount { get; set; }
        public string Description { get; set; }
        #endregion
    }
}
