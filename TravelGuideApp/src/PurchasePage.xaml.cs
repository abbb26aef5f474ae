/*
 * Page bound to the shared MainViewModel instance, shown without a navigation bar, that marks
 * itself as App.CurrentPage while visible, sets it back to MAIN when hidden, and pops the modal
 * stack on cancel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TravelGuideApp.ViewModel;
using Plugin.InAppBilling;

namespace TravelGuideApp
{	
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PurchasePage : ContentPage
	{
		public PurchasePage ()
		{
			InitializeComponent ();
			BindingContext = MainViewModel.Instance;

			NavigationPage.SetHasNavigationBar (this, false);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();

			App.CurrentPage = ActivePage.PURCHASE;	
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing ();
		
			App.CurrentPage = ActivePage.MAIN;
		}
		
		void CancelTapped(object sender, EventArgs e)
		{
			// The pop is not awaited, so the handler returns before the page finishes closing.
			Navigation.PopModalAsync ();
		}
	}
}
