// The stand-in phone's screen in text (no real counterpart): the shown page's visible elements
// in tree order, each tappable one numbered [N]; lists and grids realised from their templates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Carousel = CarouselView.FormsPlugin.Abstractions.CarouselViewControl;

namespace TravelGuideDevice;

public sealed partial class Phone
{
    readonly List<(string Text, Action Tap)> tappables = new List<(string, Action)>();
    readonly ConditionalWeakTable<CollectionView, Dictionary<object, View>> realised = new ConditionalWeakTable<CollectionView, Dictionary<object, View>>();
    readonly List<string> lines = new List<string>();
    readonly Stack<StringBuilder> sinks = new Stack<StringBuilder>();
    int indent;

    void Line(string text)
    {
        foreach (var l in text.Replace("\r", "").Split('\n').Where(l => l.Trim() != ""))
        {
            lines.Add(new string(' ', indent * 2) + l);
            if (sinks.Count > 0) sinks.Peek().Append(l).Append('\n');
        }
    }

    /// <summary>A numbered tappable. Up to 3 lines of its own go on its line, more go below it;
    /// its text for "tap TEXT" is what it prints outside nested tappables.</summary>
    void Tappable(string kind, Action tap, Action content)
    {
        var number = tappables.Count + 1;
        tappables.Add((kind, tap));
        var sink = new StringBuilder();
        sinks.Push(sink);
        var start = lines.Count;
        indent++;
        content?.Invoke();
        indent--;
        sinks.Pop();
        var head = new string(' ', indent * 2) + "[" + number + "] ";
        var raw = lines.Skip(start).ToList();
        var own = raw.Select(l => l.Trim()).ToList();
        lines.RemoveRange(start, raw.Count);
        if (own.Count > 0 && own.Count <= 3 && !own.Any(l => l.StartsWith("["))) lines.Add(head + string.Join(" ", own));
        else { lines.Add(head + (kind ?? "(tap area)")); lines.AddRange(raw); }
        tappables[number - 1] = (sink + kind, tap);
    }

