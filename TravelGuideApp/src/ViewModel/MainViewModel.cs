/*
 * Serves as the single binding source for the main, menu, list, map, details and purchase pages.
 * LoadPlaces reads places, events and routes from Database, and UpdateGrid, BuildMenu and
 * UpdateMapPoints turn those lists into grid rows, menu entries and map features. The shared
 * fields contentType, IsBookmarksOnly and routeSteps decide what both the grid and the map show. A
 * non-null routeSteps means route mode: the map's point source then holds the route's steps, so
 * UpdateMapPoints does nothing until LeaveRoute clears the list. Paid features are checked through
 * NeedToPurchase, which reads a purchase time that RecordPurchase writes into preferences.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using GuidedToursApp.Data;
using GuidedToursApp.Utils;
using Newtonsoft.Json;
using Plugin.Connectivity;
using TravelGuideApp.Ads;
using TravelGuideApp.Data;
using TravelGuideApp.Map;
using TravelGuideApp.Model;
using TravelGuideApp.Utils;
using Xamarin.Forms;

namespace TravelGuideApp.ViewModel
{
    /// <summary>
    /// The one view model behind the main page, menu, list, map, details, gallery and purchase
    /// pages. Labels are read from VResources on each read, so a language change shows once it is
    /// raised again.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created on the first read of Instance; since the constructor starts LoadPlaces, that
        /// first read also starts a database load.
        /// </summary>
        private static MainViewModel instance;
        public static MainViewModel Instance { get { return instance ?? (instance = new MainViewModel()); } }

        /// <summary>
        /// Preference key whose stored value GetPurchaseTime reads and RecordPurchase writes; a
        /// missing value means nothing is purchased.
        /// </summary>
        public static readonly string PREF_PURCHASE_TIME = "purchase_time";

        /// <summary>
        /// Route mode and normal mode both write to SOURCE_POINTS, so showing a route replaces the
        /// content points on the map instead of adding to them.
        /// </summary>
        private static readonly string SOURCE_POINTS = "points";
        private static readonly string SOURCE_ROUTE = "route";

        private static readonly Color MENU_ITEM_SELECTED = Color.FromHex("#E0E0E0");

        /// <summary>
        /// Can be null when no platform implementation is registered; every use here goes through
        /// ?. and falls back to defaults.
        /// </summary>
        private readonly IPreferences preferences;

        /// <summary>
        /// The three lists start empty so labels, filters and lookups work before the first load
        /// finishes.
        /// </summary>
        private List<Place> places = new List<Place>();
        private List<Event> events = new List<Event>();
        private List<Route> routes = new List<Route>();
        /// <summary>
        /// Null means the map is not in route mode; a list, even an empty one, means it is.
        /// HasRouteStep and the properties derived from it read only this field.
        /// </summary>
        private List<RouteStep> routeSteps;
        /// <summary>
        /// Index into routeSteps of the step shown in the info window; the previous and next
        /// commands add or subtract 1 and leave range checks to ShowStep.
        /// </summary>
        private int routeStepIndex;
        /// <summary>
        /// Set after the first UpdateMapPoints that reaches the map, so the three layers are added
        /// only once.
        /// </summary>
        private bool mapLayersAdded;

        private ContentType contentType = ContentType.Place;

        public MainViewModel()
        {
            preferences = DependencyService.Get<IPreferences>();
            // A Russian device culture defaults to LANG_RU, and every other culture defaults to
            // LANG_EN.
            var defaultLang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ru" ? App.LANG_RU : App.LANG_EN;
            // A saved language preference wins over the default; without preferences the default
            // is used.
            App.Lang = preferences?.GetInt(App.PREF_LANG, defaultLang) ?? defaultLang;

            var bars = DependencyService.Get<IBarDimensions>();
            // Both heights are 0 when no IBarDimensions implementation is registered.
            StatusBarHeight = bars?.GetStatusBarHeightInDp() ?? 0;
            NavigationHeight = bars?.GetSoftButtonsBarHeightInDp() ?? 0;
            NotificationManager = DependencyService.Get<INotify>();

            MenuItems = new ObservableCollection<Model.MenuItem>();
            // LoadPlaces is async void, so the constructor returns before any data arrives and the
            // lists stay empty until it completes.
            LoadPlaces();
        }

        public INotify NotificationManager { get; private set; }
        public INavigation Navigation { get; set; }
        public int StatusBarHeight { get; private set; }
        public int NavigationHeight { get; private set; }

        /// <summary>
        /// Looked up again on every read; null when no map implementation exists, which every
        /// caller checks.
        /// </summary>
        IMapboxMethods MapMethods { get { return DependencyService.Get<IMapboxMethods>(); } }

        #region Labels

        public string LabelPageList { get { return VResources.Get("page_list"); } }
        public string LabelPageMap { get { return VResources.Get("page_map"); } }
        public string LabelShowOnMap { get { return VResources.Get("action_show_on_map"); } }
        /// <summary>
        /// The label flips with IsDescriptionCollapsed, and that property's setter raises this
        /// label's change.
        /// </summary>
        public string LabelReadMore { get { return VResources.Get(IsDescriptionCollapsed ? "placeholder_read_more" : "placeholder_read_less"); } }
        public string LabelPurchaseTitle { get { return VResources.Get("purchase_page_title"); } }
        public string LabelPurchaseFeatureRoutes { get { return VResources.Get("purchase_page_ft_routes"); } }
        /// <summary>
        /// Built from route titles rather than VResources: each route that is not free gives one
        /// line, and LoadPlaces raises it after each reload.
        /// </summary>
        public string LabelPurchaseFeatureRouteList { get { return string.Join("\n", routes.Where(r => !r.IsPaidFree).Select(r => r.Title)); } }
        public string LabelPurchaseFeatureScale { get { return VResources.Get("purchase_page_ft_scale"); } }
        public string LabelPurchaseFeatureOfflineMap { get { return VResources.Get("purchase_page_ft_offline"); } }
        public string LabelPurchaseUnlock { get { return VResources.Get("purchase_page_unlock"); } }
        public string LabelPurchaseCancel { get { return VResources.Get("purchase_page_cancel"); } }

        #endregion

        #region State

        private bool isBusy;
        public bool IsBusy { get { return isBusy; } set { SetField(ref isBusy, value); } }

        private bool isBGActivityRunning;
        public bool IsBGActivityRunning { get { return isBGActivityRunning; } set { SetField(ref isBGActivityRunning, value); } }

        private bool isMenuPresented;
        public bool IsMenuPresented { get { return isMenuPresented; } set { SetField(ref isMenuPresented, value); } }

        private int pageIndex = MainPage.PAGE_LIST;
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                // SetField returns false for an unchanged value, so setting the same page again
                // does not push the map points again.
                if (!SetField(ref pageIndex, value)) return;
                // Switching to the map page refreshes its points, for example after the bookmark
                // filter changed while the list was shown.
                if (value == MainPage.PAGE_MAP)
                    UpdateMapPoints();
            }
        }

        private bool isBookmarksOnly;
        public bool IsBookmarksOnly { get { return isBookmarksOnly; } set { SetField(ref isBookmarksOnly, value); } }

        private List<object> gridPlaces = new List<object>();
        /// <summary>
        /// UpdateGrid always assigns a new list, and SetField compares lists by reference, so every
        /// rebuild raises a change.
        /// </summary>
        public List<object> GridPlaces { get { return gridPlaces; } private set { SetField(ref gridPlaces, value); } }

        /// <summary>
        /// Derived from contentType, which has no notifying setter, so UpdateGrid raises this title
        /// by hand.
        /// </summary>
        public string GridTitle
        {
            get
            {
                if (contentType == ContentType.Event) return VResources.Get("action_show_all_events");
                if (contentType == ContentType.Route) return VResources.Get("action_show_all_routes");
                return VResources.Get("action_show_all_places");
            }
        }

        /// <summary>
        /// Set by the grid's selection; a non-null item opens it.
        /// </summary>
        private object gridItem;
        public object GridItem
        {
            get { return gridItem; }
            set
            {
                gridItem = value;
                // Raised even when the value is unchanged, and selecting an ISlide opens it every
                // time; a value that is not an ISlide, such as null, is only stored.
                OnPropertyChanged();
                if (value is ISlide slide)
                    OpenItem(slide);
            }
        }

        /// <summary>
        /// BuildMenu clears and refills this same collection, so the bound menu follows its changes
        /// without a new instance.
        /// </summary>
        public ObservableCollection<Model.MenuItem> MenuItems { get; private set; }

        private ISlide slide;
        public ISlide Slide { get { return slide; } private set { SetField(ref slide, value); } }

        private bool isDescriptionCollapsed = true;
        public bool IsDescriptionCollapsed
        {
            get { return isDescriptionCollapsed; }
            set { if (SetField(ref isDescriptionCollapsed, value)) OnPropertyChanged(nameof(LabelReadMore)); }
        }

        private List<IRelated> related = new List<IRelated>();
        public List<IRelated> Related
        {
            get { return related; }
            // HasRelated is raised on every assignment, even when SetField found the list
            // unchanged.
            private set { SetField(ref related, value); OnPropertyChanged(nameof(HasRelated)); }
        }
        public bool HasRelated { get { return Related != null && Related.Count > 0; } }

        private bool isGalleryExpanded;
        public bool IsGalleryExpanded
        {
            get { return isGalleryExpanded; }
            set { if (SetField(ref isGalleryExpanded, value)) OnPropertyChanged(nameof(GalleryAspect)); }
        }
        /// <summary>
        /// Expanded fills the frame and crops the image; collapsed fits the whole image inside it.
        /// </summary>
        public Aspect GalleryAspect { get { return IsGalleryExpanded ? Aspect.AspectFill : Aspect.AspectFit; } }

        private IInfoWindow infoWindow;
        public IInfoWindow InfoWindow { get { return infoWindow; } set { SetField(ref infoWindow, value); } }

        private bool isMapLoading;
        public bool IsMapLoading
        {
            get { return isMapLoading; }
            set { if (SetField(ref isMapLoading, value)) OnPropertyChanged(nameof(IsMapDisabled)); }
        }
        public bool IsMapDisabled { get { return IsMapLoading; } }

        private string mapTitle;
        public string MapTitle { get { return mapTitle; } private set { SetField(ref mapTitle, value); } }

        /// <summary>
        /// These four properties all derive from routeSteps, and RaiseRouteMode raises all of them
        /// whenever that field changes. In route mode a tap on empty map keeps the info window
        /// open, and the bookmark toggle is hidden.
        /// </summary>
        public bool HasRouteStep { get { return routeSteps != null; } }
        public bool HasNoRouteStep { get { return !HasRouteStep; } }
        public bool IsIWCloseable { get { return !HasRouteStep; } }
        public bool IsMapBookmarksVisible { get { return !HasRouteStep; } }

        private bool isLocationEnabled;
        public bool IsLocationEnabled { get { return isLocationEnabled; } private set { SetField(ref isLocationEnabled, value); } }

        /// <summary>
        /// True while no purchase time is stored; RecordPurchase raises this property after writing
        /// one.
        /// </summary>
        public bool NeedToPurchase { get { return GetPurchaseTime() == 0; } }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on its first read and then reused.
        /// </summary>
        private ICommand showOnMapCommand, showRouteCommand, uriCommand, toggleDescriptionCommand, relatedCommand,
            closeIWCommand, showInfoCommand, prevStepCommand, nextStepCommand, mapTitleCommand, purchaseCommand;

        public ICommand ShowOnMapCommand { get { return showOnMapCommand ?? (showOnMapCommand = new Command(ShowOnMap)); } }
        public ICommand ShowRouteCommand { get { return showRouteCommand ?? (showRouteCommand = new Command(ShowSlideRoute)); } }
        public ICommand UriCommand { get { return uriCommand ?? (uriCommand = new Command<string>(OpenUri)); } }
        public ICommand ToggleDescriptionCommand { get { return toggleDescriptionCommand ?? (toggleDescriptionCommand = new Command(() => IsDescriptionCollapsed = !IsDescriptionCollapsed)); } }
        public ICommand RelatedCommand { get { return relatedCommand ?? (relatedCommand = new Command<ISlide>(OpenItem)); } }
        public ICommand CloseIWCommand { get { return closeIWCommand ?? (closeIWCommand = new Command(() => InfoWindow = null)); } }
        public ICommand ShowInfoCommand { get { return showInfoCommand ?? (showInfoCommand = new Command(ShowInfo)); } }
        /// <summary>
        /// ShowStep ignores out-of-range indexes: at step 0, Prev asks for -1 and nothing happens,
        /// and at the last step Next does the same.
        /// </summary>
        public ICommand PrevStepCommand { get { return prevStepCommand ?? (prevStepCommand = new Command(() => ShowStep(routeStepIndex - 1))); } }
        public ICommand NextStepCommand { get { return nextStepCommand ?? (nextStepCommand = new Command(() => ShowStep(routeStepIndex + 1))); } }
        /// <summary>
        /// A tap on the map title leaves route mode.
        /// </summary>
        public ICommand MapTitleCommand { get { return mapTitleCommand ?? (mapTitleCommand = new Command(LeaveRoute)); } }
        public ICommand PurchaseCommand { get { return purchaseCommand ?? (purchaseCommand = new Command(Purchase)); } }

        #endregion

        #region Content

        /// <summary>
        /// Loads places, events and routes of the current language, then rebuilds the grid, the
        /// menu's route entries and the map points.
        /// </summary>
        public async void LoadPlaces()
        {
            // IsBusy stays true across the three queries and is cleared even when one of them
            // throws.
            IsBusy = true;
            try
            {
                // The queries run one after another; if GetEventsAsync throws, places is already
                // new while events and routes keep their previous lists.
                places = await Database.Instance.GetPlacesAsync();
                events = await Database.Instance.GetEventsAsync();
                routes = await Database.Instance.GetRoutesAsync();
                // Events are counted by distinct ID, so rows that share an event ID count once
                // toward their place.
                foreach (var place in places)
                    place.EventCount = events.Where(e => e.RelatedPlaceID == place.ID).DistinctBy(e => e.ID).Count();
            }
            catch (Exception e)
            {
                // Errors are only written to the console, and the rebuild below still runs with
                // whatever lists are present.
                Console.WriteLine(e.Message);
            }
            IsBusy = false;

            // Grid, menu, purchase route list and map are all rebuilt from the freshly loaded
            // lists.
            UpdateGrid();
            BuildMenu();
            OnPropertyChanged(nameof(LabelPurchaseFeatureRouteList));
            UpdateMapPoints();
        }

        /// <summary>
        /// Any content type other than Event or Route falls back to places.
        /// </summary>
        IEnumerable<ISlide> CurrentItems()
        {
            if (contentType == ContentType.Event) return events;
            if (contentType == ContentType.Route) return routes;
            return places;
        }

        /// <summary>
        /// Fills the grid with the current type's items, only the bookmarked ones while the filter
        /// is on; with none bookmarked it says so and turns the filter off.
        /// </summary>
        void UpdateGrid()
        {
            var items = CurrentItems();
            // When the filter is on and the current type has no bookmarks, the user is told and
            // the filter is turned off, so the grid shows every item instead of an empty list.
            if (IsBookmarksOnly && !items.Any(i => i.IsBookmarked))
            {
                NotificationManager?.Notify(VResources.Get("dialog_no_bookmarks"), null);
                IsBookmarksOnly = false;
            }
            // With the filter off, every item passes.
            GridPlaces = items.Where(i => !IsBookmarksOnly || i.IsBookmarked).Cast<object>().ToList();
            OnPropertyChanged(nameof(GridTitle));
        }

        public void ShowContentType(ContentType type)
        {
            contentType = type;
            UpdateGrid();
            UpdateMenuSelection();
            // In route mode the points wait for LeaveRoute, which brings them back.
            UpdateMapPoints();
            LeaveRoute();
            // Returning to the list page does not refresh the map, because the PageIndex setter
            // refreshes only when it moves to the map.
            PageIndex = MainPage.PAGE_LIST;
        }

        public void ToggleBookmarks()
        {
            // UpdateGrid may turn the filter back off when nothing is bookmarked, and
            // UpdateMapPoints then uses that corrected value.
            IsBookmarksOnly = !IsBookmarksOnly;
            UpdateGrid();
            UpdateMapPoints();
        }

        public void ToggleView()
        {
            // Moving to the map page refreshes the points through the PageIndex setter.
            PageIndex = PageIndex == MainPage.PAGE_LIST ? MainPage.PAGE_MAP : MainPage.PAGE_LIST;
        }

        /// <summary>
        /// Opens an item's details; a paid route while unpaid opens the purchase page instead.
        /// </summary>
        public async void OpenItem(ISlide item)
        {
            // Nothing opens until a page has set Navigation.
            if (item == null || Navigation == null) return;
            // Every open attempt counts toward the ad frequency, including one that is redirected
            // to the purchase page.
            App.ActionsDone++;

            if (item is Route && !item.IsPaidFree && NeedToPurchase)
            {
                await Navigation.PushModalAsync(new PurchasePage());
                return;
            }

            // ShowSlide is awaited before the push, so the details page opens with the item's info
            // already loaded.
            await ShowSlide(item);
            await Navigation.PushAsync(new DetailPage());

            // While unpaid, an ad follows every ACTIONS_TO_SHOW_ADS-th counted open; with a value
            // of N it follows the Nth, 2Nth and so on.
            if (NeedToPurchase && App.ActionsDone % AdProperties.ACTIONS_TO_SHOW_ADS == 0)
                await Navigation.PushModalAsync(new AdPage());
        }

        /// <summary>
        /// Makes an item the details' slide: description collapsed, its related items, its info
        /// loaded. A details page shown again after a related item's calls it for its own item.
        /// </summary>
        public async Task ShowSlide(ISlide item)
        {
            Slide = item;
            IsDescriptionCollapsed = true;
            IsGalleryExpanded = false;
            Related = GetRelated(item);
            // LoadInfo runs after Slide and Related are set, so the page can bind to them while
            // the item's info loads.
            await item.LoadInfo();
        }

        /// <summary>
        /// A place gives its events, deduplicated by ID; an event gives its venue; a route gives
        /// the places tied to it. Any other item gives an empty list, so HasRelated is false.
        /// </summary>
        List<IRelated> GetRelated(ISlide item)
        {
            if (item is Place place)
                return events.Where(e => e.RelatedPlaceID == place.ID).DistinctBy(e => e.ID).Cast<IRelated>().ToList();
            if (item is Event ev)
                return places.Where(p => p.ID == ev.RelatedPlaceID).Cast<IRelated>().ToList();
            if (item is Route route)
                return places.Where(p => p.RelatedRouteID == route.ID).Cast<IRelated>().ToList();
            return new List<IRelated>();
        }

        void OpenUri(string uri)
        {
            // Null or empty URIs are ignored.
            if (!string.IsNullOrEmpty(uri))
                Device.OpenUri(new Uri(uri));
        }

        #endregion

        #region Menu

        /// <summary>
        /// Rebuilt on each load, so the titles follow the current language and the route entries
        /// follow the loaded routes.
        /// </summary>
        void BuildMenu()
        {
            MenuItems.Clear();
            MenuItems.Add(new Model.MenuItem { Icon = "ic_place_grey600_24dp.png", Title = VResources.Get("action_show_all_places"), Command = MenuCommand.ShowContentType, CommandParameter = ContentType.Place });
            MenuItems.Add(new Model.MenuItem { Icon = "ic_event_note_grey600_24dp.png", Title = VResources.Get("action_show_all_events"), Command = MenuCommand.ShowContentType, CommandParameter = ContentType.Event });
            MenuItems.Add(new Model.MenuItem { Icon = "ic_explore_grey600_24dp.png", Title = VResources.Get("action_show_all_routes"), Command = MenuCommand.ShowContentType, CommandParameter = ContentType.Route });
            // A disabled grey header that groups the route entries below it; it carries no
            // command.
            MenuItems.Add(new Model.MenuItem { Title = VResources.Get("menu_group_routes"), Enabled = false, TextColor = Color.FromHex("#757575") });
            // One entry per route, in the order the routes were loaded, each carrying its Route as
            // the parameter.
            foreach (var route in routes)
                MenuItems.Add(new Model.MenuItem { Icon = "ic_directions_grey600_24dp.png", Title = route.Title, Command = MenuCommand.ShowRoute, CommandParameter = route });
            MenuItems.Add(new Model.MenuItem { Icon = "ic_update_grey600_24dp.png", Title = VResources.Get("action_update_events"), Command = MenuCommand.UpdateEvents });
            MenuItems.Add(new Model.MenuItem { Icon = "ic_file_download_grey600_24dp.png", Title = VResources.Get("action_download_map_offline"), Command = MenuCommand.DownloadOfflineMap });
            MenuItems.Add(new Model.MenuItem { Icon = "ic_language_grey600_24dp.png", Title = VResources.Get("action_language"), Command = MenuCommand.SwitchLanguage });
            MenuItems.Add(new Model.MenuItem { Icon = "ic_restore_grey600_24dp.png", Title = VResources.Get("action_restore_purchases"), Command = MenuCommand.RestorePurchases });
            MenuItems.Add(new Model.MenuItem { Icon = "ic_star_grey600_24dp.png", Title = VResources.Get("action_rate"), Command = MenuCommand.Rate });
            MenuItems.Add(new Model.MenuItem { Icon = "ic_feedback_grey600_24dp.png", Title = VResources.Get("action_feedback"), Command = MenuCommand.Feedback });
            // Reapplies the highlight, since the new entries start without a background colour.
            UpdateMenuSelection();
        }

        void UpdateMenuSelection()
        {
            // The && keeps CommandParameter from being cast unless the entry is a content-type
            // entry, so route entries and entries without a parameter are never cast; only the
            // entry for the current type is highlighted.
            foreach (var item in MenuItems)
                item.BackgroundColor = item.Command == MenuCommand.ShowContentType && (ContentType)item.CommandParameter == contentType
                    ? MENU_ITEM_SELECTED : Color.Transparent;
        }

        /// <summary>
        /// Runs a menu entry's command; returns false for anything that is not a menu entry, so
        /// the menu stays open.
        /// </summary>
        public bool MenuItemClick(object item)
        {
            var menuItem = item as Model.MenuItem;
            if (menuItem == null) return false;

            switch (menuItem.Command)
            {
                case MenuCommand.ShowContentType: ShowContentType((ContentType)menuItem.CommandParameter); break;
                case MenuCommand.ShowRoute: ShowRoute(menuItem.CommandParameter as Route); break;
                case MenuCommand.UpdateEvents: UpdateEvents(); break;
                case MenuCommand.DownloadOfflineMap: DownloadOfflineMap(); break;
                case MenuCommand.SwitchLanguage: SwitchLanguage(); break;
                case MenuCommand.RestorePurchases: RestorePurchases(); break;
                case MenuCommand.Rate: Rate(); break;
                case MenuCommand.Feedback: SendFeedback(); break;
            }
            // Any menu entry returns true, even one whose command matches no case.
            return true;
        }

        public void SwitchLanguage()
        {
            // Toggles between the two supported languages and stores the choice for the next
            // start.
            App.Lang = App.Lang == App.LANG_RU ? App.LANG_EN : App.LANG_RU;
            preferences?.SetInt(App.PREF_LANG, App.Lang);
            // An empty property name tells bindings that all properties changed, so every label
            // reads VResources again in the new language.
            OnPropertyChanged(string.Empty);
            // Reloads the content, because the lists are read per language.
            LoadPlaces();
        }

        public async void UpdateEvents()
        {
            // No request is made while offline; the user is only told.
            if (!CrossConnectivity.Current.IsConnected)
            {
                NotificationManager?.Notify(VResources.Get("dialog_no_connection"), null);
                return;
            }

            IsBGActivityRunning = true;
            var success = false;
            try
            {
                using (var client = new HttpClient())
                {
                    // The events JSON is downloaded and deserialized into Update, and
                    // UpdateContent then writes it on a background thread; success is
                    // UpdateContent's result.
                    var json = await client.GetStringAsync($"{AppResources.API_URL}events/{AppResources.APP_ID}");
                    var update = JsonConvert.DeserializeObject<Update>(json);
                    success = await Task.Run(() => Database.Instance.UpdateContent(update));
                }
            }
            catch (Exception e)
            {
                // A network, JSON or database failure all leave success false, which shows the
                // "unavailable" message.
                Console.WriteLine(e.Message);
            }
            IsBGActivityRunning = false;

            NotificationManager?.Notify(VResources.Get(success ? "dialog_events_updated" : "dialog_unavailable"), null);
            if (success)
                LoadPlaces();
        }

        public async void DownloadOfflineMap()
        {
            // An unpaid user gets the purchase page before any connectivity check.
            if (NeedToPurchase)
            {
                await Navigation.PushModalAsync(new PurchasePage());
                return;
            }
            if (!CrossConnectivity.Current.IsConnected)
            {
                NotificationManager?.Notify(VResources.Get("download_map_offline"), null);
                return;
            }
            // The download starts only after the user confirms; without an IMapDownload
            // implementation nothing happens.
            var ok = await Application.Current.MainPage.DisplayAlert(null, VResources.Get("dialog_map_download_ask"),
                VResources.Get("placeholder_ok"), VResources.Get("settings_cancel"));
            if (ok)
                DependencyService.Get<IMapDownload>()?.StartDownloadOfflineMap();
        }

        public void Rate()
        {
            // The store link is chosen by platform: the iOS URI on iOS, the Android URI everywhere
            // else.
            DependencyService.Get<IUtils>()?.RateApp(Device.RuntimePlatform == Device.iOS ? AppResources.APP_URI_IOS : AppResources.APP_URI_ANDROID);
        }

        public void SendFeedback()
        {
            Device.OpenUri(new Uri(AppResources.DEVELOPER_EMAIL));
        }

        #endregion

        #region Purchase

        /// <summary>
        /// The time the purchase was recorded, in Unix seconds; 0 when there is none.
        /// </summary>
        public long GetPurchaseTime()
        {
            // Returns 0 both when no preferences service exists and when no time is stored.
            return preferences?.GetLong(PREF_PURCHASE_TIME, 0) ?? 0;
        }

        void RecordPurchase()
        {
            // Stores the current App.TimeStamp value and raises NeedToPurchase so bound pages
            // update at once.
            preferences?.SetLong(PREF_PURCHASE_TIME, App.TimeStamp());
            OnPropertyChanged(nameof(NeedToPurchase));
        }

        async void Purchase()
        {
            // Only a successful purchase records the time and closes the modal purchase page; a
            // failed one leaves the page open.
            if (await InAppBilling.PurchaseItem(VResources.Get("purchase_product_id"), string.Empty))
            {
                RecordPurchase();
                await Navigation.PopModalAsync();
            }
        }

        public async void RestorePurchases()
        {
            // A restored purchase is recorded the same way as a new one, with the current time.
            if (await InAppBilling.WasItemPurchased(VResources.Get("purchase_product_id"), true))
                RecordPurchase();
        }

        #endregion

        #region Map

        /// <summary>
        /// The item gives the ID and type and the point gives location and icon; for an event the
        /// point is its venue, so the feature carries the event's ID at the place's position.
        /// </summary>
        CustomPointFeature ToFeature(BaseObject item, IMapPoint point)
        {
            return new CustomPointFeature { ID = item.ID, Type = item.GetContentType(), Lat = point.Lat, Lon = point.Lon, Icon = point.Icon };
        }

        /// <summary>
        /// Hands the map the current content's points that have a location; an event stands at its
        /// venue. In route mode the map shows the route's steps instead.
        /// </summary>
        void UpdateMapPoints()
        {
            var map = MapMethods;
            // Returns without a map, and in route mode, where SOURCE_POINTS holds route steps that
            // must stay.
            if (map == null || routeSteps != null) return;
            IsMapLoading = true;

            var features = new List<CustomPointFeature>();
            // Applies the same bookmark filter as the grid, so the map and the list show the same
            // items.
            foreach (var item in CurrentItems().Where(i => !IsBookmarksOnly || i.IsBookmarked).Distinct())
            {
                // Places without a location are left off the map.
                if (item is Place place && place.HasLocation)
                    features.Add(ToFeature(place, place));
                // An event is drawn only if its venue is found and has a location; routes match
                // neither case, so route content puts no points on the map.
                var venue = item is Event ev ? places.FirstOrDefault(p => p.ID == ev.RelatedPlaceID) : null;
                if (venue != null && venue.HasLocation)
                    features.Add(ToFeature((BaseObject)item, venue));
            }
            map.SetPointFeatureSource(features, SOURCE_POINTS, true);
            if (!mapLayersAdded)
            {
                // The names, sources and layer types are paired by position: the route line on
                // SOURCE_ROUTE, then clusters and symbols both on SOURCE_POINTS.
                map.AddLayers(new[] { "route-line", "clusters", "points" }, new[] { SOURCE_ROUTE, SOURCE_POINTS, SOURCE_POINTS },
                    new[] { LayerType.LineLayer.ToString(), LayerType.CircleLayer.ToString(), LayerType.SymbolLayer.ToString() });
                mapLayersAdded = true;
            }
            IsMapLoading = false;
        }

        /// <summary>
        /// The map's renderer reports each tap here: the item hit opens in the info window, a tap
        /// that hits nothing closes it.
        /// </summary>
        public void OnMapClick(ClickResult result)
        {
            IInfoWindow hit = null;
            // A tapped route step is shown through ShowStep, which also updates routeStepIndex and
            // centres the map.
            if (result.Type == (int)ContentType.RouteStep && routeSteps != null)
            {
                var index = routeSteps.FindIndex(s => s.ID == result.ID);
                // A step ID missing from the current route leaves hit null.
                if (index >= 0)
                {
                    ShowStep(index);
                    return;
                }
            }
            else if (result.Type == (int)ContentType.Place)
                hit = places.FirstOrDefault(p => p.ID == result.ID);
            else if (result.Type == (int)ContentType.Event)
                hit = events.FirstOrDefault(e => e.ID == result.ID);

            // In route mode a miss keeps the current step open; outside route mode a miss closes
            // the info window.
            if (hit != null || IsIWCloseable)
                InfoWindow = hit;
        }

        void ShowInfo()
        {
            // A step opens its related place; when none is found, OpenItem gets null and does
            // nothing.
            if (InfoWindow is RouteStep step)
                OpenItem(places.FirstOrDefault(p => p.ID == step.RelatedPlaceID));
            else
                OpenItem(InfoWindow as ISlide);
        }

        async void ShowOnMap()
        {
            // Slide is read before popping, because the pages are gone afterwards.
            var item = Slide;
            await Navigation.PopToRootAsync();
            if (item is Route route)
            {
                ShowRoute(route);
                return;
            }

            // A place is used as it is, and an event is replaced by its venue; any other item
            // gives null.
            var place = item as Place ?? places.FirstOrDefault(p => item is Event ev && p.ID == ev.RelatedPlaceID);
            // Route mode is left before the map page shows, so the current content's points are
            // back on the map.
            LeaveRoute();
            PageIndex = MainPage.PAGE_MAP;
            // The map is centred only when a place was found.
            if (place != null)
                MapMethods?.SetMapViewCenter(place.Lat, place.Lon);
            // The info window shows the item itself, so an event stays an event even though the
            // map centres on its venue.
            InfoWindow = item as IInfoWindow;
        }

        async void ShowSlideRoute()
        {
            var place = Slide as Place;
            // Only a place linked to a loaded route continues; otherwise nothing happens and the
            // details page stays open.
            var route = routes.FirstOrDefault(r => place != null && r.ID == place.RelatedRouteID);
            if (route == null) return;
            await Navigation.PopToRootAsync();
            ShowRoute(route);
        }

        /// <summary>
        /// Shows a route on the map: its steps' line and points, with the first step in the info
        /// window. A paid route while unpaid opens the purchase page instead.
        /// </summary>
        public async void ShowRoute(Route route)
        {
            if (route == null) return;
            if (!route.IsPaidFree && NeedToPurchase)
            {
                await Navigation.PushModalAsync(new PurchasePage());
                return;
            }

            IsMapLoading = true;
            // Steps are loaded from the database for this route's ID on every call.
            var steps = await Database.Instance.GetRouteStepsAsync(route.ID);
            foreach (var step in steps)
            {
                // A step takes its place's title, or null when it has no matching place.
                step.Title = places.FirstOrDefault(p => p.ID == step.RelatedPlaceID)?.Title;
                // Steps with RelatedPlaceID 0 get the plain step icon, and all others get the
                // place icon.
                step.Icon = step.RelatedPlaceID != 0 ? "ic_route_place" : "ic_route_step";
            }
            // Route mode is set before PageIndex changes, so the map refresh in the PageIndex
            // setter returns early and leaves the steps on the map.
            routeSteps = steps;
            RaiseRouteMode();
            MapTitle = route.Title;

            var map = MapMethods;
            if (map != null)
            {
                var line = new CustomLineFeature();
                // The line connects the steps' start points in the order they were loaded.
                line.Points.AddRange(steps.Select(s => new[] { s.Lat, s.Lon }));
                map.SetLineFeatureSource(new List<CustomLineFeature> { line }, SOURCE_ROUTE);
                // The steps replace the content points in the shared point source.
                map.SetPointFeatureSource(steps.Select(s => ToFeature(s, s)).ToList(), SOURCE_POINTS);
            }
            PageIndex = MainPage.PAGE_MAP;
            // For a route with no steps, ShowStep rejects index 0 and no info window opens.
            ShowStep(0);
            IsMapLoading = false;
        }

        void ShowStep(int index)
        {
            // A null list or an index outside 0 to Count - 1 is ignored.
            if (routeSteps == null || index < 0 || index >= routeSteps.Count) return;
            routeStepIndex = index;
            var step = routeSteps[index];
            InfoWindow = step;
            // Centres on the step, and the map follows each move through the steps.
            MapMethods?.SetMapViewCenter(step.Lat, step.Lon);
        }

        /// <summary>
        /// Leaves route mode; the points of the current content come back.
        /// </summary>
        void LeaveRoute()
        {
            // Outside route mode this is a no-op, so callers may call it unconditionally.
            if (routeSteps == null) return;
            routeSteps = null;
            MapTitle = null;
            InfoWindow = null;
            RaiseRouteMode();
            // An empty line list clears the route line from the map.
            MapMethods?.SetLineFeatureSource(new List<CustomLineFeature>(), SOURCE_ROUTE);
            // This runs after routeSteps is cleared, so UpdateMapPoints no longer returns early
            // and the content points come back.
            UpdateMapPoints();
        }

        void RaiseRouteMode()
        {
            OnPropertyChanged(nameof(HasRouteStep));
            OnPropertyChanged(nameof(HasNoRouteStep));
            OnPropertyChanged(nameof(IsIWCloseable));
            OnPropertyChanged(nameof(IsMapBookmarksVisible));
        }

        public void ShowLocation()
        {
            // Nothing shown here sets IsLocationEnabled back to false, including StopLocation.
            IsLocationEnabled = true;
            DependencyService.Get<ILocation>()?.ShowLocation();
        }

        public void StartLocation()
        {
            DependencyService.Get<ILocation>()?.StartLocation();
        }

        public void StopLocation()
        {
            DependencyService.Get<ILocation>()?.StopLocation();
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The CallerMemberName default on this method fills in the calling property's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns whether the field changed and raises only then; a null field is not a ValueType
        /// and compares by reference, so null to null raises nothing, while a new string with the
        /// same text does raise.
        /// </summary>
        bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Objects compare by reference: a reloaded item equals its old copy by ID, not by data.
            if (field is ValueType ? field.Equals(value) : ReferenceEquals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
