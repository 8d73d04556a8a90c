/*
 * Value converters for WPF bindings. They turn a bool into 1 or 0 and back, a content presenter's
 * size into an eight-point outline with cut corners or a negative right margin, and a viewer count
 * into display text. The two shape converters share one instance through Value and reject
 * ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace StarcraftCalendar.Class
{
    public class BoolToRunConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // These are unboxing casts, so the bound value must be exactly a bool here and an int
            // in ConvertBack.
            return (bool)value ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value != 0;
        }
    }

    public class ContentToPathConverter : IValueConverter
    {
        private static readonly ContentToPathConverter value = new ContentToPathConverter();

        public static ContentToPathConverter Value
        {
            get { return value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var presenter = (ContentPresenter)value;
            var height = presenter.ActualHeight;
            var width = presenter.ActualWidth;
            // Each corner is cut by 10% of each dimension; a 100x40 presenter gives (10,0),
            // (90,0), (100,4), (100,36), (90,40), (10,40), (0,36), (0,4).
            return new PathSegmentCollection(8)
                {
                    new LineSegment(new Point(width * 0.1, 0), true),
                    new LineSegment(new Point(width * 0.9, 0), true),
                    new LineSegment(new Point(width, 0.1 * height), true),
                    new LineSegment(new Point(width, 0.9 * height), true),
                    new LineSegment(new Point(width * 0.9, height), true),
                    new LineSegment(new Point(width * 0.1, height), true),
                    new LineSegment(new Point(0, 0.9 * height), true),
                    new LineSegment(new Point(0, 0.1 * height), true)
                };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ContentToMarginConverter : IValueConverter
    {
        private static readonly ContentToMarginConverter value = new ContentToMarginConverter();

        public static ContentToMarginConverter Value
        {
            get { return value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The right margin is the negative of the presenter's height, so the element reaches
            // that far past its right edge.
            return new Thickness(0, 0, -((ContentPresenter)value).ActualHeight, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ViewerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var viewers = (int)value;
            // Zero shows a single space. Counts above 1000 use the short suffix, so 1500 reads
            // "1500 V", while exactly 1000 reads "1000 Viewers".
            if (viewers == 0) return " ";
            if (viewers > 1000) return viewers + " V";
            return viewers + " Viewers";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value != 0;
        }
    }
}
