using FFImageLoading.Forms;
using Xamarin.Forms;

using TravelGuideApp.View;
using TravelGuideApp.ViewModel;

namespace TravelGuideApp
{
    public partial class DetailPage : ContentPage
    {
        /// <summary>
        /// Height left for content: the parent's height minus the navigation height and a fixed 56.
        /// For example, a 700-high parent with NavigationHeight 64 gives 580. The result goes
        /// negative when the parent is shorter than the two subtractions combined.
        /// </summary>
        double df(RelativeLayout parent) { return parent.Height - vm.NavigationHeight - 56; }

        DataTemplate RelatedItemTemplate()
        {
            // The factory runs once per row, so each row gets its own controls and bindings.
            return new DataTemplate(() =>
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
            });
        }
    }
}