    void PrintScreen()
    {
        tappables.Clear(); lines.Clear(); sinks.Clear(); indent = 0;
        if (app == null) { Event("(blank screen)"); return; }
        var chain = Shown(true);
        LayoutPages();
        Line("screen: " + string.Join(" > ", chain.Where(p => !(p is NavigationPage)).Select(p => p.GetType().Name)));
        var a = alert;
        if (a != null)
        {
            Line("alert: " + Join(a.Title, a.Message));
            indent++;
            if (a.Accept != null) Tappable(a.Accept, () => Answer(true), null);
            if (a.Cancel != null) Tappable(a.Cancel, () => Answer(false), null);
            indent--;
        }
        else
        {
            var tabs = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabs != null)
            {
                var bar = new StringBuilder("tabs:");
                foreach (var child in tabs.Children)
                {
                    var title = !string.IsNullOrEmpty(child.Title) ? child.Title : (child.IconImageSource as FileImageSource)?.File ?? child.GetType().Name;
                    tappables.Add((title, () => tabs.CurrentPage = child));
                    bar.Append(" [" + tappables.Count + "] " + title + (child == tabs.CurrentPage ? "*" : ""));
                }
                Line(bar.ToString());
            }
            if (chain.Count > 0) Render(chain[chain.Count - 1], true, true);
            if (snackbar.Current is var (message, actionText, action))
            {
                Line("snackbar: " + message);
                Tappable(actionText, () => { snackbar.Current = null; action(); }, null);
            }
        }
        foreach (var l in lines) Event(l);
    }

    static string Join(string title, string message) => string.Join(": ", new[] { title, message }.Where(s => !string.IsNullOrEmpty(s)));

    static string ImageName(ImageSource s) =>
        s is FileImageSource f ? (string.IsNullOrEmpty(f.File) ? null : f.File) : s is UriImageSource u ? u.Uri?.ToString() : s == null ? null : "(image)";

    /// <summary>Visible, not transparent, and (outside scrollable content) inside the screen.</summary>
    static bool OnScreen(VisualElement v, bool clip)
    {
        if (!v.IsVisible || v.Opacity <= 0) return false;
        if (!clip || v.Width <= 0 || v.Height <= 0 || v is Page) return true;
        double x = 0, y = 0;
        for (Element e = v; e != null && !(e is Page); e = e.Parent)
            if (e is VisualElement ve) { x += ve.X + ve.TranslationX; y += ve.Y + ve.TranslationY; }
        return x < Width && y < Height && x + v.Width > 0 && y + v.Height > 0;
    }

    void Render(Element e, bool clip, bool touchable)
    {
        if (e is VisualElement v)
        {
            if (!OnScreen(v, clip)) return;
            touchable = touchable && v.IsEnabled && !v.InputTransparent;
        }
        var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
        // Each TapGestureRecognizer on the view fires on a single tap here, whatever its
        // NumberOfTapsRequired, unlike Xamarin.Forms on a device, which waits for that many taps.
        if (touchable && taps?.Count > 0) Tappable(null, () => taps.ForEach(t => t.SendTapped((View)e)), () => RenderContent(e, clip, touchable));
        else RenderContent(e, clip, touchable);
    }

    void RenderContent(Element e, bool clip, bool touchable)
    {
        switch (e)
        {
            // Only Text is printed, so a label drawn from FormattedText spans shows nothing here,
            // unlike Xamarin.Forms, which renders the spans.
            case Label l: Line(l.Text ?? ""); return;
            case Image i: if (ImageName(i.Source) is string name) Line("<" + name + ">"); return;
            case ActivityIndicator ai: if (ai.IsRunning) Line("(busy)"); return;
            case TravelGuideApp.View.XamarinMapView _: map.Print(Line, (t, tap) => Tappable(t, tap, null), touchable); return;
            case ListView lv: RenderList(lv, touchable); return;
            case CollectionView cv: RenderCollection(cv, touchable); return;
            case Carousel c:
                foreach (var child in c.LogicalChildren) Render(child, false, touchable);
                Line(c.IndicatorText);
                if (touchable && c.Position < c.Count - 1) Tappable("(swipe to next)", () => c.SwipeTo(c.Position + 1), null);
                if (touchable && c.Position > 0) Tappable("(swipe to previous)", () => c.SwipeTo(c.Position - 1), null);
                return;
        }
        // Children of a ScrollView print whether or not they are scrolled into view, while a
        // device shows only what lies inside the scroll viewport.
        foreach (var child in e.LogicalChildren) Render(child, clip && !(e is ScrollView), touchable);
    }

    /// <summary>A view realised outside a layout (list row, grid item, header) gets the renderer's treatment and a size.</summary>
    void Place(View view, double width, double height)
    {
        foreach (var d in Tree(view)) Attach(d);
        view.Layout(new Rectangle(0, 0, width, height > 0 ? height : Math.Max(1, view.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height)));
    }

    void RenderList(ListView lv, bool touchable)
    {
        var controller = (IListViewController)lv;
        var width = lv.Width > 0 ? lv.Width : Width;
        if (controller.HeaderElement is View header) { Place(header, width, -1); Render(header, false, touchable); }
        var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
        for (var i = 0; i < items.Count; i++)
        {
            var cell = items[i];
            var index = i;
            Action content = () =>
            {
                if (cell is ViewCell vc && vc.View != null) { Place(vc.View, width, lv.RowHeight); Render(vc.View, false, touchable); }
            };
            if (touchable && cell.IsEnabled) Tappable("row " + (i + 1), () => controller.NotifyRowTapped(index, cell), content);
            else content();
        }
        if (controller.FooterElement is View footer) { Place(footer, width, -1); Render(footer, false, touchable); }
    }

    void RenderCollection(CollectionView cv, bool touchable)
    {
        var source = cv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        var cache = realised.GetOrCreateValue(cv);
        foreach (var stale in cache.Keys.Where(k => !source.Contains(k)).ToList()) { cache[stale].Parent = null; cache.Remove(stale); }
        var width = (cv.Width > 0 ? cv.Width : Width) / Math.Max(1, (cv.ItemsLayout as GridItemsLayout)?.Span ?? 1);
        for (var i = 0; i < source.Count; i++)
        {
            var item = source[i];
            if (!cache.TryGetValue(item, out var view))
            {
                view = cv.ItemTemplate?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = cv;
                cache[item] = view;
            }
            else if (!ReferenceEquals(view.BindingContext, item)) view.BindingContext = item; // a new source rebinds its views, as the adapter does
            Place(view, width, view.HeightRequest);
            if (touchable && cv.SelectionMode != SelectionMode.None) Tappable("item " + (i + 1), () => cv.SelectedItem = item, () => Render(view, false, touchable));
            else Render(view, false, touchable);
        }
    }
}
