/*
 * Shows long HTML-encoded text as a series of labels that can collapse to a short preview. Setting
 * Text decodes entities and splits the non-blank lines into at most NumberOfSections roughly equal
 * sections on a background task. It then replaces the children with one label per section.
 * Toggling Collapsed clips the first label to CollapsedHeight and hides the rest, or restores
 * them. FontSize, TextColorHex and NumberOfSections are read only when labels are built, so
 * changing them later doesn't restyle existing labels.
 */
using Xamarin.Forms;

using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TravelGuideApp.View
{
    public class DescriptionView : StackLayout
    {
        public double FontSize { get; set; } = 16.0;
        public double CollapsedHeight { get; set; } = 60.0;
        public string TextColorHex { get; set; } = "#333333";
        public int NumberOfSections { get; set; } = 5;

        public static readonly BindableProperty CollapsedProperty =
            BindableProperty.Create(
                propertyName: "Collapsed",
                returnType: typeof(bool),
                declaringType: typeof(DescriptionView),
                defaultValue: true);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                propertyName: "Text",
                returnType: typeof(string),
                declaringType: typeof(DescriptionView),
                defaultValue: null);

        public bool Collapsed
        {
            get { return (bool)GetValue(CollapsedProperty); }
            set { SetValue(CollapsedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case "Text":
                    Build();
                    break;

                case "Collapsed":
                    // The first label stays as a preview: when collapsed it is held to
                    // CollapsedHeight, and when expanded a HeightRequest of -1 returns it to its
                    // natural height. Every later label is simply hidden or shown.
                    for (int i = 0; i < Children.Count; i++)
                    {
                        if (Children[i] is Label && (Children[i] is Label))
                        {
                            var label = Children[i] as Label;
                            if (i == 0)
                                label.HeightRequest = Collapsed ? CollapsedHeight : -1;
                            else
                                label.IsVisible = !Collapsed;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Children are cleared only after the sections come back, so the previous labels stay on
        /// screen while the split runs.
        /// </summary>
        protected async void Build()
        {
            // A null Text leaves the current labels in place.
            if (Text != null)
            {
                var html = WebUtility.HtmlDecode(Text);
                var sections = await GetSections(html);
                Children.Clear();
                var i = 0;
                foreach (var section in sections)
                {
                    // Each label starts in the state the Collapsed handler would give it, so a
                    // rebuild while collapsed still shows only the clipped first section.
                    var label = new Label
                    {
                        FontSize = FontSize,
                        HeightRequest = i == 0 && Collapsed ? CollapsedHeight : -1,
                        IsVisible = i == 0 || !Collapsed,
                        Text = section,
                        TextColor = Color.FromHex(TextColorHex)
                    };
                    Children.Add(label);
                    i++;
                }
            }
        }

        private async Task<List<string>> GetSections(string inputText)
        {
            return await Task.Run(() =>
            {
                if (inputText == null)
                    return null;

                var sections = new List<string>();

                var lines = new List<string>();
                foreach (var line in inputText.Split('\n'))
                {
                    var text = line.Trim();
                    if (!string.IsNullOrWhiteSpace(text))
                        lines.Add(text);
                }

                // For example, 12 non-blank lines with NumberOfSections 5 gives ceil(2.4) = 3
                // lines per section, so 4 sections rather than 5, while 3 lines gives 1 per
                // section and 3 sections. With no lines the value is 0, the loop below never runs,
                // and the list comes back empty.
                var linesPerSection = (int)Math.Ceiling((decimal)lines.Count / NumberOfSections);

                var section = 0;
                for (var i = 0; i < lines.Count; i++)
                {
                    // A new empty section is started every linesPerSection lines, and section
                    // tracks the index of the one being filled.
                    if (i % linesPerSection == 0)
                    {
                        if (i != 0)
                            section++;

                        sections.Add(string.Empty);
                    }

                    sections[section] += lines[i];
                    // Lines are rejoined with "\n", so every section but the last ends with a
                    // newline and the text's final line has none.
                    if (i != lines.Count - 1)
                        sections[section] += "\n";
                }

                return sections;
            });
        }
    }
}
