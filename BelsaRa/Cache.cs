/*
 * Holds process-wide state in static fields: the observable stream collection that the loader
 * fills and the UI can bind to, the featured stream names, and one shared Random.
 */
namespace BelsaRa
{
    using System;
    using System.Collections.ObjectModel;
    using BelsaRa.Class;

    public class Cache
    {
        private static ObservableCollection<StreamInfo> _cachedStreams;
        private static string[] _featuredStreamNames;
        private static Random mahRandom;

        /// <summary>
        /// Each property builds its backing value on first read when none is set, so readers never
        /// get null; assigning null makes the next read build a fresh default.
        /// </summary>
        public static string[] FeaturedStreams
        {
            get
            {
                if (_featuredStreamNames == null)
                {
                    _featuredStreamNames = new string[] { "" };
                }
                return _featuredStreamNames;
            }
            set
            {
                _featuredStreamNames = value;
            }
        }

        public static ObservableCollection<StreamInfo> CachedStreams
        {
            get
            {
                if (_cachedStreams == null)
                {
                    _cachedStreams = new ObservableCollection<StreamInfo>();
                }
                return _cachedStreams;
            }
            set
            {
                _cachedStreams = value;
            }
        }
        /// <summary>
        /// One shared instance avoids creating several Random objects in quick succession, which on
        /// this framework would start from the same time-based seed.
        /// </summary>
        public static Random MahRandom
        {
            get
            {
                if (mahRandom == null)
                {
                    mahRandom = new Random();
                }
                return mahRandom;
            }
            set
            {
                mahRandom = value;
            }
        }
    }
}
