using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TravelGuideApp.Model;
using TravelGuideApp.View;
using TravelGuideApp.ViewModel;

namespace TravelGuideApp
{
    public partial class DetailPage : ContentPage
    {
        // Header photo height and toolbar height, as laid out in InitializeComponent.
        const double HEADER_HEIGHT = 240;
        const double TOOLBAR_HEIGHT = 52;

        MainViewModel vm;
        // The item this page was opened for; the shared view model's Slide moves on when a
        // related item opens on top of it.
        readonly ISlide slide;

        DetailPage root;
        CachedImage image;
        ScrollView scrollView;
        Layout<Xamarin.Forms.View> contentHolder;
        Label slideName;
        StackLayout showOnMapButton;
        StackLayout showRouteButton;
        BoxView additionalInfoTopMargin;
        StackLayout date;
        StackLayout time;
        StackLayout dateAlt;
        StackLayout timeAlt;
        StackLayout price;
        BoxView additionalInfoBottomMargin;
        StackLayout phone;
        StackLayout website;
        StackLayout tickets;
        DescriptionView description;
        StackLayout readMoreButton;
        CachedImage relatedShadow;
        StackLayout relatedTitle;
        CollectionLayout relatedList;
        BoxView relatedDivider;
        BoxView spacer;
        Frame scrollButton;
        BoxView toolbarBackground;
        CachedImage toolbarShadow;
        View.ImageButton bookmarkButton;
        View.ImageButton backButton;
        BoxView statusBar;

        public DetailPage()
        {
            // The page shares the single view model, whose Slide is the item being shown.
            BindingContext = vm = MainViewModel.Instance;
            slide = vm.Slide;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                statusBar.HeightRequest = vm.StatusBarHeight;
                toolbarBackground.HeightRequest = TOOLBAR_HEIGHT + vm.StatusBarHeight;
                backButton.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
                bookmarkButton.Margin = new Thickness(0, vm.StatusBarHeight, 0, 0);
            }
            if (Device.RuntimePlatform == Device.Android)
                RelativeLayout.SetYConstraint(scrollButton, Constraint.RelativeToParent(ScrollButtonY));
        }

        /// <summary>
        /// Loads the page from DetailPage.xaml and picks up its named elements.
        /// </summary>
        void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(DetailPage));
            foreach (var field in typeof(DetailPage).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (this.FindByName<object>(field.Name) is object element && field.FieldType.IsInstanceOfType(element))
                    field.SetValue(this, element);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App.CurrentPage = ActivePage.DETAIL;
            if (slide != null && vm.Slide != slide)
                await vm.ShowSlide(slide);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.CurrentPage = ActivePage.MAIN;
        }

        /// <summary>
        /// Once the header is scrolled under the toolbar, the toolbar, its shadow and the status
        /// bar show; the scroll button fades in over the next 100 of scrolling.
        /// </summary>
        void Scrolled(object sender, ScrolledEventArgs e)
        {
            var underToolbar = HeaderScrollDistance;
            var isUnder = e.ScrollY >= underToolbar;
            toolbarBackground.IsVisible = isUnder;
            toolbarShadow.IsVisible = isUnder;
            statusBar.IsVisible = isUnder;
            scrollButton.Opacity = Math.Max(0, Math.Min(1, (e.ScrollY - underToolbar) / 100));
        }

        double HeaderScrollDistance { get { return HEADER_HEIGHT - TOOLBAR_HEIGHT - vm.StatusBarHeight; } }

        async void ShowGallery(object sender, EventArgs e)
        {
            if (vm.Slide != null && vm.Slide.HasGallery)
                await Navigation.PushModalAsync(new GalleryPage());
        }

        void ViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == HeightProperty.PropertyName || e.PropertyName == IsVisibleProperty.PropertyName)
                UpdateSpacer();
        }

        void TitlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == HeightProperty.PropertyName)
                UpdateSpacer();
        }

        /// <summary>
        /// Keeps the details tall enough to scroll up under the toolbar, however short they are.
        /// </summary>
        void UpdateSpacer()
        {
            var details = spacer?.Parent as StackLayout;
            if (details == null || scrollView == null) return;
            var used = details.Children.Where(c => c != spacer && c.IsVisible && c.Height > 0).Sum(c => c.Height);
            spacer.HeightRequest = Math.Max(0, scrollView.Height + HeaderScrollDistance - used);
        }

        async void BackClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void ScrollToTop(object sender, EventArgs e)
        {
            await scrollView.ScrollToAsync(0, 0, true);
        }

        /// <summary>
        /// The scroll button's Y above the navigation bar: the parent's height minus the navigation
        /// height and a fixed 56.
        /// For example, a 700-high parent with NavigationHeight 64 gives 580. The result goes
        /// negative when the parent is shorter than the two subtractions combined.
        /// </summary>
        double ScrollButtonY(RelativeLayout parent) { return parent.Height - vm.NavigationHeight - 56; }

        /// <summary>
        /// Builds one related row; InitializeComponent hands it the page and its parents.
        /// </summary>
        class RelatedItemTemplate
        {
            public object[] parentValues;
            public DetailPage root;

            // Runs once per row, so each row gets its own controls and bindings.
            public object LoadDataTemplate()
            {
                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 60,
                    WidthRequest = 60,
                    Margin = new Thickness(16, 8, 0, 8),
                    VerticalOptions = LayoutOptions.Center
                };
                // Binds to "Image" on each row's item; the paths here are strings and are only
                // checked at runtime.
                thumbnail.SetBinding(CachedImage.SourceProperty, "Image");

                var title = new Label
                {
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.NoWrap,
                    TextColor = Color.Black
                };
                title.SetBinding(Label.TextProperty, "Title");

                var subtitle = new Label
                {
                    FontSize = 13,
                    TextColor = Color.FromHex("#757575")
                };
                subtitle.SetBinding(Label.TextProperty, "Subtitle");

                var text = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(16, 10),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { title, subtitle }
                };

                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children = { thumbnail, text }
                };
            }
        }
    }
}
