/*
 * A modal review page that marks itself as the app's current page while visible and passes its two
 * taps (rate or send feedback) to the shared main view model before closing itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TravelGuideApp.ViewModel;
using System;

namespace TravelGuideApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReviewPage : ContentPage
	{
		public ReviewPage ()
		{
			InitializeComponent ();

			BindingContext = new ReviewViewModel ();
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			App.CurrentPage = ActivePage.REVIEW;
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();

			// On leaving, the current page is set to MAIN rather than restored to the page that
			// was active before.
			App.CurrentPage = ActivePage.MAIN;
		}

		void Action1Tapped (object sender, EventArgs e)
		{
			MainViewModel.Instance.Rate ();

			Navigation.PopModalAsync ();

		}

		void Action2Tapped (object sender, EventArgs e)
		{
			MainViewModel.Instance.SendFeedback ();

			Navigation.PopModalAsync ();
		}
	}
}
