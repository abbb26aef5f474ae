// Stand-ins for what the phone, the Mapbox SDK and the snackbar supply to the app: preferences kept
// in a file of the data folder, the snackbar (INotify), the bar sizes (IBarDimensions) and one map
// object (IMapboxMethods, ILocation, IMapDownload) that keeps what it was given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TravelGuideApp.Data;
using TravelGuideApp.Map;
using TravelGuideApp.Utils;

namespace TravelGuideDevice;

sealed class Preferences : IPreferences
{
    readonly string path;
    readonly Dictionary<string, string> values;

    public Preferences(string dataDir)
    {
        path = Path.Combine(dataDir, "preferences.txt");
        values = (File.Exists(path) ? File.ReadAllLines(path) : new string[0]).Select(l => l.Split('=')).Where(p => p.Length == 2)
            .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
    }

    string Get(string name) { lock (values) return values.TryGetValue(name, out var v) ? v : null; }

    void Set(string name, IFormattable value) => SetString(name, value.ToString(null, CultureInfo.InvariantCulture));

    public void SetString(string name, string value)
    {
        lock (values)
        {
            if (value == null) values.Remove(name); else values[name] = value;
            File.WriteAllLines(path, values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
        }
    }

    public string GetString(string name, string defaultValue = null) => Get(name) ?? defaultValue;
    public bool GetBool(string name, bool defaultValue = false) => bool.TryParse(Get(name), out var v) ? v : defaultValue;
    public void SetBool(string name, bool value) => SetString(name, value.ToString());
    public int GetInt(string name, int defaultValue = 0) => int.TryParse(Get(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
    public void SetInt(string name, int value) => Set(name, value);
    public long GetLong(string name, long defaultValue = 0) => long.TryParse(Get(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
    public void SetLong(string name, long value) => Set(name, value);
}

/// <summary>The snackbar: printed as it shows; one with an action stays tappable until the next command.</summary>
sealed class Snackbar : INotify
{
    readonly Phone phone;
    public Snackbar(Phone phone) { this.phone = phone; }
    public (string Message, string ActionText, PostAction Action)? Current;

    public void Notify(string message, PostAction action, int duration = -1, string actionText = "OK")
    {
        // The duration is ignored: the message is printed once and never times out, unlike an
        // Android snackbar, whose duration sets how long it stays on screen.
        phone.Event("snackbar: " + message + (string.IsNullOrEmpty(actionText) ? "" : " [" + actionText + "]"));
        if (action != null) Current = (message, actionText, action);
    }
}

sealed class BarDimensions : IBarDimensions
{
    public int GetStatusBarHeightInDp() => 24;
    public int GetSoftButtonsBarHeightInDp() => 48;
}

/// <summary>The map view's stand-in: keeps sources, layers, camera, marker and location state, which
/// the device prints while a map view is on screen; a tap on a point goes to the app as a ClickResult.</summary>
sealed class MapStandIn : IMapboxMethods, ILocation, IMapDownload
{
    readonly Phone phone;
    public MapStandIn(Phone phone) { this.phone = phone; }

    readonly Dictionary<string, (List<CustomPointFeature> Points, bool Clustered)> points = new Dictionary<string, (List<CustomPointFeature>, bool)>();
    readonly Dictionary<string, List<CustomLineFeature>> lines = new Dictionary<string, List<CustomLineFeature>>();
    readonly List<(string Layer, string Source)> layers = new List<(string, string)>();
    double lat = TravelGuideApp.AppResources.MAP_CENTER_LAT, lon = TravelGuideApp.AppResources.MAP_CENTER_LON, zoom = TravelGuideApp.AppResources.MAP_START_ZOOM;
    double[] bounds, marker;
    bool locationShown, tracking, downloading;

    public void SetPointFeatureSource(List<CustomPointFeature> list, string sourceID, bool clustered = false) => points[sourceID] = (list?.ToList() ?? new List<CustomPointFeature>(), clustered);
    public void SetLineFeatureSource(List<CustomLineFeature> list, string sourceID) => lines[sourceID] = list?.ToList() ?? new List<CustomLineFeature>();

    public void AddLayers(string[] layerIDs, string[] sources, string[] filterStyles, string[] below = null)
    {
        RemoveLayers(layerIDs);
        layers.AddRange(layerIDs.Select((l, i) => (l, sources?.ElementAtOrDefault(i))));
    }

    public void RemoveLayers(string[] layerIDs) => layers.RemoveAll(l => layerIDs.Contains(l.Layer));
    public void SetMapViewBounds(double n, double e, double s, double w) { bounds = new[] { n, e, s, w }; lat = (n + s) / 2; lon = (e + w) / 2; }
    public void SetMapViewZoom(double newZoom) => zoom = newZoom;
    public void SetMapViewCenter(double newLat, double newLon, double newZoom = -1) { lat = newLat; lon = newLon; bounds = null; if (newZoom != -1) zoom = newZoom; }
    public void SetMarkerPosition(double markerLat, double markerLon) => marker = new[] { markerLat, markerLon };
    public void ShowLocation() => locationShown = true;
    public void StartLocation() => tracking = true;
    public void StopLocation() => tracking = false;
    /// <summary>
    /// No tiles are fetched and nothing clears the flag, so the download never completes or reports
    /// progress, unlike the Mapbox SDK's offline download.
    /// </summary>
    public void StartDownloadOfflineMap() { downloading = true; phone.Event("map: offline map download started"); }

    static string F(double v) => v.ToString("0.#####", CultureInfo.InvariantCulture);
    static string At(double a, double b) => F(a) + "," + F(b);
    bool Layered(string source) => layers.Count == 0 || layers.Any(l => l.Source == source);

    public void Print(Action<string> line, Action<string, Action> tappable, bool touchable)
    {
        line("map: centre " + At(lat, lon) + " zoom " + F(zoom) + (bounds != null ? " bounds " + string.Join(",", bounds.Select(F)) : "")
            + (marker != null ? " | marker " + At(marker[0], marker[1]) : "") + (locationShown ? " | my location shown" : "")
            + (tracking ? " | tracking location" : "") + (downloading ? " | offline map downloading" : ""));
        line("map layers: " + (layers.Count == 0 ? "none" : string.Join(", ", layers.Select(l => l.Layer + "(" + l.Source + ")"))));
        foreach (var src in lines.Where(s => Layered(s.Key)))
            foreach (var l in src.Value) line("map line " + src.Key + ": " + l.Points.Count + " points " + string.Join(" ", l.Points.Select(p => At(p[0], p[1]))));
        foreach (var src in points)
        {
            line("map points " + src.Key + (src.Value.Clustered ? " (clustered)" : "") + (Layered(src.Key) ? "" : " (no layer)") + ": " + src.Value.Points.Count);
            if (Layered(src.Key))
                foreach (var p in src.Value.Points)
                {
                    var text = "point " + p.Type + " " + p.ID + " at " + At(p.Lat, p.Lon) + (string.IsNullOrEmpty(p.Icon) ? "" : " <" + p.Icon + ">");
                    if (touchable) tappable(text, () => Click(p.ID, (int)p.Type, p.Lat, p.Lon)); else line(text);
                }
        }
        if (touchable) tappable("map: empty spot", () => Click(-1, -1, lat, lon));
    }

    /// <summary>What the platform's map renderer does on a tap: hand the app a ClickResult (ID and Type -1: nothing hit).</summary>
    static void Click(int id, int type, double lat, double lon) =>
        TravelGuideApp.ViewModel.MainViewModel.Instance.OnMapClick(new ClickResult { ID = id, Type = type, Lat = lat, Lon = lon });
}
