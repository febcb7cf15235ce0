// Stand-in for the phone's screen: reads what a page shows, in order, as text, and finds what a
// command names (a button, a field, a list item...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace CALVIRIX.Host
{
    public sealed class ScreenItem
    {
        public string Kind { get; set; }
        public string Text { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public Element Element { get; set; }
        public Action Tap { get; set; }
        public List<ScreenItem> Parts { get; set; }

        public IEnumerable<string> Texts =>
            Parts == null ? new[] { Text } : Parts.SelectMany(p => p.Texts);
    }

    public sealed class Screen
    {
        private readonly List<ScreenItem> _fields = new List<ScreenItem>();
        private List<ScreenItem> _items = new List<ScreenItem>();
        private string _lastLabel;
        private Action _tapScope;

        private Screen(Page page)
        {
            Page = page;
            foreach (var toolbarItem in page.ToolbarItems)
            {
                var text = !string.IsNullOrEmpty(toolbarItem.Text) ? toolbarItem.Text : Describe(toolbarItem.IconImageSource);
                Toolbar.Add(new ScreenItem
                {
                    Kind = "toolbar", Text = text, Name = text, Element = toolbarItem,
                    Tap = () => ((IMenuItemController)toolbarItem).Activate()
                });
            }
            Walk(page);
        }

        public Page Page { get; }

        public List<ScreenItem> Toolbar { get; } = new List<ScreenItem>();

        public IReadOnlyList<ScreenItem> Items => _items;

        public static Screen Read(Page page) => new Screen(page);

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"== {Page.Title} ==");
            if (Toolbar.Count > 0)
                sb.AppendLine("toolbar: " + string.Join(" ", Toolbar.Select(t => $"[{t.Text}]")));
            foreach (var item in _items)
                sb.AppendLine(Line(item));
            return sb.ToString().TrimEnd();
        }

        /// <summary>Everything that can be tapped, items and their parts included, in screen order.</summary>
        public IEnumerable<ScreenItem> Tappables()
        {
            foreach (var item in Toolbar)
                yield return item;
            foreach (var item in Flatten(_items).Where(i => i.Tap != null))
                yield return item;
        }

        public ScreenItem FindTap(string text)
        {
            var all = Tappables().ToList();
            // "text #n": the n-th of several that show that text.
            var nth = System.Text.RegularExpressions.Regex.Match(text, @"^(.+) #(\d+)$");
            return all.FirstOrDefault(i => i.Parts == null && Same(i.Text, text))
                ?? (nth.Success ? all.Where(i => i.Parts == null && i.Text?.IndexOf(nth.Groups[1].Value, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Skip(int.Parse(nth.Groups[2].Value) - 1).FirstOrDefault() : null)
                ?? all.FirstOrDefault(i => i.Texts.Any(t => Same(t, text)))
                ?? all.FirstOrDefault(i => i.Texts.Any(t => t != null && t.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>A field by the number shown before it, its placeholder or the label before it.</summary>
        public ScreenItem FindField(string name, params string[] kinds)
        {
            var fields = _fields.Where(f => kinds.Length == 0 || kinds.Contains(f.Kind)).ToList();
            if (int.TryParse(name, out var number))
                return fields.FirstOrDefault(f => f.Number == number);
            return fields.FirstOrDefault(f => Same(f.Name, name));
        }

        private static IEnumerable<ScreenItem> Flatten(IEnumerable<ScreenItem> items)
        {
            foreach (var item in items)
            {
                yield return item;
                if (item.Parts != null)
                    foreach (var part in Flatten(item.Parts))
                        yield return part;
            }
        }

        private static bool Same(string a, string b) =>
            a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        private static string Line(ScreenItem item)
        {
            var tap = item.Tap != null && item.Kind != "button" && item.Kind != "item" ? "> " : "";
            switch (item.Kind)
            {
                case "item":
                    return "- " + string.Join(" · ", item.Parts.Select(Line).Where(l => l.Length > 0));
                case "button":
                    return $"[{item.Text}]" + (((VisualElement)item.Element).IsEnabled ? "" : " (off)");
                case "label":
                    return tap + item.Text;
                default:
                    if (item.Number > 0)
                        return $"[{item.Number}] {item.Kind} {item.Name}: {item.Text}";
                    return $"{tap}{item.Kind}: {item.Text}";
            }
        }

        private void Add(ScreenItem item)
        {
            if (item.Tap == null)
                item.Tap = _tapScope;
            _items.Add(item);
        }

        private void AddField(string kind, Element element, string name, string text)
        {
            var item = new ScreenItem { Kind = kind, Element = element, Name = name ?? "", Text = text ?? "", Number = _fields.Count + 1 };
            _fields.Add(item);
            Add(item);
        }

        private void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var outerScope = _tapScope;
            if (element is View view)
            {
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                // A view that is off takes no tap.
                if (tap != null && view.IsEnabled)
                    _tapScope = () => tap.SendTapped(view);
            }
            try
            {
                if (!WalkView(element))
                    foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                        Walk(child);
            }
            finally
            {
                _tapScope = outerScope;
            }
        }

        /// <summary>Adds the element if it shows something itself; false for a plain container.</summary>
        private bool WalkView(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null
                        ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                        : label.Text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        Add(new ScreenItem { Kind = "label", Element = label, Text = text, Name = text });
                        _lastLabel = text;
                    }
                    return true;
                case Entry entry:
                    AddField("entry", entry, Name(entry.Placeholder), entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text);
                    return true;
                case Editor editor:
                    AddField("editor", editor, Name(editor.Placeholder), editor.Text);
                    return true;
                case SearchBar search:
                    AddField("search", search, Name(search.Placeholder), search.Text);
                    return true;
                case Button button:
                    Add(new ScreenItem { Kind = "button", Element = button, Text = button.Text, Name = button.Text, Tap = button.SendClicked });
                    return true;
                case Switch toggle:
                    AddField("switch", toggle, Name(null), toggle.IsToggled ? "on" : "off");
                    return true;
                case CheckBox box:
                    // A check box's caption is the label right after it, when there is one.
                    var caption = (box.Parent as Layout<View>)?.Children.SkipWhile(v => v != box).Skip(1).FirstOrDefault() as Label;
                    AddField("checkbox", box, caption?.Text ?? Name(null), box.IsChecked ? "checked" : "not checked");
                    return true;
                case RadioButton radio:
                    AddField("radio", radio, radio.Content?.ToString() ?? Name(null), radio.IsChecked ? "selected" : "not selected");
                    return true;
                case Picker picker:
                    AddField("picker", picker, Name(picker.Title), $"{(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : picker.SelectedItem ?? "")}  {{{string.Join(" | ", picker.Items)}}}");
                    return true;
                case Stepper stepper:
                    AddField("stepper", stepper, Name(null), stepper.Value.ToString(CultureInfo.InvariantCulture));
                    return true;
                case DatePicker date:
                    AddField("date", date, Name(null), date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return true;
                case TimePicker time:
                    AddField("time", time, Name(null), DateTime.Today.Add(time.Time).ToString("HH:mm", CultureInfo.InvariantCulture));
                    return true;
                case ZXingBarcodeImageView code:
                    Add(new ScreenItem { Kind = "qr", Element = code, Text = Read(code.Matrix) });
                    return true;
                case Image image:
                    Add(new ScreenItem { Kind = "image", Element = image, Text = Describe(image.Source) });
                    return true;
                case WebView web:
                    Add(new ScreenItem { Kind = "web", Element = web, Text = (web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html });
                    return true;
                case Lottie.Forms.AnimationView animation:
                    Add(new ScreenItem { Kind = "animation", Element = animation, Text = animation.Animation });
                    return true;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add(new ScreenItem { Kind = "busy", Element = indicator, Text = "working..." });
                    return true;
                case Microcharts.Forms.ChartView chart:
                    if (chart.Chart != null)
                        Add(new ScreenItem { Kind = "chart", Element = chart, Text = $"{chart.Chart.GetType().Name} " +
                            string.Join(" | ", chart.Chart.Entries.Select(e => $"{e.Label} {e.ValueLabel} {e.Color}")) });
                    return true;
                case ListView list:
                    WalkListView(list);
                    return true;
                case ItemsView items:
                    WalkItemsView(items);
                    return true;
                case XamForms.Controls.Calendar calendar:
                    AddField("calendar", calendar, Name(null), Calendar(calendar.SelectedDate,
                        calendar.MarkedDates.Select(d => $"{d.Date:yyyy-MM-dd} {d.BackgroundColor.ToHex()}")));
                    return false;
                case Xamarin.Plugin.Calendar.Controls.Calendar calendar:
                    AddField("calendar", calendar, Name(null), Calendar(calendar.SelectedDate,
                        calendar.MarkedDates.Select(d => $"{d:yyyy-MM-dd}")));
                    return false;
            }
            return false;
        }

        /// <summary>
        /// A calendar's selected date and the marked dates of the month it shows; its title or
        /// header and the day's events follow as its own views.
        /// </summary>
        private static string Calendar(DateTime? selected, IEnumerable<string> marked) =>
            $"selected {selected:yyyy-MM-dd}, marked {(marked.Any() ? string.Join(", ", marked) : "none")}";

        private string Name(string placeholder) => !string.IsNullOrEmpty(placeholder) ? placeholder : _lastLabel;

        private void WalkListView(ListView list)
        {
            // Every templated row is read, not only the rows a phone's list would show within the
            // screen.
            var cells = list.TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                AddItem(cell, () => list.NotifyRowTapped(index, cell, false), () =>
                {
                    if (cell is ViewCell viewCell)
                        Walk(viewCell.View);
                    else if (cell is TextCell textCell)
                        Add(new ScreenItem { Kind = "label", Element = cell, Text = textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " " + textCell.Detail) });
                });
            }
        }

        private void WalkItemsView(ItemsView itemsView)
        {
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var item in items)
            {
                var template = itemsView.ItemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(item, itemsView)
                    : itemsView.ItemTemplate;
                // A fresh view is built from the template for each item on every read, and for all
                // items, whereas a phone's collection view creates views only for the items that
                // scroll into sight.
                var content = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                content.BindingContext = item;
                content.Parent = itemsView;
                Action select = null;
                if (itemsView is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Single)
                    select = () => selectable.SelectedItem = item;
                else if (itemsView is SelectableItemsView multiple && multiple.SelectionMode == SelectionMode.Multiple)
                    select = () =>
                    {
                        if (!multiple.SelectedItems.Remove(item))
                            multiple.SelectedItems.Add(item);
                    };
                AddItem(content, select, () => Walk(content));
            }
        }

        /// <summary>Adds a list item whose parts are what its template shows.</summary>
        private void AddItem(Element element, Action tap, Action walk)
        {
            var outerItems = _items;
            var outerScope = _tapScope;
            _items = new List<ScreenItem>();
            _tapScope = null;
            try
            {
                walk();
                outerItems.Add(new ScreenItem { Kind = "item", Element = element, Parts = _items, Tap = tap ?? _items.Select(p => p.Tap).FirstOrDefault(t => t != null) });
            }
            finally
            {
                _items = outerItems;
                _tapScope = outerScope;
            }
        }

        public static string Describe(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    var glyph = string.Join(" ", EnumerateRunes(font.Glyph ?? "").Select(r => $"U+{r:X4}"));
                    return font.Color == Color.Default ? $"glyph {glyph}" : $"glyph {glyph} {font.Color.ToHex()}";
                case StreamImageSource stream:
                    // The picture's bytes, read as a renderer would; one it cannot read shows nothing.
                    try
                    {
                        using var bytes = new System.IO.MemoryStream();
                        using (var read = stream.Stream(System.Threading.CancellationToken.None).GetAwaiter().GetResult())
                            read.CopyTo(bytes);
                        return $"{source.GetType().Name} {bytes.Length} bytes";
                    }
                    catch (Exception)
                    {
                        return $"{source.GetType().Name} unreadable";
                    }
                case null:
                    return "";
                default:
                    return source.GetType().Name;
            }
        }

        /// <summary>What a camera reads from the QR code drawn from the matrix.</summary>
        private static string Read(BitMatrix matrix)
        {
            if (matrix == null)
                return "";
            var pixels = new byte[matrix.Width * matrix.Height];
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
            var source = new RGBLuminanceSource(pixels, matrix.Width, matrix.Height, RGBLuminanceSource.BitmapFormat.Gray8);
            return new BarcodeReaderGeneric().Decode(source)?.Text;
        }

        private static IEnumerable<int> EnumerateRunes(string text) => text.EnumerateRunes().Select(r => r.Value);
    }
}
