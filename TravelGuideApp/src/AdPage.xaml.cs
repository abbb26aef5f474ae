using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TravelGuideApp.View;
using TravelGuideApp.ViewModel;
using TravelGuideApp.Utils;

namespace TravelGuideApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdPage : ContentPage
    {
		public AdPage()
		{
            InitializeComponent();

            BindingContext = new AdViewModel();
		}

		public void DismissClicked(Object sender, EventArgs args)
        {
			// The returned task is not awaited, so a failed pop goes unobserved.
			this.Navigation.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Other platforms keep their padding unchanged.
            if (Device.RuntimePlatform == Device.iOS)
            {
                DeviceOrientations orientation = DependencyService.Get<IUtils>().GetOrientation();
                // Without a notch in portrait the status bar takes space, so 20 points of top
                // padding keep content below it. Notched devices and landscape get zero.
                if (!DependencyService.Get<IUtils>().IsNotch() && orientation == DeviceOrientations.Portrait)
                {
                    this.Padding = new Thickness(0, 20, 0, 0);
                }
                else
                {
                    this.Padding = new Thickness(0, 0, 0, 0);
                }
            }
        }
    }
}
