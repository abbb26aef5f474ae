/*
 * Builds the detail page's view tree in code, unless the Xamarin.Forms resource loader or a
 * registered XAML file provider can supply the markup, in which case __InitComponentRuntime runs
 * instead. On the code path the method creates the named views, registers them in the page's name
 * scope and stores each in a matching field, then configures and nests them. The page stacks a
 * header photo and dark overlay, a full-size scroll view whose RelativeLayout holds the gallery
 * badge, title and a vertical details stack, and then the floating scroll button, toolbar
 * background and shadow, bookmark and back buttons and status bar drawn over it. Two local helpers
 * build the repeated icon-and-label rows and append them to the details stack as they are called,
 * so the call order fixes the row order on screen. Content comes from bindings against the page's
 * BindingContext, while scroll, tap, click and property-change events go to handlers on the page.
 */
using System.Reflection;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace TravelGuideApp
{	
	public partial class DetailPage : ContentPage
	{	
		
		/// <summary>
		/// Checks two sources of XAML content before building in code; if either reports content,
		/// it calls __InitComponentRuntime and returns, and none of the views below are created.
		/// </summary>
		private void InitializeComponent ()
		{
			// The query names this page by its assembly name, the resource path of its markup and
			// this instance, and CanProvideContentFor is asked about exactly that.
			var resourceLoader = new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery
			{
				AssemblyName = typeof(global::TravelGuideApp.DetailPage).GetTypeInfo().Assembly.GetName (),
				ResourcePath = "DetailPage.xaml",
				Instance = this
			};
			if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor (resourceLoader)) {
				__InitComponentRuntime ();
				return;
			}
			// The null-conditional Invoke treats an unset provider as no content; only a non-null
			// result from a set provider takes the runtime path.
			if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider?.Invoke(GetType()) != null) {
				__InitComponentRuntime ();
				return;
			}

			// Colours shared by the row helpers: accentColor for tappable text and the photo
			// placeholder, secondaryTextColor for informational text.
			var accentColor = Color.FromRgba (0, 131, 143, 255);
			var secondaryTextColor = Color.FromRgba (117, 117, 117, 255);

			// Views are created before any is configured so they can be registered and put in
			// fields first; contentHolder and pageLayout are declared as Layout<View> but are
			// RelativeLayouts, which is why RelativeLayout constraints act on their children.
			var image = new CachedImage ();
			var scrollView = new ScrollView ();
			Layout<Xamarin.Forms.View> contentHolder = new RelativeLayout ();
			var slideName = new Label ();
			var showOnMapButton = new StackLayout ();
			var showRouteButton = new StackLayout ();
			var additionalInfoTopMargin = new BoxView ();
			var date = new StackLayout ();
			var time = new StackLayout ();
			var dateAlt = new StackLayout ();
			var timeAlt = new StackLayout ();
			var price = new StackLayout ();
			var additionalInfoBottomMargin = new BoxView ();
			var phone = new StackLayout ();
			var website = new StackLayout ();
			var tickets = new StackLayout ();
			var description = new global::TravelGuideApp.View.DescriptionView ();
			var readMoreButton = new StackLayout ();
			var relatedShadow = new CachedImage ();
			var relatedTitle = new StackLayout ();
			var relatedList = new global::TravelGuideApp.View.CollectionLayout ();
			var relatedDivider = new BoxView ();
			var spacer = new BoxView ();
			var scrollButton = new Frame ();
			var toolbarBackground = new BoxView ();
			var toolbarShadow = new CachedImage ();
			var bookmarkButton = new global::TravelGuideApp.View.ImageButton ();
			var backButton = new global::TravelGuideApp.View.ImageButton ();
			var statusBar = new BoxView ();
			Layout<Xamarin.Forms.View> pageLayout = new RelativeLayout ();
			var detailsStack = new StackLayout ();

			// Reuses a name scope already set on the page or creates one, then attaches it, so
			// FindByName on this page resolves to the views registered below.
			var nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope (this) ?? new global::Xamarin.Forms.Internals.NameScope ();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope (this, nameScope);

			// Registers a view under its name and copies the name into StyleId only when StyleId
			// is still null; an existing StyleId is kept.
			void RegisterElement (string name, Element element)
			{
				nameScope.RegisterName (name, element);
				if (element.StyleId == null)
					element.StyleId = name;
			}

			// The page itself is registered as root, so the name scope entry and the root field
			// both point at this instance.
			RegisterElement ("root", this);
			RegisterElement ("image", image);
			RegisterElement ("scrollView", scrollView);
			RegisterElement ("contentHolder", contentHolder);
			RegisterElement ("slideName", slideName);
			RegisterElement ("showOnMapButton", showOnMapButton);
			RegisterElement ("showRouteButton", showRouteButton);
			RegisterElement ("additionalInfoTopMargin", additionalInfoTopMargin);
			RegisterElement ("date", date);
			RegisterElement ("time", time);
			RegisterElement ("dateAlt", dateAlt);
			RegisterElement ("timeAlt", timeAlt);
			RegisterElement ("price", price);
			RegisterElement ("additionalInfoBottomMargin", additionalInfoBottomMargin);
			RegisterElement ("phone", phone);
			RegisterElement ("website", website);
			RegisterElement ("tickets", tickets);
			RegisterElement ("description", description);
			RegisterElement ("readMoreButton", readMoreButton);
			RegisterElement ("relatedShadow", relatedShadow);
			RegisterElement ("relatedTitle", relatedTitle);
			RegisterElement ("relatedList", relatedList);
			RegisterElement ("relatedDivider", relatedDivider);
			RegisterElement ("spacer", spacer);
			RegisterElement ("scrollButton", scrollButton);
			RegisterElement ("toolbarBackground", toolbarBackground);
			RegisterElement ("toolbarShadow", toolbarShadow);
			RegisterElement ("bookmarkButton", bookmarkButton);
			RegisterElement ("backButton", backButton);
			RegisterElement ("statusBar", statusBar);

			// These assignments mirror the registrations one for one; detailsStack and views
			// created inside the helpers are reachable neither by name nor by field.
			this.root = this;
			this.image = image;
			this.scrollView = scrollView;
			this.contentHolder = contentHolder;
			this.slideName = slideName;
			this.showOnMapButton = showOnMapButton;
			this.showRouteButton = showRouteButton;
			this.additionalInfoTopMargin = additionalInfoTopMargin;
			this.date = date;
			this.time = time;
			this.dateAlt = dateAlt;
			this.timeAlt = timeAlt;
			this.price = price;
			this.additionalInfoBottomMargin = additionalInfoBottomMargin;
			this.phone = phone;
			this.website = website;
			this.tickets = tickets;
			this.description = description;
			this.readMoreButton = readMoreButton;
			this.relatedShadow = relatedShadow;
			this.relatedTitle = relatedTitle;
			this.relatedList = relatedList;
			this.relatedDivider = relatedDivider;
			this.spacer = spacer;
			this.scrollButton = scrollButton;
			this.toolbarBackground = toolbarBackground;
			this.toolbarShadow = toolbarShadow;
			this.bookmarkButton = bookmarkButton;
			this.backButton = backButton;
			this.statusBar = statusBar;

			// The resource indexer needs the key emptyString to exist and the cast needs it to be
			// an IValueConverter, so Application.Current and that resource must be in place before
			// this page is built.
			var emptyStringConverter = (IValueConverter)Application.Current.Resources ["emptyString"];

			// Horizontal row with an icon and a label that runs a bound command when tapped.
			Label BuildLinkRow (StackLayout row, Binding visibility, string commandPath, string parameterPath, string icon, string textPath)
			{
				// Visibility is passed in rather than built here because the map and tickets rows
				// bind a boolean directly while the route, phone and website rows bind text
				// through emptyStringConverter.
				row.BackgroundColor = Color.White;
				row.SetBinding (VisualElement.IsVisibleProperty, visibility);
				row.Orientation = StackOrientation.Horizontal;
				row.Padding = new Thickness (16, 10, 16, 10);
				row.PropertyChanged += ViewPropertyChanged;
				row.Spacing = 0;
				var rowTap = new TapGestureRecognizer ();
				// The command path is bound against the row's inherited BindingContext; a null
				// parameterPath leaves CommandParameter unset, as for the map and route rows.
				rowTap.SetBinding (TapGestureRecognizer.CommandProperty, commandPath);
				if (parameterPath != null)
					rowTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, parameterPath);
				row.GestureRecognizers.Add (rowTap);
				var rowIcon = new CachedImage {
					WidthRequest = 24,
					HeightRequest = 24,
					Margin = new Thickness (0, 0, 14, 0),
					VerticalOptions = LayoutOptions.Center,
					Source = icon,
				};
				row.Children.Add (rowIcon);
				var rowLabel = new Label { FontSize = 14 };
				rowLabel.SetBinding (Label.TextProperty, textPath);
				rowLabel.TextColor = accentColor;
				rowLabel.VerticalOptions = LayoutOptions.Center;
				row.Children.Add (rowLabel);
				// Appending here means call order is on-screen order; the label is returned so a
				// caller can adjust it, as the website row does.
				detailsStack.Children.Add (row);
				return rowLabel;
			}

			// Horizontal row with a grey icon and a grey label, hidden when the bound text is empty.
			void BuildInfoRow (StackLayout row, string path, string icon)
			{
				row.BackgroundColor = Color.White;
				// Visibility and text bind to the same path, the visibility through
				// emptyStringConverter, so one property on the context drives both.
				row.SetBinding (VisualElement.IsVisibleProperty, new Binding (path, converter: emptyStringConverter));
				row.Orientation = StackOrientation.Horizontal;
				row.Padding = new Thickness (16, 4, 16, 4);
				row.PropertyChanged += ViewPropertyChanged;
				row.Spacing = 0;
				// Info rows use Start alignment for the icon and 4-unit vertical padding instead
				// of the link rows' Center and 10, so when a label wraps and the row grows the
				// icon stays at the top.
				var rowIcon = new CachedImage {
					WidthRequest = 24,
					HeightRequest = 24,
					Margin = new Thickness (0, 0, 14, 0),
					VerticalOptions = LayoutOptions.Start,
					Source = icon,
				};
				row.Children.Add (rowIcon);
				var rowLabel = new Label { FontSize = 14 };
				rowLabel.SetBinding (Label.TextProperty, path);
				rowLabel.TextColor = secondaryTextColor;
				rowLabel.VerticalOptions = LayoutOptions.Center;
				row.Children.Add (rowLabel);
				detailsStack.Children.Add (row);
			}

			this.BackgroundColor = AppResources.APP_COLOR_PRIMARY_DARK;
			pageLayout.VerticalOptions = LayoutOptions.FillAndExpand;
			pageLayout.BackgroundColor = Color.White;

			image.Aspect = Aspect.AspectFill;
			image.BackgroundColor = accentColor;
			// The header height is shared with the overlay and topMarginViewContainer, so the
			// photo and the scrolled content line up.
			RelativeLayout.SetHeightConstraint (image, Constraint.Constant (HEADER_HEIGHT));
			// Width follows the parent's width whenever pageLayout lays out its children.
			RelativeLayout.SetWidthConstraint (image, Constraint.RelativeToParent (parent => parent.Width));
			image.SetBinding (CachedImage.SourceProperty, "Slide.Image");
			// Added first, so every later child of pageLayout is drawn above the photo.
			pageLayout.Children.Add (image);

			// Alpha 128 of 255 gives a half-transparent black layer over the photo, behind the
			// white title drawn later by the scroll view.
			var imageOverlay = new BoxView { BackgroundColor = Color.FromRgba (0, 0, 0, 128) };
			RelativeLayout.SetHeightConstraint (imageOverlay, Constraint.Constant (HEADER_HEIGHT));
			RelativeLayout.SetWidthConstraint (imageOverlay, Constraint.RelativeToParent (parent => parent.Width));
			pageLayout.Children.Add (imageOverlay);

			// The scroll view fills pageLayout and starts its content with a transparent
			// header-height spacer, so the photo behind shows through until content scrolls over
			// it; each scroll change is passed to Scrolled.
			scrollView.Scrolled += Scrolled;
			RelativeLayout.SetHeightConstraint (scrollView, Constraint.RelativeToParent (parent => parent.Height));
			RelativeLayout.SetWidthConstraint (scrollView, Constraint.RelativeToParent (parent => parent.Width));

			var galleryButton = new StackLayout ();
			galleryButton.SetBinding (VisualElement.IsVisibleProperty, "Slide.HasGallery");
			galleryButton.Opacity = 0.8;
			galleryButton.Orientation = StackOrientation.Horizontal;
			// X sits 32 units left of the centre line, e.g. on a 360-wide parent X = 360 * 0.5 -
			// 32 = 148; Y is fixed at 100 within the header.
			RelativeLayout.SetXConstraint (galleryButton, Constraint.RelativeToParent (parent => parent.Width * 0.5 - 32));
			RelativeLayout.SetYConstraint (galleryButton, Constraint.Constant (100));
			galleryButton.Spacing = 0;
			var galleryPlusLabel = new Label {
				Text = "+",
				TextColor = Color.White,
				TranslationY = 2,
				FontSize = 20,
				Margin = new Thickness (0, 0, 4, 0),
				VerticalOptions = LayoutOptions.Center,
				FontFamily = new OnPlatform<string> {
					Android = "Fonts/Oswald-Regular.ttf#Oswald-Regular",
					iOS = "Oswald-Regular",
				},
			};
			galleryButton.Children.Add (galleryPlusLabel);
			var galleryCountLabel = new Label ();
			galleryCountLabel.SetBinding (Label.TextProperty, "Slide.GalleryCount");
			galleryCountLabel.TextColor = Color.White;
			galleryCountLabel.FontSize = 24;
			galleryCountLabel.VerticalOptions = LayoutOptions.Center;
			// OnPlatform picks the font per platform: Android takes the asset path with the font
			// name after '#', iOS the font's name.
			galleryCountLabel.FontFamily = new OnPlatform<string> {
				Android = "Fonts/Oswald-Regular.ttf#Oswald-Regular",
				iOS = "Oswald-Regular",
			};
			galleryButton.Children.Add (galleryCountLabel);
			var galleryIcon = new CachedImage {
				Aspect = Aspect.AspectFill,
				HeightRequest = 24,
				Margin = new Thickness (8, 0, 0, 0),
				Source = "ic_image_white_24dp.png",
				TranslationY = 1,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 24,
			};
			galleryButton.Children.Add (galleryIcon);
			contentHolder.Children.Add (galleryButton);

			// The label is 220 high at Y 10 with bottom-aligned text, so a title of any line count
			// ends at Y 230, inside the header; property changes go to TitlePropertyChanged.
			slideName.SetBinding (Label.TextProperty, "Slide.TitleUppercased");
			slideName.PropertyChanged += TitlePropertyChanged;
			RelativeLayout.SetHeightConstraint (slideName, Constraint.Constant (220));
			RelativeLayout.SetWidthConstraint (slideName, Constraint.RelativeToParent (parent => parent.Width - 32));
			RelativeLayout.SetXConstraint (slideName, Constraint.Constant (16));
			RelativeLayout.SetYConstraint (slideName, Constraint.Constant (10));
			slideName.TextColor = Color.White;
			slideName.FontSize = 24;
			slideName.VerticalTextAlignment = TextAlignment.End;
			slideName.FontFamily = new OnPlatform<string> {
				Android = "Fonts/Oswald-Medium.ttf#Oswald-Medium",
				iOS = "Oswald-Medium",
			};
			contentHolder.Children.Add (slideName);

			// Only width is constrained, so the stack's height comes from measuring its children.
			RelativeLayout.SetWidthConstraint (detailsStack, Constraint.RelativeToParent (parent => parent.Width));
			detailsStack.Spacing = 0;

			// Header-height spacer that pushes the details below the photo and turns taps on the
			// visible photo area into ShowGallery calls.
			var topMarginViewContainer = new BoxView { HeightRequest = HEADER_HEIGHT };
			var tapGestureRecognizer = new TapGestureRecognizer ();
			tapGestureRecognizer.Tapped += ShowGallery;
			topMarginViewContainer.GestureRecognizers.Add (tapGestureRecognizer);
			detailsStack.Children.Add (topMarginViewContainer);

			// The route row uses Slide.RouteName both for its converted visibility and as its
			// label text.
			BuildLinkRow (showOnMapButton, new Binding ("Slide.HasLocation"), "ShowOnMapCommand", null, "ic_place_cyan800_24dp.png", "LabelShowOnMap");
			BuildLinkRow (showRouteButton, new Binding ("Slide.RouteName", converter: emptyStringConverter), "ShowRouteCommand", null, "ic_explore_cyan800_24dp.png", "Slide.RouteName");

			// Six-unit white strips frame the date, time and price rows; they have no visibility
			// binding, so they stay even when all those rows are hidden.
			additionalInfoTopMargin.BackgroundColor = Color.White;
			additionalInfoTopMargin.HeightRequest = 6;
			detailsStack.Children.Add (additionalInfoTopMargin);

			BuildInfoRow (date, "Slide.Date", "ic_event_note_grey600_24dp.png");
			BuildInfoRow (time, "Slide.Time", "ic_access_time_grey600_24dp.png");
			BuildInfoRow (dateAlt, "Slide.DateAlt", "ic_event_note_grey600_24dp.png");
			BuildInfoRow (timeAlt, "Slide.TimeAlt", "ic_access_time_grey600_24dp.png");
			BuildInfoRow (price, "Slide.Price", "ic_coin_grey600_24dp.png");

			additionalInfoBottomMargin.BackgroundColor = Color.White;
			additionalInfoBottomMargin.HeightRequest = 6;
			detailsStack.Children.Add (additionalInfoBottomMargin);

			// The phone, website and tickets rows share UriCommand and differ in the parameter:
			// the phone row passes Slide.PhoneUri while showing Slide.Phone, the website row
			// passes the text it shows, the tickets row passes Slide.TicketsUri.
			BuildLinkRow (phone, new Binding ("Slide.Phone", converter: emptyStringConverter), "UriCommand", "Slide.PhoneUri", "ic_local_phone_cyan800_24dp.png", "Slide.Phone");
			var websiteLabel = BuildLinkRow (website, new Binding ("Slide.Website", converter: emptyStringConverter), "UriCommand", "Slide.Website", "ic_open_in_new_cyan800_24dp.png", "Slide.Website");
			// NoWrap keeps a long web address on one line instead of wrapping it.
			websiteLabel.LineBreakMode = LineBreakMode.NoWrap;
			BuildLinkRow (tickets, new Binding ("Slide.HasTickets"), "UriCommand", "Slide.TicketsUri", "ic_real_ticket_cyan800_24dp.png", "Slide.LabelReservation");

			description.BackgroundColor = Color.White;
			// Collapsed state comes only through the IsDescriptionCollapsed binding; the read-more
			// row below runs ToggleDescriptionCommand.
			description.SetBinding (global::TravelGuideApp.View.DescriptionView.CollapsedProperty, "IsDescriptionCollapsed");
			description.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Slide.Description", converter: emptyStringConverter));
			description.Padding = new Thickness (16, 10, 16, 10);
			description.PropertyChanged += ViewPropertyChanged;
			// Spacing goes through StackLayout.SpacingProperty; the D suffix makes the literal a
			// double, the property's type.
			description.SetValue (StackLayout.SpacingProperty, 8D);
			description.SetBinding (global::TravelGuideApp.View.DescriptionView.TextProperty, "Slide.Description");
			detailsStack.Children.Add (description);

			readMoreButton.BackgroundColor = Color.White;
			// Set visible with no binding, so the read-more row shows independently of the
			// description's visibility.
			readMoreButton.IsVisible = true;
			readMoreButton.Padding = new Thickness (16, 10, 16, 10);
			var readMoreTap = new TapGestureRecognizer ();
			readMoreTap.SetBinding (TapGestureRecognizer.CommandProperty, "ToggleDescriptionCommand");
			readMoreButton.GestureRecognizers.Add (readMoreTap);
			var readMoreLabel = new Label {
				BackgroundColor = Color.White,
				FontSize = 14,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			readMoreLabel.SetBinding (Label.TextProperty, "LabelReadMore");
			readMoreLabel.TextColor = accentColor;
			readMoreButton.Children.Add (readMoreLabel);
			detailsStack.Children.Add (readMoreButton);

			relatedShadow.Aspect = Aspect.Fill;
			relatedShadow.BackgroundColor = Color.White;
			// The shadow, title and list all bind visibility to HasRelated, so the related section
			// shows or hides as a whole.
			relatedShadow.SetBinding (VisualElement.IsVisibleProperty, "HasRelated");
			relatedShadow.Source = "ic_shadow_bottom.png";
			relatedShadow.HeightRequest = 4;
			detailsStack.Children.Add (relatedShadow);

			relatedTitle.BackgroundColor = Color.White;
			relatedTitle.SetBinding (VisualElement.IsVisibleProperty, "HasRelated");
			relatedTitle.Padding = new Thickness (16, 10, 16, 10);
			var relatedTitleLabel = new Label {
				FontSize = 14,
				LineBreakMode = LineBreakMode.TailTruncation,
			};
			relatedTitleLabel.SetBinding (Label.TextProperty, "Slide.RelatedTitle");
			relatedTitleLabel.TextColor = secondaryTextColor;
			relatedTitle.Children.Add (relatedTitleLabel);
			detailsStack.Children.Add (relatedTitle);

			relatedList.BackgroundColor = Color.White;
			relatedList.SetBinding (global::TravelGuideApp.View.CollectionLayout.CommandProperty, "RelatedCommand");
			relatedList.SetBinding (VisualElement.IsVisibleProperty, "HasRelated");
			relatedList.SetBinding (global::TravelGuideApp.View.CollectionLayout.ItemsProperty, "Related");
			relatedList.Padding = new Thickness (0, 0, 0, 8);
			relatedList.PropertyChanged += ViewPropertyChanged;
			relatedList.SetValue (StackLayout.SpacingProperty, 0D);
			// Related items come from relatedTemplateLoader.LoadDataTemplate; before the template
			// is set on relatedList, the loader's parentValues is filled with the template and the
			// containers from relatedList out to the page, and its root with the page.
			var relatedTemplateLoader = new RelatedItemTemplate ();
			var relatedTemplate = new DataTemplate (relatedTemplateLoader.LoadDataTemplate);
			relatedTemplateLoader.parentValues = new object[] { relatedTemplate, relatedList, detailsStack, contentHolder, scrollView, pageLayout, this };
			relatedTemplateLoader.root = this;
			relatedList.SetValue (global::TravelGuideApp.View.CollectionLayout.ItemTemplateProperty, relatedTemplate);
			detailsStack.Children.Add (relatedList);

			// One-unit light grey line closing the related section; it has no visibility binding.
			relatedDivider.BackgroundColor = Color.FromRgba (224, 224, 224, 255);
			relatedDivider.HeightRequest = 1;
			detailsStack.Children.Add (relatedDivider);

			detailsStack.Children.Add (spacer);

			// detailsStack is added after the gallery badge and title, so it is drawn over them,
			// and contentHolder then becomes the scroll view's content.
			contentHolder.Children.Add (detailsStack);
			scrollView.Content = contentHolder;
			pageLayout.Children.Add (scrollView);

			scrollButton.BackgroundColor = Color.White;
			scrollButton.BorderColor = Color.FromRgba (222, 222, 222, 255);
			scrollButton.CornerRadius = 20F;
			scrollButton.HasShadow = true;
			// Starts at opacity 0 and nothing here raises it; taps run ScrollToTop.
			scrollButton.Opacity = 0;
			scrollButton.Padding = new Thickness (8);
			// Pinned 56 units from the right and bottom: 24 icon + 2 * 8 padding = 40 wide,
			// leaving a 16-unit margin.
			RelativeLayout.SetXConstraint (scrollButton, Constraint.RelativeToParent (parent => parent.Width - 56));
			RelativeLayout.SetYConstraint (scrollButton, Constraint.RelativeToParent (parent => parent.Height - 56));
			var scrollTap = new TapGestureRecognizer ();
			scrollTap.Tapped += ScrollToTop;
			scrollButton.GestureRecognizers.Add (scrollTap);
			var scrollButtonIcon = new CachedImage {
				Aspect = Aspect.Fill,
				HeightRequest = 24,
				Source = "ic_keyboard_arrow_up_grey600_24dp.png",
				WidthRequest = 24,
			};
			scrollButton.Content = scrollButtonIcon;
			pageLayout.Children.Add (scrollButton);

			// The toolbar background, its shadow and the status bar start hidden and are added
			// after the scroll view, so when shown they draw over the content.
			toolbarBackground.BackgroundColor = AppResources.APP_COLOR_PRIMARY;
			toolbarBackground.IsVisible = false;
			toolbarBackground.HeightRequest = TOOLBAR_HEIGHT;
			RelativeLayout.SetWidthConstraint (toolbarBackground, Constraint.RelativeToParent (parent => parent.Width));
			pageLayout.Children.Add (toolbarBackground);

			toolbarShadow.Aspect = Aspect.Fill;
			toolbarShadow.HeightRequest = 4;
			toolbarShadow.IsVisible = false;
			toolbarShadow.Source = "ic_shadow_bottom.png";
			// Y follows toolbarBackground's laid-out height, so the shadow sits right under it, at
			// TOOLBAR_HEIGHT once laid out.
			RelativeLayout.SetYConstraint (toolbarShadow, Constraint.RelativeToView (toolbarBackground, (parent, view) => view.Height));
			RelativeLayout.SetWidthConstraint (toolbarShadow, Constraint.RelativeToParent (parent => parent.Width));
			pageLayout.Children.Add (toolbarShadow);

			bookmarkButton.Checkable = true;
			// TwoWay so toggling the button writes Slide.IsBookmarked back as well as showing it;
			// Icon and IconChecked are the unchecked and checked images.
			bookmarkButton.SetBinding (global::TravelGuideApp.View.ImageButton.IsCheckedProperty, new Binding ("Slide.IsBookmarked", BindingMode.TwoWay));
			bookmarkButton.Icon = "ic_bookmark_outline_tr_24dp.png";
			bookmarkButton.IconChecked = "ic_bookmark_24dp.png";
			bookmarkButton.IconWidth = 24D;
			bookmarkButton.IconHeight = 24D;
			bookmarkButton.Padding = new Thickness (14);
			// 24 icon + 2 * 14 padding = 52, so X = width - 52 puts the button's right edge on the
			// parent's right edge.
			RelativeLayout.SetXConstraint (bookmarkButton, Constraint.RelativeToParent (parent => parent.Width - 52));
			pageLayout.Children.Add (bookmarkButton);

			// No position constraints, so the back button sits at the top-left corner; clicks go
			// to BackClicked.
			backButton.Clicked += BackClicked;
			backButton.Icon = "ic_action_arrow_back.png";
			backButton.IconWidth = 24D;
			backButton.IconHeight = 24D;
			backButton.Padding = new Thickness (14);
			pageLayout.Children.Add (backButton);

			// Alpha 64 gives a light dark tint; no size other than width is constrained here.
			statusBar.BackgroundColor = Color.FromRgba (0, 0, 0, 64);
			statusBar.IsVisible = false;
			RelativeLayout.SetWidthConstraint (statusBar, Constraint.RelativeToParent (parent => parent.Width));
			pageLayout.Children.Add (statusBar);

			// Content is assigned last, attaching the finished tree in one step.
			this.Content = pageLayout;
		}
	}
}
