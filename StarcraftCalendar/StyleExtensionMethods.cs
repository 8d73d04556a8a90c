/*
 * Copies one WPF Style into another. It narrows the target type, merges the BasedOn chain first,
 * then appends setters and triggers and overwrites resources by key.
 */
using System;
using System.Windows;

namespace StarcraftCalendar
{
    public static class StyleExtensionMethods
    {
        /// <summary>
        /// style1 is changed in place and must not be sealed, because a sealed Style throws on
        /// modification.
        /// </summary>
        public static void Merge(this Style style1, Style style2)
        {
            if (style1 == null)
                throw new ArgumentNullException("style1");
            if (style2 == null)
                throw new ArgumentNullException("style2");

            //set target if derived...
            if (style1.TargetType.IsAssignableFrom(style2.TargetType))
                style1.TargetType = style2.TargetType;

            //recursive merge all BaseOn styles
            if (style2.BasedOn != null)
                Merge(style1, style2.BasedOn);

            //merge setters
            foreach (SetterBase setter in style2.Setters)
                style1.Setters.Add(setter);

            //merge triggers
            foreach (TriggerBase trigger in style2.Triggers)
                style1.Triggers.Add(trigger);

            //merge resources
            foreach (var item in style2.Resources.Keys)
                style1.Resources[item] = style2.Resources[item];
        }
    }
}
