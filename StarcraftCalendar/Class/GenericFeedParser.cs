/*
 * Reads an RSS or Atom feed in one forward pass and collects the child text of each item or entry
 * element into a dictionary keyed by element name. It then turns those dictionaries into
 * GenericFeedItem objects. A title seen before the first item becomes the source name copied into
 * every item after it. Keys not matched by the switch are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;                                            
namespace StarcraftCalendar.Class
{
    public class GenericFeedParser
    {
        public List<GenericFeedItem> ReadFeedItems(string url)
        {
            string sourceName = "";
            List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();
            Dictionary<string, string> thisItem = null;
            XmlTextReader rss = new XmlTextReader(url);
            // With no resolver, external DTDs and entities that the feed references are not
            // fetched.
            rss.XmlResolver = null;
            string s;
            // Closing the reader also closes the file or network stream that it opened, also when a
            // read throws.
            using (rss)
            {
                while (rss.Read())
                {
                    if (rss.NodeType == XmlNodeType.Element)
                    {
                        s = rss.Name;
                        // Only this test ignores case; other names keep their original case, so the
                        // switch only matches keys such as "pubDate" spelled exactly.
                        if (s.ToLowerInvariant() == "item" || s.ToLowerInvariant() == "entry")
                        {
                            // The finished previous item is stored before a new one, seeded with the
                            // current source name, takes its place.
                            if (thisItem != null)
                            {
                                        items.Add(thisItem);
                            }
                            thisItem = new Dictionary<string, string>();
                            thisItem.Add("source", sourceName);
                        }
                        else
                        {
                            if (thisItem == null)
                            {
                                // Advancing one node puts the reader on the element's content,
                                // normally its text node, whose Value is then read; a self-closing
                                // element has none, and the next node is left to the loop.
                                if (!rss.IsEmptyElement)
                                {
                                    rss.Read();
                                }
                                if (s.ToLowerInvariant() == "title")
                                {
                                    sourceName = rss.Value;
                                }
                            
                            }
                            else
                            {
                                if (thisItem != null)
                                {
                                    // An Atom link gives its address in href, not as text.
                                    string href = rss.GetAttribute("href");
                                    if (!rss.IsEmptyElement)
                                    {
                                        rss.Read();
                                    }
                                    // Only the first occurrence of a name within an item is kept, so a
                                    // repeated element never overwrites it.
                                    if (!thisItem.Keys.Contains(s))
                                    {
                                        thisItem.Add(s, href ?? rss.Value);
                                    }
                            
                                }
                            }
                        }
                    }
                }
            }
            // The last item has no next item to store it.
            if (thisItem != null)
            {
                items.Add(thisItem);
            }

            List<GenericFeedItem> allItems = new List<GenericFeedItem>();
            GenericFeedItem feedItem;
            DateTime temp;
            foreach (Dictionary<string,string> d in items)
            {
                feedItem = new GenericFeedItem();
                foreach(string key in d.Keys)
                {
                    switch (key)
                    {
                        case "title":
                            feedItem.Title = d[key];
                            break;
                        case "source":
                            feedItem.Source = d[key];
                            break;
                        case "link":
                            feedItem.Link = d[key];
                            break;
                        case "published":
                        case "pubDate":
                        case "issued":
                            
                            // A failed parse leaves temp as DateTime.MinValue, so text like "soon"
                            // gives the item the current time.
                            DateTime.TryParse(d[key],out temp);
                            feedItem.PubDate = temp != DateTime.MinValue ? temp : DateTime.Now;
                            break;
                        // If an item has both keys, whichever is enumerated last sets Description.
                        case "content":
                        case "description":
                            feedItem.Description = d[key];
                            break;
                    }
                }
                allItems.Add(feedItem);
            }
            return allItems;
        }
    }
}
