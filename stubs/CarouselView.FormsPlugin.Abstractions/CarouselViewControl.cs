// Stand-in for CarouselView.FormsPlugin (CarouselViewControl): a ContentView showing the item at
// Position, realised from ItemTemplate, with the page indicators kept as printable text.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions;

public enum CarouselViewOrientation { Horizontal, Vertical }

public class CarouselViewControl : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null, OnItemsChanged);
    public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, (b, o, n) => ((CarouselViewControl)b).Realise());
    public static readonly BindableProperty PositionProperty = Create(nameof(Position), typeof(int), 0, (b, o, n) => ((CarouselViewControl)b).Realise(), BindingMode.TwoWay);
    /// <summary>
    /// Orientation is only stored in this stub, and nothing shown depends on it, unlike the plugin,
    /// where it sets whether the pages move sideways or up and down.
    /// </summary>
    public static readonly BindableProperty OrientationProperty = Create(nameof(Orientation), typeof(CarouselViewOrientation), CarouselViewOrientation.Horizontal);
    public static readonly BindableProperty ShowIndicatorsProperty = Create(nameof(ShowIndicators), typeof(bool), false);

    static BindableProperty Create(string name, System.Type type, object value, BindableProperty.BindingPropertyChangedDelegate changed = null, BindingMode mode = BindingMode.OneWay) =>
        BindableProperty.Create(name, type, typeof(CarouselViewControl), value, mode, propertyChanged: changed);

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
    public CarouselViewOrientation Orientation { get => (CarouselViewOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    public bool ShowIndicators { get => (bool)GetValue(ShowIndicatorsProperty); set => SetValue(ShowIndicatorsProperty, value); }

    public int Count => ItemsSource?.Cast<object>().Count() ?? 0;

    /// <summary>The indicator row as shown, e.g. "● ○ ○"; empty when hidden or with one item.</summary>
    public string IndicatorText => ShowIndicators && Count > 1 ? string.Join(" ", Enumerable.Range(0, Count).Select(i => i == Position ? "●" : "○")) : "";

    /// <summary>A user's swipe to the item at index.</summary>
    public void SwipeTo(int index) => Position = System.Math.Max(0, System.Math.Min(Count - 1, index));

    static void OnItemsChanged(BindableObject b, object oldValue, object newValue)
    {
        var c = (CarouselViewControl)b;
        if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= c.ItemsCollectionChanged;
        if (newValue is INotifyCollectionChanged n) n.CollectionChanged += c.ItemsCollectionChanged;
        c.Position = 0;
        c.Realise();
    }

    void ItemsCollectionChanged(object s, NotifyCollectionChangedEventArgs e) => Realise();

    void Realise()
    {
        var item = ItemsSource?.Cast<object>().Skip(Position).FirstOrDefault();
        var view = item == null ? null : ItemTemplate?.CreateContent() as View;
        if (view != null) view.BindingContext = item;
        Content = view;
    }
}
