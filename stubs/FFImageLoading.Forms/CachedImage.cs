// Stand-in for FFImageLoading.Forms (the CachedImage control): a plain Xamarin.Forms Image
// that accepts the DownsampleToViewSize setting the XAML gives it.
using Xamarin.Forms;

namespace FFImageLoading.Forms;

public class CachedImage : Image
{
    public static readonly BindableProperty DownsampleToViewSizeProperty =
        BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

    public bool DownsampleToViewSize
    {
        get => (bool)GetValue(DownsampleToViewSizeProperty);
        set => SetValue(DownsampleToViewSizeProperty, value);
    }
}
