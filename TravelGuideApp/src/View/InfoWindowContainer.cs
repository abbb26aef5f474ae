/*
 * Extends the hideable container so that assigning an info-window model slides it into view and
 * clearing it slides it away.
 */
using System.Runtime.CompilerServices;
using TravelGuideApp.Model;
using Xamarin.Forms;

namespace TravelGuideApp.View
{
    public class InfoWindowContainer : HideableContainer
    {
        public static readonly BindableProperty InfoProperty = BindableProperty.Create("Info", typeof(IInfoWindow),
            typeof(InfoWindowContainer), null, BindingMode.TwoWay);

        public IInfoWindow Info
        {
            get { return (IInfoWindow) GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only null versus non-null matters here; replacing one non-null Info with another
            // calls Show again without hiding first.
            if (propertyName == "Info")
            {
                if (Info != null)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }
    }
}
