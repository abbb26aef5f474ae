/*
 * Gallery page that shares the app-wide view model, records itself as the current page while
 * shown, and on Android sizes the gallery to its parent less the navigation height.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;

namespace TravelGuideApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GalleryPage : ContentPage
	{
		private ViewModel.MainViewModel vm;

		/// <summary>
		/// Last allocated size; starting at zero makes the first real allocation differ and apply
		/// the constraints.
		/// </summary>
		private double pageHeight = 0;
		private double pageWidth = 0;

		public GalleryPage()
		{
			BindingContext = vm = ViewModel.MainViewModel.Instance;
			InitializeComponent();

			// Must follow InitializeComponent, which creates the named controls; the offset keeps
			// them below the status bar.
			backButton.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
			galleryAspect.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			App.CurrentPage = ActivePage.GALLERY;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			App.CurrentPage = ActivePage.MAIN;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			if (Device.RuntimePlatform == "Android")
			{
				// Repeat allocations of an unchanged size skip resetting the constraints.
				if (pageWidth != width || pageHeight != height)
				{
					pageWidth = width;
					pageHeight = height;

					gallery.SetValue(
						RelativeLayout.HeightConstraintProperty,
						Constraint.RelativeToParent((parent) => {
							// With a parent height of 800 and a navigation height of 48, the
							// gallery gets 752.
							return parent.Height - vm.NavigationHeight;
						})
					);

					gallery.SetValue(
						RelativeLayout.WidthConstraintProperty,
						Constraint.RelativeToParent((parent) => {
							return parent.Width;
						})
					);
				}
			}
		}

		private async void BackClicked(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
		}
	}
}
