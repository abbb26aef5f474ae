/*
 * Binds the page to the shared MainViewModel instance, pushes content below the status bar on
 * Android and iOS, and forwards button taps to the view model. The drawer opens only when this
 * page's parent is an IndexedTabbedPage whose own parent is a MainPage; otherwise the tap does
 * nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TravelGuideApp.ViewModel;
using TravelGuideApp.Page;

namespace TravelGuideApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPage : ContentPage
    {
        MainViewModel vm;

        public ListPage()
        {
            InitializeComponent();

            BindingContext = vm = MainViewModel.Instance;

            if (Device.RuntimePlatform == Device.Android)
            {
                statusBar.HeightRequest = vm.StatusBarHeight;
                root.Padding = new Thickness(0, vm.StatusBarHeight, 0, 0);
                
                if (vm.NavigationHeight > 0)
                {
                    // When Android reports a navigation bar, superButton's top is placed 72 units
                    // above it. For example, a parent height of 800 with a bar of 48 gives Y = 800
                    // - 48 - 72 = 680.
                    RelativeLayout.SetYConstraint(
                        superButton,
                        Constraint.RelativeToParent(parent => parent.Height - vm.NavigationHeight - 72)
                    );
                }
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                statusBar.HeightRequest = vm.StatusBarHeight;
                root.Padding = new Thickness(0, vm.StatusBarHeight, 0, 0);
            }
        }

        void ToggleBookmarks(object sender, EventArgs e)
        {
            vm?.ToggleBookmarks();
        }

        void ToggleDrawer(object sender, EventArgs e)
        {
            var tabbedPage = Parent as IndexedTabbedPage;

            if (tabbedPage != null)
            {
                var mainPage = tabbedPage.Parent as MainPage;

                if (mainPage != null)
                {
                    mainPage.IsPresented = true;
                }
            }
        }

        void ToggleView(object sender, EventArgs e)
        {
            vm?.ToggleView();
        }

        void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears the selection after each change, so no row stays selected.
            listView.SelectedItem = null;
        }
    }
}
