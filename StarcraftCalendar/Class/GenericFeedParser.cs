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
            string elementName;
            // Closing the reader also closes the file or network stream that it opened, also when a
            // read throws.
            using (rss)
            {
                while (rss.Read())
                {
                    if (rss.NodeType == XmlNodeType.Element)
                    {
                        elementName = rss.Name;
                        // Only this test ignores case; other names keep their original case, so the
                        // switch only matches keys such as "pubDate" spelled exactly.
                        if (elementName.ToLowerInvariant() == "item" || elementName.ToLowerInvariant() == "entry")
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
                                if (elementName.ToLowerInvariant() == "title")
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
                                    if (!thisItem.Keys.Contains(elementName))
                                    {
                                        thisItem.Add(elementName, href ?? rss.Value);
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
            DateTime pubDate;
            foreach (Dictionary<string,string> fields in items)
            {
                feedItem = new GenericFeedItem();
                foreach(string key in fields.Keys)
                {
                    switch (key)
                    {
                        case "title":
                            feedItem.Title = fields[key];
                            break;
                        case "source":
                            feedItem.Source = fields[key];
                            break;
                        case "link":
                            feedItem.Link = fields[key];
                            break;
                        case "published":
                        case "pubDate":
                        case "issued":
                            
                            // A failed parse leaves pubDate as DateTime.MinValue, so text like "soon"
                            // gives the item the current time.
                            DateTime.TryParse(fields[key],out pubDate);
                            feedItem.PubDate = pubDate != DateTime.MinValue ? pubDate : DateTime.Now;
                            break;
                        // If an item has both keys, whichever is enumerated last sets Description.
                        case "content":
                        case "description":
                            feedItem.Description = fields[key];
                            break;
                    }
                }
                allItems.Add(feedItem);
            }
            return allItems;
        }
    }
}
