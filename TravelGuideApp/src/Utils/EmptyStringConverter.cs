using System;

using Xamarin.Forms;

namespace TravelGuideApp.Utils
{
    /// <summary>
    /// Turns a string into a visibility flag: true only when it has a non-whitespace character.
    /// </summary>
    public class EmptyStringConverter : IValueConverter
    {
        public EmptyStringConverter()
        {
        }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// string.IsNullOrWhiteSpace returns true if the string is null, empty (""), or consists of only white-space characters.
			// see: https://docs.microsoft.com/en-us/dotnet/api/system.string.isnullorwhitespace?view=netcore-2.1
			return !string.IsNullOrWhiteSpace((string)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way binding only.
			throw new NotImplementedException();
		}
	}
}
