/*
 * The code-behind for the map screen binds to the shared MainViewModel instance, pushes its
 * overlay controls below the status bar on Android and iOS, and passes button taps to the view
 * model. Location updates start when the page appears, if enabled, and stop when it disappears.
 * The info card slides up by a height built from its visible rows, and superButton follows the
 * card's vertical translation. navigationHeight is subtracted in both steps.
 */
using System;
using System.ComponentModel;
using TravelGuideApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TravelGuideApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        /// <summary>
        /// Stays 0 unless Android reports a positive navigation bar height, so card and button
        /// offsets ignore it elsewhere.
        /// </summary>
        private int navigationHeight;
        private MainViewModel vm;

        public MapPage()
        {
            InitializeComponent();
            BindingContext = vm = MainViewModel.Instance;

            if (Device.RuntimePlatform == Device.Android)
            {
                statusBar.HeightRequest = vm.StatusBarHeight;
                toggleBookmarks.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                showLocation.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                toggleDrawer.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                loadingLabel.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                mapTitle.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);

                if (vm.NavigationHeight > 0)
                {
                    // Pins superButton 72 units above the navigation bar; for example, a parent
                    // height of 800 and a bar of 48 give Y = 680.
                    RelativeLayout.SetYConstraint(superButton, Constraint.RelativeToParent((parent) => parent.Height - vm.NavigationHeight - 72));
                    navigationHeight = vm.NavigationHeight;
                }
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                statusBar.HeightRequest = vm.StatusBarHeight;
                toggleBookmarks.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                showLocation.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                toggleDrawer.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                loadingLabel.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                mapTitle.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The check reads the singleton directly, which is the same object vm holds.
            if (MainViewModel.Instance.IsLocationEnabled)  vm?.StartLocation();
        }

        protected override void OnDisappearing()
        {
            vm?.StopLocation();
            base.OnDisappearing();
        }

        void ShowLocation(object sender, EventArgs e)
        {
            vm?.ShowLocation();
        }

        void ToggleBookmarks(object sender, EventArgs e)
        {
            vm?.ToggleBookmarks();
        }

        void ToggleDrawer(object sender, EventArgs e)
        {
            // Opens the drawer only when this page sits in an IndexedTabbedPage whose parent is
            // MainPage; any other nesting makes the tap do nothing.
            if (Parent is TravelGuideApp.Page.IndexedTabbedPage page)
                if (page.Parent is MainPage rootPage)
                    rootPage.IsPresented = true;
        }

        void ToggleView(object sender, EventArgs e)
        {
            vm?.ToggleView();
        }

        private double infoWindowHeight;

        double InfoWindowVisibleStateHeight
        {
            // Negative so the card moves up. A height of 81 with a bar of 48 gives -81 - 10 - 48 =
            // -139.
            get { return -infoWindowHeight - 10 - navigationHeight; }
        }

        void ResizeInfoWindow(object sender, EventArgs args)
        {
            if (infoWindow.Info == null)  return;

            // Starts at 11 units of padding, and each non-empty field adds its row height plus 4
            // for spacing.
            infoWindowHeight = 11;

            if (!string.IsNullOrEmpty(infoWindow.Info.Title))
                infoWindowHeight += iwTitle.Height + 4;
            if (!string.IsNullOrEmpty(infoWindow.Info.Direction))
                infoWindowHeight += iwDirection.Height + 4;
            if (!string.IsNullOrEmpty(infoWindow.Info.Distance))
                infoWindowHeight += iwDistance.Height + 4;
            if (!string.IsNullOrEmpty(infoWindow.Info.Date))
                infoWindowHeight += iwPeriod.Height + 4;
            if (!string.IsNullOrEmpty(infoWindow.Info.Time))
                infoWindowHeight += iwWorkhours.Height + 4;
            if (!string.IsNullOrEmpty(infoWindow.Info.Price))
                infoWindowHeight += iwPricing.Height + 4;

            // Keeps a minimum card height of 81, raised to 104 for a route step in bookmark mode.
            if (infoWindowHeight < 81) infoWindowHeight = 81;
            if (vm.HasRouteStep && infoWindow.Info.HasBookmarkMode && infoWindowHeight < 104) infoWindowHeight = 104;

            infoWindow.VisibleOffset = InfoWindowVisibleStateHeight;
            // Slides the card to the computed offset over 160 ms with a SinOut easing.
            infoWindow.TranslateTo(0, InfoWindowVisibleStateHeight, 160, Easing.SinOut);
        }

        void InfoWindowChanged(object sender, PropertyChangedEventArgs e)
        {
            // New info sizes the card at once: iwContent's LayoutChanged only follows when a shown
            // row moves, and an item with no text (e.g. a route step) shows no row.
            if (e.PropertyName == "Info")
                ResizeInfoWindow(sender, e);
            if (e.PropertyName == TranslationYProperty.PropertyName)
            {
                // Once the card rises past the navigation bar, the button moves with it by the
                // excess. With a bar of 48 and a card at -139, the button goes to -91; otherwise
                // it returns to 0.
                if (infoWindow.TranslationY < -navigationHeight)
                    superButton.TranslationY = infoWindow.TranslationY + navigationHeight;
                else
                    superButton.TranslationY = 0;
            }
        }
    }
}
