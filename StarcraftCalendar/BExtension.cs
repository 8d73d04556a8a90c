/*
 * Small extension methods: a text cut to a length, and a random pick from an array.
 */
using System;

namespace BExtension
{
    public static class Extensions
    {
        /// <summary>
        /// The text cut to at most maxLength characters.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        public static T OneOf<T>(this Random random, T[] items)
        {
            return items[random.Next(items.Length)];
        }
    }
}
