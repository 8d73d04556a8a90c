/*
 * One stream of the catalog: who streams, where it plays, its chat, whether it is online and
 * whether the user made it a favourite.
 */
using System;

namespace StarcraftCalendar.Class
{
    public partial class StreamInfo
    {
        public string Id { get; set; }
        public string Pid { get; set; }
        public string StreamName { get; set; }
        public string TName { get; set; }
        public StreamProviders Provider { get; set; }
        public string Title { get; set; }
        public bool Online { get; set; }
        public string Race { get; set; }
        public string Language { get; set; }
        public string League { get; set; }
        public bool Featured { get; set; }
        public bool Favorited { get; set; }
        public string DataLink { get; set; }
        public string Description { get; set; }
        public string ChatInfo { get; set; }
        public string Screenshot { get; set; }
        public int CurrentViewerCount { get; set; }
        public string PageUrl { get; set; }
        public DateTime LastOnline { get; set; }
        public string LogoSource { get; set; }
    }
}
