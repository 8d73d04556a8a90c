/*
 * The sites a stream can be played from, and the mapping from the provider names of the catalog.
 */
using System;

namespace StarcraftCalendar.Class
{
    public enum StreamProviders
    {
        Ustream,
        LiveStream,
        Own3D,
        ScStreams,
        Justin,
        Youtube,
        Blip
    }

    public static class StreamProviderConverter
    {
        /// <summary>
        /// Reads a provider name of the catalog, such as "own3d" or "justin", in any case; an
        /// unknown name throws, and the catalog loaders skip that stream.
        /// </summary>
        public static StreamProviders Get(string provider)
        {
            return (StreamProviders)Enum.Parse(typeof(StreamProviders), provider.Trim(), true);
        }
    }
}
