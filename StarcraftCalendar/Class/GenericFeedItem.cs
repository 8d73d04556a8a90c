/*
 * Holds one feed entry. Equality compares only Title and PubDate, and List.Contains relies on this
 * when the feed window skips items already cached.
 */
using System;

namespace StarcraftCalendar.Class
{
    [Serializable]
    public class GenericFeedItem : IEquatable<GenericFeedItem>
    {
        private string _source;
        public string Title { get; set; }
        public string Link { get; set; }
        public string Source
        {
            get { return _source; }
            set
            {   if(value.StartsWith("Uploads by "))
                {
                    // The first 11 characters are dropped whenever the text starts with "Uploads
                    // by "; for example, "Uploads by Foo" becomes "Foo".
                    _source = value.Substring(11, value.Length - 11);
                }
                else
                {_source = value;}
            }
        }
        public string Description { get; set; }
        public DateTime PubDate { get; set; }

        public bool Equals(GenericFeedItem other)
        {
            if (Title == other.Title &&
                PubDate == other.PubDate)
            { return true; }

            return false;
        }
    }
}
