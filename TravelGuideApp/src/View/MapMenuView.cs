/*
 * Builds a horizontal toolbar inside a Frame: a bookmark toggle followed by a tappable group of
 * grid and map icons separated by a thin divider. Taps are forwarded through
 * ToggleBookmarksClicked and SwitchContentClicked. The bookmark button's checked look follows the
 * bindable IsBookmarksOnly rather than its own taps. ShowMode swaps the bookmark button for a
 * title label and close button, and ExitMode reverses that and runs ExitModeCommand.
 */
using System;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using static Xamarin.Forms.TextAlignment;
using static Xamarin.Forms.StackOrientation;
using static Xamarin.Forms.LineBreakMode;

namespace TravelGuideApp.View
{
    public class MapMenuView : Frame
    {
        public static readonly BindableProperty ExitModeCommandProperty =
            BindableProperty.Create(
                propertyName: "ExitModeCommand",
                returnType: typeof(Command),
                declaringType: typeof(MapMenuView),
                defaultValue: null);

        public static readonly BindableProperty IsBookmarksOnlyProperty =
            BindableProperty.Create(
                propertyName: "IsBookmarksOnly",
                returnType: typeof(bool),
                declaringType: typeof(MapMenuView),
                defaultValue: false);

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                propertyName: "Title",
                returnType: typeof(string),
                declaringType: typeof(MapMenuView),
                defaultValue: null);

        public event EventHandler<EventArgs> SwitchContentClicked;
        public event EventHandler<EventArgs> ToggleBookmarksClicked;

        Image gridButton;
        Image mapButton;
        ImageButton bookmarksButton;
        /// <summary>
        /// exitButton and title stay null until ShowMode first runs.
        /// </summary>
        ImageButton exitButton;
        Label title;
        StackLayout stack;



        public Command ExitModeCommand
        {
            get { return (Command)GetValue(ExitModeCommandProperty); }
            set { SetValue(ExitModeCommandProperty, value); }
        }

        public bool IsBookmarksOnly
        {
            get { return (bool)GetValue(IsBookmarksOnlyProperty); }
            set { SetValue(IsBookmarksOnlyProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }


        /// <summary>
        /// This property is write-only. Start switches the grid icon to its cyan variant and End
        /// switches the map icon; any other value leaves both icons unchanged.
        /// </summary>
        public TextAlignment Highlighted
        {
            set
            {
                if (value == Start && gridButton != null)
                    gridButton.Source = "ic_grid_on_cyan800_24dp.png";

                if (value == End && mapButton != null)
                    mapButton.Source = "ic_map_cyan800_24dp.png";
            }
        }


        public MapMenuView()
        {
            stack = new StackLayout
            {
                Orientation = Horizontal,
                Spacing = 0
            };

            // IsChecked is copied from IsBookmarksOnly's default at construction, and later
            // changes reach the button through OnPropertyChanged. Checkable is not set, so a tap
            // only raises ToggleBookmarksClicked and never flips the icon by itself.
            bookmarksButton = new ImageButton 
            { 
                IsChecked = IsBookmarksOnly,
                Icon = "ic_bookmark_border_grey600_24dp.png",
                IconChecked = "ic_bookmark_border_cyan800_24dp.png",
                IconHeight = 24,
                IconWidth = 24,
                Padding = new Thickness(8, 8, 14, 8)
            };
            bookmarksButton.Clicked += OnToggleBookmarksClick;
            stack.Children.Add(bookmarksButton);


            var optionsStack = new StackLayout
            {
                Margin = new Thickness(14, 8, 8, 8),
                Orientation = Horizontal,
                Spacing = 4
            };
            // The recognizer sits on the whole group, so a tap on either icon or on the divider
            // raises the same SwitchContentClicked. Receivers can't tell which icon was tapped.
            var optionsTap = new TapGestureRecognizer();
            optionsTap.Tapped += OnSwitchContentClick;
            optionsStack.GestureRecognizers.Add(optionsTap);

            gridButton = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 24,
                Source = "ic_grid_on_grey600_tr_24dp.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 24
            };
            optionsStack.Children.Add(gridButton);

            // A box 1 unit wide and 24 high draws the vertical divider between the two icons.
            var boxView = new BoxView
            {
                BackgroundColor = Color.FromHex("#F5F5F5"),
                HeightRequest = 24,
                WidthRequest = 1
            };
            optionsStack.Children.Add(boxView);

            mapButton = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 24,
                Source = "ic_map_grey600_tr_24dp.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 24
            };
            optionsStack.Children.Add(mapButton);

            stack.Children.Add(optionsStack);


            Content = stack;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == IsBookmarksOnlyProperty.PropertyName)
            {
                // The null check skips changes raised before the constructor has created the
                // button.
                if (bookmarksButton != null)
                    bookmarksButton.IsChecked = IsBookmarksOnly;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Every layout pass shifts the frame left by its full allocated width. For example, a
            // width of 320 gives TranslationX = -320, placing the frame entirely to the left of
            // its laid-out position.
            TranslationX = -width;
            base.OnSizeAllocated(width, height);
        }

        private void OnSwitchContentClick(object s, EventArgs e)
        {
            SwitchContentClicked?.Invoke(s, e);
        }

        private void OnToggleBookmarksClick(object s, EventArgs e)
        {
            ToggleBookmarksClicked?.Invoke(s, e);
        }

        private void ShowMode()
        {
            // Both controls are created together on first use and then reused. Inserting each at
            // index 0 puts the title first, then the close button, then the bookmark button and
            // the icon group.
            if (exitButton == null || title == null)
            {
                exitButton = new ImageButton
                {
                    Icon = "ic_close_grey600_24dp.png",
                    IconWidth = 24,
                    IconHeight = 24,
                    Padding = new Thickness(14, 8, 14, 8)
                };
                exitButton.Clicked += ExitMode;
                stack.Children.Insert(0, exitButton);

                title = new Label
                {
                    FontSize = 14,
                    LineBreakMode = TailTruncation,
                    Margin = new Thickness(14, 8, 8, 8),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 160,
                    TextColor = Color.FromHex("#757575")
                };

                stack.Children.Insert(0, title);
            }

            exitButton.IsVisible = true;

            // The title is copied from Title when ShowMode runs, not bound, so later Title changes
            // don't appear until it runs again.
            title.Text = Title;
            title.IsVisible = true;

            bookmarksButton.IsVisible = false;
        }

        /// <summary>
        /// Handles the close button's Clicked. It hides the title and close button, restores the
        /// bookmark button, then executes ExitModeCommand with a null parameter if one is set.
        /// </summary>
        private void ExitMode(object s, EventArgs e)
        {
            exitButton.IsVisible = false;

            title.Text = string.Empty;
            title.IsVisible = false;

            bookmarksButton.IsVisible = true;

            ExitModeCommand?.Execute(null);
        }
    }
}
