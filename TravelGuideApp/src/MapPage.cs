/*
 * Builds the map page in code: a full-size map overlaid by an info window, spinner, title and
 * floating buttons, placed by RelativeLayout constraints and bound to binding-context properties.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace TravelGuideApp
{
    public partial class MapPage : ContentPage
    {
        View.XamarinMapView map;
        View.InfoWindowContainer infoWindow;
        Layout<Xamarin.Forms.View> infoWindowLayout;
        CachedImage image;
        StackLayout iwContent;
        Label iwTitle;
        Label iwDirection;
        Label iwDistance;
        StackLayout iwPeriod;
        StackLayout iwWorkhours;
        StackLayout iwPricing;
        StackLayout loadingLabel;
        Frame mapTitle;
        Frame toggleDrawer;
        Frame toggleBookmarks;
        Frame showLocation;
        BoxView statusBar;
        Frame superButton;

        /// <summary>
        /// The emptyString converter comes from the page's own resources first, falling back to
        /// application resources.
        /// </summary>
        private void InitializeComponent()
        {
            object emptyStringResource;
            if (!Resources.TryGetValue("emptyString", out emptyStringResource))
            {
                emptyStringResource = Application.Current.Resources["emptyString"];
            }
            var emptyString = (IValueConverter)emptyStringResource;
            var secondaryTextColor = Color.FromHex("#757575");

            Layout<Xamarin.Forms.View> rootLayout = new RelativeLayout();

            // Map
            map = new View.XamarinMapView();
            map.SetBinding(VisualElement.InputTransparentProperty, new Binding("IsMapDisabled"));
            RelativeLayout.SetWidthConstraint(map, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(map, Constraint.RelativeToParent(parent => parent.Height));
            rootLayout.Children.Add(map);

            // Info window
            infoWindow = new View.InfoWindowContainer();
            infoWindow.BackgroundColor = Color.White;
            infoWindow.HiddenOffset = 20;
            infoWindow.SetBinding(View.InfoWindowContainer.InfoProperty, new Binding("InfoWindow"));
            infoWindow.TranslationY = 20;
            infoWindow.PropertyChanged += InfoWindowChanged;
            RelativeLayout.SetYConstraint(infoWindow, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(infoWindow, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(infoWindow, Constraint.RelativeToParent(parent => parent.Height));

            infoWindowLayout = new RelativeLayout();

            var shadow = new CachedImage
            {
                Aspect = Aspect.Fill,
                Source = ImageSource.FromFile("ic_shadow_top.png")
            };
            RelativeLayout.SetHeightConstraint(shadow, Constraint.Constant(4));
            RelativeLayout.SetWidthConstraint(shadow, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetXConstraint(shadow, Constraint.Constant(0));
            RelativeLayout.SetYConstraint(shadow, Constraint.Constant(-4));
            infoWindowLayout.Children.Add(shadow);

            var infoContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            RelativeLayout.SetXConstraint(infoContent, Constraint.Constant(0));
            RelativeLayout.SetYConstraint(infoContent, Constraint.Constant(-16));
            RelativeLayout.SetWidthConstraint(infoContent, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(infoContent, Constraint.RelativeToParent(parent => parent.Height));

            // Previous route step
            var previousStep = new StackLayout
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 16, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 40
            };
            previousStep.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasRouteStep"));
            var previousStepTap = new TapGestureRecognizer();
            previousStepTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PrevStepCommand"));
            previousStep.GestureRecognizers.Add(previousStepTap);
            previousStep.Children.Add(new CachedImage
            {
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 24,
                WidthRequest = 24,
                TranslationY = 20,
                Source = ImageSource.FromFile("ic_chevron_left.png")
            });
            infoContent.Children.Add(previousStep);

            // Details
            var details = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var detailsTap = new TapGestureRecognizer();
            detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowInfoCommand"));
            details.GestureRecognizers.Add(detailsTap);

            var spacer = new BoxView { WidthRequest = 16 };
            spacer.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNoRouteStep"));
            details.Children.Add(spacer);

            var imageFrame = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 0,
                Margin = new Thickness(0, 0, 16, 0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Start
            };
            imageFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoWindow.HasImage"));
            image = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                WidthRequest = 96,
                HeightRequest = 96
            };
            image.SetBinding(CachedImage.SourceProperty, new Binding("InfoWindow.Image"));
            imageFrame.Content = image;
            details.Children.Add(imageFrame);

            iwContent = new StackLayout
            {
                Margin = new Thickness(0, 26, 0, 8),
                Orientation = StackOrientation.Vertical
            };
            iwContent.LayoutChanged += ResizeInfoWindow;
            iwContent.Spacing = 4;
            iwContent.VerticalOptions = LayoutOptions.FillAndExpand;

            iwTitle = new Label { FontSize = 14 };
            iwTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoWindow.Title", converter: emptyString));
            iwTitle.SetBinding(Label.TextProperty, new Binding("InfoWindow.Title"));
            iwTitle.TextColor = Color.Black;
            iwContent.Children.Add(iwTitle);

            iwDirection = new Label { FontSize = 13 };
            iwDirection.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoWindow.Direction", converter: emptyString));
            iwDirection.SetBinding(Label.TextProperty, new Binding("InfoWindow.Direction"));
            iwDirection.TextColor = secondaryTextColor;
            iwContent.Children.Add(iwDirection);

            iwDistance = new Label { FontSize = 13 };
            iwDistance.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoWindow.Distance", converter: emptyString));
            iwDistance.SetBinding(Label.TextProperty, new Binding("InfoWindow.Distance"));
            iwDistance.TextColor = secondaryTextColor;
            iwContent.Children.Add(iwDistance);

            iwPeriod = new StackLayout { BackgroundColor = Color.White };
            iwPeriod.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoWindow.Date", converter: emptyString));
            iwPeriod.Orientation = StackOrientation.Horizontal;
            iwPeriod.Spacing = 0;
            iwPeriod.Children.Add(new CachedImage
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Margin = new Thickness(0, 0, 8, 0),
                VerticalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("ic_event_note_grey600_16dp.png")
            });
            var dateLabel = new Label { FontSize = 13 };
            dateLabel.SetBinding(Label.TextProperty, new Binding("InfoWindow.Date"));
            dateLabel.TextColor = secondaryTextColor;
            iwPeriod.Children.Add(dateLabel);
            iwContent.Children.Add(iwPeriod);

            iwWorkhours = new StackLayout { BackgroundColor = Color.White };
            iwWorkhours.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoWindow.Time", converter: emptyString));
            iwWorkhours.Orientation = StackOrientation.Horizontal;
            iwWorkhours.Spacing = 0;
            iwWorkhours.Children.Add(new CachedImage
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Margin = new Thickness(0, 0, 8, 0),
                VerticalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("ic_access_time_grey600_16dp.png")
            });
            var timeLabel = new Label { FontSize = 13 };
            timeLabel.SetBinding(Label.TextProperty, new Binding("InfoWindow.Time"));
            timeLabel.TextColor = secondaryTextColor;
            iwWorkhours.Children.Add(timeLabel);
            iwContent.Children.Add(iwWorkhours);

            iwPricing = new StackLayout { BackgroundColor = Color.White };
            iwPricing.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoWindow.Price", converter: emptyString));
            iwPricing.Orientation = StackOrientation.Horizontal;
            iwPricing.Spacing = 0;
            iwPricing.Children.Add(new CachedImage
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Margin = new Thickness(0, 0, 8, 0),
                VerticalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("ic_coin_grey600_16dp.png")
            });
            var priceLabel = new Label { FontSize = 13 };
            priceLabel.SetBinding(Label.TextProperty, new Binding("InfoWindow.Price"));
            priceLabel.TextColor = secondaryTextColor;
            iwPricing.Children.Add(priceLabel);
            iwContent.Children.Add(iwPricing);

            details.Children.Add(iwContent);
            infoContent.Children.Add(details);

            // Info window toolbar
            var toolbar = new StackLayout
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 16, 0, 0),
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 40
            };

            var closeButton = new View.ImageButton
            {
                Icon = ImageSource.FromFile("ic_close_grey600_24dp.png"),
                IconHeight = 24,
                IconWidth = 24
            };
            closeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsIWCloseable"));
            closeButton.Padding = new Thickness(8);
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CloseIWCommand"));
            closeButton.GestureRecognizers.Add(closeTap);
            toolbar.Children.Add(closeButton);

            var nextStepButton = new View.ImageButton
            {
                Icon = ImageSource.FromFile("ic_chevron_right.png"),
                IconHeight = 24,
                IconWidth = 24
            };
            nextStepButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasRouteStep"));
            nextStepButton.Padding = new Thickness(8, 20, 8, 20);
            var nextStepTap = new TapGestureRecognizer();
            nextStepTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NextStepCommand"));
            nextStepButton.GestureRecognizers.Add(nextStepTap);
            toolbar.Children.Add(nextStepButton);

            var bookmarkButton = new View.ImageButton
            {
                Checkable = true,
                Icon = ImageSource.FromFile("ic_bookmark_border_grey600_24dp.png"),
                IconChecked = ImageSource.FromFile("ic_bookmark_border_cyan800_24dp.png"),
                IconWidth = 24,
                IconHeight = 24
            };
            bookmarkButton.SetBinding(View.ImageButton.IsCheckedProperty, new Binding("InfoWindow.IsBookmarked", BindingMode.TwoWay));
            bookmarkButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoWindow.HasBookmarkMode"));
            bookmarkButton.Padding = new Thickness(8);
            toolbar.Children.Add(bookmarkButton);

            infoContent.Children.Add(toolbar);
            infoWindowLayout.Children.Add(infoContent);
            infoWindow.Children.Add(infoWindowLayout);
            rootLayout.Children.Add(infoWindow);

            // Loading indicator
            loadingLabel = new StackLayout();
            loadingLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMapLoading"));
            RelativeLayout.SetXConstraint(loadingLabel, Constraint.RelativeToParent(parent => parent.Width * 0.5 - 12));
            RelativeLayout.SetYConstraint(loadingLabel, Constraint.Constant(14));
            RelativeLayout.SetWidthConstraint(loadingLabel, Constraint.Constant(24));
            RelativeLayout.SetHeightConstraint(loadingLabel, Constraint.Constant(24));
            loadingLabel.Children.Add(new ActivityIndicator
            {
                Color = Color.White,
                IsRunning = true,
                HeightRequest = 24,
                WidthRequest = 24
            });
            rootLayout.Children.Add(loadingLabel);

            // Map title
            mapTitle = new Frame { BackgroundColor = Color.FromHex("#80000000") };
            mapTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("MapTitle", converter: emptyString));
            mapTitle.Padding = new Thickness(0);
            RelativeLayout.SetXConstraint(mapTitle, Constraint.Constant(26));
            RelativeLayout.SetYConstraint(mapTitle, Constraint.Constant(10));
            var mapTitleTap = new TapGestureRecognizer();
            mapTitleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("MapTitleCommand"));
            mapTitle.GestureRecognizers.Add(mapTitleTap);
            var mapTitleLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 32,
                Margin = new Thickness(36, 0, 16, 0)
            };
            mapTitleLabel.SetBinding(Label.TextProperty, new Binding("MapTitle"));
            mapTitleLabel.TextColor = Color.White;
            mapTitleLabel.VerticalTextAlignment = TextAlignment.Center;
            mapTitle.Content = mapTitleLabel;
            rootLayout.Children.Add(mapTitle);

            // Drawer button
            toggleDrawer = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 20,
                HasShadow = true,
                Padding = new Thickness(8)
            };
            RelativeLayout.SetXConstraint(toggleDrawer, Constraint.Constant(6));
            RelativeLayout.SetYConstraint(toggleDrawer, Constraint.Constant(6));
            var drawerButton = new View.ImageButton();
            drawerButton.Clicked += ToggleDrawer;
            drawerButton.Icon = ImageSource.FromFile("ic_menu_grey600_24dp.png");
            drawerButton.IconWidth = 24;
            drawerButton.IconHeight = 24;
            toggleDrawer.Content = drawerButton;
            rootLayout.Children.Add(toggleDrawer);

            // Bookmarks filter button
            toggleBookmarks = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 20,
                HasShadow = true
            };
            toggleBookmarks.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMapBookmarksVisible"));
            toggleBookmarks.Padding = new Thickness(8);
            RelativeLayout.SetXConstraint(toggleBookmarks, Constraint.RelativeToParent(parent => parent.Width - 46));
            RelativeLayout.SetYConstraint(toggleBookmarks, Constraint.Constant(6));
            var bookmarksButton = new View.ImageButton();
            bookmarksButton.Clicked += ToggleBookmarks;
            bookmarksButton.SetBinding(View.ImageButton.IsCheckedProperty, new Binding("IsBookmarksOnly"));
            bookmarksButton.Icon = ImageSource.FromFile("ic_bookmark_border_grey600_24dp.png");
            bookmarksButton.IconChecked = ImageSource.FromFile("ic_bookmark_border_cyan800_24dp.png");
            bookmarksButton.IconWidth = 24;
            bookmarksButton.IconHeight = 24;
            toggleBookmarks.Content = bookmarksButton;
            rootLayout.Children.Add(toggleBookmarks);

            // My location button
            showLocation = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 20,
                HasShadow = true,
                Padding = new Thickness(8)
            };
            RelativeLayout.SetXConstraint(showLocation, Constraint.RelativeToParent(parent => parent.Width - 46));
            RelativeLayout.SetYConstraint(showLocation, Constraint.Constant(58));
            var locationButton = new View.ImageButton();
            locationButton.Clicked += ShowLocation;
            locationButton.Icon = ImageSource.FromFile("ic_my_location_grey600_24dp.png");
            locationButton.IconChecked = ImageSource.FromFile("ic_my_location_grey600_24dp.png");
            locationButton.IconWidth = 24;
            locationButton.IconHeight = 24;
            showLocation.Content = locationButton;
            rootLayout.Children.Add(showLocation);

            // Status bar
            statusBar = new BoxView
            {
                BackgroundColor = Color.FromHex("#40000000"),
                IsVisible = false
            };
            RelativeLayout.SetWidthConstraint(statusBar, Constraint.RelativeToParent(parent => parent.Width));
            rootLayout.Children.Add(statusBar);

            // View switch button
            superButton = new Frame
            {
                BackgroundColor = AppResources.APP_COLOR_PRIMARY,
                BorderColor = AppResources.APP_COLOR_PRIMARY,
                CornerRadius = 28,
                HasShadow = true,
                Padding = new Thickness(16)
            };
            RelativeLayout.SetXConstraint(superButton, Constraint.RelativeToParent(parent => parent.Width - 72));
            RelativeLayout.SetYConstraint(superButton, Constraint.RelativeToParent(parent => parent.Height - 72));
            var superButtonTap = new TapGestureRecognizer();
            superButtonTap.Tapped += ToggleView;
            superButton.GestureRecognizers.Add(superButtonTap);
            superButton.IsVisible = Device.RuntimePlatform == Device.Android;
            superButton.Content = new CachedImage
            {
                Aspect = Aspect.Fill,
                HeightRequest = 24,
                Source = ImageSource.FromFile("ic_windows_white_24dp.png"),
                WidthRequest = 24
            };
            rootLayout.Children.Add(superButton);

            Content = rootLayout;
        }
    }
}
