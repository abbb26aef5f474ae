/*
 * Hosts the main master-detail screen bound to the shared MainViewModel instance, and reloads
 * places when the app language changed while the page was hidden. Each tab switch counts an action
 * and may open a review page once, when online, NeedToPurchase is false, more than five actions
 * were done and the purchase is over two days old.
 */
using System;
using Xamarin.Forms;
using TravelGuideApp.ViewModel;

namespace TravelGuideApp
{
    public partial class MainPage : MasterDetailPage
    {
        public static readonly int ACTIONS_TO_REVIEW = 5;

        MainViewModel viewModel;
        int lang;

        public static readonly int PAGE_LIST = 0;
        public static readonly int PAGE_MAP = 1;

        public MainPage()
        {
            InitializeComponent();
            BindingContext = viewModel = MainViewModel.Instance;

            this.tabbedPage.CurrentPageChanged += (s, e) => {
                CheckAndShowResponseDialog();
            };

            viewModel.Navigation = this.Navigation;
            NavigationPage.SetHasNavigationBar(this, false);

            lang = App.Lang;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // lang holds the language last loaded, so places reload only after App.Lang changes.
            if (lang != App.Lang)
            {
                lang = App.Lang;
                viewModel.LoadPlaces();
            }
        }

        async void CheckAndShowResponseDialog()
        {
            App.ActionsDone++;

            // 2 days * 24h * 60 min * 60 secs
            long TIME_TO_REVIEW_SEC = 2 * 24 * 60 * 60;
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected || viewModel.NeedToPurchase || App.ActionsDone <= ACTIONS_TO_REVIEW) { return; }
            object dialogShown;
            Application.Current.Properties.TryGetValue("response_dialog_shown", out dialogShown);
            if (dialogShown != null) { return; }

            long timePurchased = viewModel.GetPurchaseTime();
            // Example: a purchase time 172801 seconds old passes, while a time of zero or less
            // skips the page.
            if (timePurchased > 0 && (App.TimeStamp() - timePurchased) > TIME_TO_REVIEW_SEC)
            {
                await this.Navigation.PushModalAsync(new ReviewPage());
                // Once this flag is stored, the null check above returns early on every later tab
                // change.
                Application.Current.Properties.Add("response_dialog_shown", true);            
                await Application.Current.SavePropertiesAsync();
            }
        }

    }
}
