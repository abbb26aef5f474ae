/*
 * Declares an attached boolean flag that any bindable object can carry, read and set through
 * static accessors.
 */
using Xamarin.Forms;

namespace TravelGuideApp.View
{
    public class ExtendedProperties
    {
        /// <summary>
        /// Defaults to false, so reading it from an object that never set it gives false.
        /// </summary>
        public static readonly BindableProperty IsDisplayedProperty = BindableProperty.CreateAttached("IsDisplayed", typeof(bool), typeof(ExtendedProperties), false);

        public static bool GetIsDisplayed(BindableObject view)
        {
            return (bool)view.GetValue(IsDisplayedProperty);
        }

        public static void SetIsDisplayed(BindableObject view, bool value)
        {
            view.SetValue(IsDisplayedProperty, value);
        }
    }
}
