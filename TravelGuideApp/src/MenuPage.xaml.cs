/*
 * Builds a side menu page bound to the shared view model, sizing its header, status strip and list
 * margin by platform and idiom, and handles taps on menu entries: the view model decides whether a
 * tap counts, and if so the parent page closes the menu.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TravelGuideApp.ViewModel;

namespace TravelGuideApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        private MainViewModel viewModel;

        public MenuPage()
        {
            InitializeComponent();
            // The field and the binding context hold the same singleton, so tap handling and
            // bindings use one state.
            this.BindingContext = viewModel = MainViewModel.Instance;
            if (Device.RuntimePlatform == Device.Android)
            {
                // The bottom margin keeps the list above the navigation bar.
                this.menuList.Margin = new Thickness(0, 0, 0, viewModel.NavigationHeight);
                this.statusBar.HeightRequest = viewModel.StatusBarHeight;
                // The header grows with the status bar, e.g. a status bar of 24 gives 128.
                this.headerView.HeightRequest = 104 + viewModel.StatusBarHeight;
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    this.menuList.Margin = new Thickness(0, -1, 0, 0);
                    this.headerView.HeightRequest = 104 + viewModel.StatusBarHeight;
                }
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    this.headerView.HeightRequest = 104 + viewModel.StatusBarHeight;
                }
            }
        }

        private void MenuItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Model.MenuItem && !(e.Item as Model.MenuItem).Enabled)
            {
                return;
            }

            // If there is no view model, this is true, so the menu still closes.
            var menuItemClick = viewModel == null || viewModel.MenuItemClick(e.Item);
            var parent = this.Parent as MainPage;
            if (parent != null && menuItemClick)
            {
                parent.IsPresented = false;
            }
        }
    }
}
