// Part of the phone's screen stand-in (see PhoneScreen.cs): what the phone shows, as numbered text lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed partial class PhoneScreen
    {
        private sealed class Line
        {
            public int Number;
            public string Kind;
            public string Text;
            public Element Element;
            public ListView List;
            public ToolbarItem Toolbar;
            public MultiPage<Page> Tabs;
            public Page Tab;
        }

        private sealed class Printer
        {
            public readonly StringBuilder Out = new StringBuilder();
            public readonly List<Line> Lines = new List<Line>();

            public Line Add(string kind, string text, Element element, int indent = 0)
            {
                var line = new Line { Number = Lines.Count + 1, Kind = kind, Text = text, Element = element };
                Lines.Add(line);
                Out.Append(line.Number.ToString(CultureInfo.InvariantCulture).PadLeft(3)).Append("  ").Append(new string(' ', indent * 2))
                    .Append(kind).Append(text.Length > 0 ? ": " + text : "").Append('\n');
                return line;
            }

            public void Note(string text, int indent = 0) => Out.Append("     ").Append(new string(' ', indent * 2)).Append(text).Append('\n');

            public void Raw(string text) => Out.Append(text).Append('\n');
        }

        /// <summary>Text of a label: its text or its formatted spans, on one line.</summary>
        internal static string TextOf(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            // An HTML label shows its markup as formatted text: the user reads the text, not the tags.
            if (label.TextType == TextType.Html)
                return System.Net.WebUtility.HtmlDecode(Regex.Replace(label.Text ?? "", "<[^>]*>", " "));
            return label.Text ?? "";
        }

        private static string OneLine(string text) => Regex.Replace(text ?? "", @"\s+", " ").Trim();

        private static string Transform(string text, TextTransform transform, bool button)
        {
            text = OneLine(text);
            switch (transform)
            {
                case TextTransform.Uppercase:
                    return text.ToUpperInvariant();
                case TextTransform.Lowercase:
                    return text.ToLowerInvariant();
                case TextTransform.Default:
                    // Android's buttons show their text in capitals unless told otherwise.
                    return button ? text.ToUpperInvariant() : text;
                default:
                    return text;
            }
        }

        private static string SourceText(object source)
        {
            switch (source)
            {
                case null:
                    return null;
                case FileImageSource file:
                    return AppFile(file.File);
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return "glyph " + font.Glyph;
                case StreamImageSource _:
                    return "(picture)";
                case UrlWebViewSource url:
                    return url.Url;
                case HtmlWebViewSource html:
                    var text = OneLine(Regex.Replace(html.Html ?? "", "<[^>]*>", " "));
                    // What the page embeds (another page in an iframe, a picture) shows too: name it.
                    var frames = Regex.Matches(html.Html ?? "", "<(iframe|img)[^>]*\\ssrc=[\"']([^\"',;]*)", RegexOptions.IgnoreCase)
                        .Cast<Match>().Select(m => " [" + (m.Groups[1].Value.ToLowerInvariant() == "img" ? "image " : "frame ") + m.Groups[2].Value + "]");
                    return "(html) " + (text.Length > 80 ? text.Substring(0, 80) + "..." : text) + string.Concat(frames);
                default:
                    return source.ToString();
            }
        }

        /// <summary>A file in the app's own data folder is shown by its path inside it.</summary>
        private static string AppFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.Path.IsPathRooted(path))
                return path;
            var data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (data.Length > 0 && path.StartsWith(data.TrimEnd('/', '\\') + "/", StringComparison.Ordinal))
                return path.Substring(data.TrimEnd('/', '\\').Length + 1);
            return path;
        }

        /// <summary>An image source shown by a view that is not a Forms Image (an image control of a package).</summary>
        private static ImageSource ImageSourceOf(View view)
        {
            var property = view.GetType().GetProperty("Source", BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !typeof(ImageSource).IsAssignableFrom(property.PropertyType))
                return null;
            return property.GetValue(view) as ImageSource;
        }

        private static bool Shown(Element element) =>
            !(element is VisualElement visual) || (visual.IsVisible && visual.Opacity > 0);

        /// <summary>Prints the screen as it is now (on the UI thread).</summary>
        private string Render()
        {
            var p = new Printer();
            if (App == null)
            {
                p.Raw("(the phone shows no app yet)");
            }
            else if (appClosed || IsActivityClosed())
            {
                p.Raw("(home screen: the app is closed)");
            }
            else
            {
                var layers = Layers();
                int popups = layers.Count - 1;
                PrintPage(p, layers[0], popups > 0);
                for (int i = 1; i < layers.Count; i++)
                {
                    p.Raw($"== popup: {layers[i].GetType().Name}" + (i < layers.Count - 1 ? " (covered)" : ""));
                    if (i == layers.Count - 1)
                        PrintContent(p, layers[i], 0);
                }
            }
            PrintDialogs(p);
            PrintPhone(p);
            lines = p.Lines;
            return p.Out.ToString();
        }

        private static bool IsActivityClosed() => Phone.CurrentActivity == null;

        private void PrintPage(Printer p, Page root, bool covered)
        {
            var chain = new List<Page>();
            Chain(root, chain, true);
            var shown = chain.LastOrDefault(page => !(page is FlyoutPage) && !(page is NavigationPage) && !(page is MultiPage<Page>)) ?? chain.Last();
            var flyout = chain.OfType<FlyoutPage>().LastOrDefault();
            bool drawerOpen = flyout != null && flyout.IsPresented;
            var inDetail = drawerOpen ? Detail(flyout) : chain;
            var leaf = inDetail.LastOrDefault(page => !(page is FlyoutPage) && !(page is NavigationPage) && !(page is MultiPage<Page>)) ?? inDetail.Last();
            var navigation = inDetail.OfType<NavigationPage>().LastOrDefault();
            bool hasBar = navigation != null && NavigationPage.GetHasNavigationBar(leaf);

            // The bar shows the title of the navigation's current page (a tabbed page's own title, not its tab's).
            var titled = navigation?.CurrentPage ?? leaf;
            var title = new StringBuilder("== ");
            title.Append(OneLine(titled.Title).Length > 0 ? OneLine(titled.Title) + " " : "");
            title.Append('[').Append(titled.GetType().Name).Append(titled != leaf ? "/" + leaf.GetType().Name : "").Append(']');
            if (hasBar && navigation.StackDepth > 1 && NavigationPage.GetHasBackButton(leaf))
                title.Append("  <back");
            else if (flyout != null && flyout.Detail != null && (navigation == null || navigation.StackDepth <= 1))
                title.Append("  =menu");
            if (drawerOpen)
                title.Append("  (drawer open)");
            if (covered)
                title.Append("  (covered)");
            p.Raw(title.ToString());
            if (covered)
                return;

            if (!drawerOpen)
            {
                if (hasBar)
                {
                    var titleView = NavigationPage.GetTitleView(leaf);
                    if (titleView != null && Shown(titleView))
                        Visit(p, titleView, 0);
                }
                PrintToolbar(p, inDetail);
                foreach (var tabs in inDetail.OfType<MultiPage<Page>>())
                    foreach (var tab in tabs.Children)
                    {
                        var line = p.Add("tab", OneLine(tab.Title) + (tab == tabs.CurrentPage ? " *" : ""), tab);
                        line.Tabs = tabs;
                        line.Tab = tab;
                    }
                PrintContent(p, leaf, 0);
            }
            else
            {
                p.Raw("== drawer [" + flyout.Flyout.GetType().Name + "]");
                var drawer = new List<Page>();
                Chain(flyout.Flyout, drawer, true);
                PrintContent(p, drawer.Last(), 0);
            }
        }

        private static List<Page> Detail(FlyoutPage flyout)
        {
            var chain = new List<Page> { flyout };
            Chain(flyout.Detail, chain, false);
            return chain;
        }

        private static void PrintToolbar(Printer p, List<Page> chain)
        {
            foreach (var page in chain)
                foreach (var item in page.ToolbarItems)
                {
                    var text = OneLine(item.Text);
                    if (text.Length == 0)
                        text = SourceText(item.IconImageSource) ?? "";
                    var line = p.Add("toolbar", text + (item.IsEnabled ? "" : " (disabled)"), item);
                    line.Toolbar = item;
                }
        }

        private void PrintContent(Printer p, Page page, int indent)
        {
            if (page is ContentPage content)
            {
                if (content.Content != null && Shown(content.Content))
                    Visit(p, content.Content, indent);
            }
            else
            {
                foreach (var child in ((IElementController)page).LogicalChildren)
                    if (!(child is Page) && Shown(child))
                        Visit(p, child, indent);
            }
        }

        private void Visit(Printer p, Element element, int indent)
        {
            if (!Shown(element))
                return;
            int before = p.Lines.Count;
            string disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    var text = OneLine(Transform(TextOf(label), label.TextTransform, false));
                    if (text.Length > 0)
                        p.Add("label", text, label, indent);
                    break;
                case Button button:
                    var buttonText = Transform(button.Text, button.TextTransform, true);
                    if (buttonText.Length == 0)
                        buttonText = SourceText(button.ImageSource) ?? "";
                    p.Add("button", buttonText + disabled, button, indent);
                    break;
                case ImageButton imageButton:
                    p.Add("image button", (SourceText(imageButton.Source) ?? "") + disabled, imageButton, indent);
                    break;
                case Entry entry:
                    p.Add("entry", Field(entry.Placeholder, entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text) + disabled, entry, indent);
                    break;
                case Editor editor:
                    p.Add("editor", Field(editor.Placeholder, editor.Text) + disabled, editor, indent);
                    break;
                case SearchBar search:
                    p.Add("search", Field(search.Placeholder, search.Text) + disabled, search, indent);
                    break;
                case Picker picker:
                    var items = picker.Items.Select(OneLine).ToList();
                    var choice = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "";
                    var shownItems = string.Join(" | ", items.Take(12)) + (items.Count > 12 ? $" | ... ({items.Count} items)" : "");
                    p.Add("picker", Field(picker.Title, choice) + "  {" + shownItems + "}" + disabled, picker, indent);
                    break;
                case DatePicker date:
                    // The date is always printed as yyyy-MM-dd and the picker's Format property is
                    // not read, unlike Xamarin.Forms on Android, which shows the date formatted
                    // with DatePicker.Format (short date, "d", by default).
                    p.Add("date", date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + disabled, date, indent);
                    break;
                case TimePicker time:
                    // The time is always printed as 24-hour HH:mm and the picker's Format property
                    // is not read, unlike Xamarin.Forms on Android, which shows the time formatted
                    // with TimePicker.Format (short time, "t", by default, so the hours can follow
                    // the phone's culture).
                    p.Add("time", DateTime.Today.Add(time.Time).ToString("HH:mm", CultureInfo.InvariantCulture) + disabled, time, indent);
                    break;
                case Switch toggle:
                    p.Add("switch", (toggle.IsToggled ? "on" : "off") + disabled, toggle, indent);
                    break;
                case CheckBox check:
                    p.Add("checkbox", (check.IsChecked ? "[x]" : "[ ]") + disabled, check, indent);
                    break;
                case Slider slider:
                    p.Add("slider", string.Format(CultureInfo.InvariantCulture, "{0} ({1}..{2})", slider.Value, slider.Minimum, slider.Maximum) + disabled, slider, indent);
                    break;
                case Stepper stepper:
                    p.Add("stepper", string.Format(CultureInfo.InvariantCulture, "{0}", stepper.Value) + disabled, stepper, indent);
                    break;
                case Image image:
                    var source = SourceText(image.Source);
                    if (source != null)
                        p.Add("image", source, image, indent);
                    break;
                case WebView web:
                    p.Add("web", SourceText(web.Source) ?? "", web, indent);
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        p.Add("busy", "", indicator, indent);
                    break;
                case ProgressBar progress:
                    p.Add("progress", string.Format(CultureInfo.InvariantCulture, "{0:0}%", progress.Progress * 100), progress, indent);
                    break;
                case ListView list:
                    PrintList(p, list, indent);
                    break;
                case BoxView _:
                    break;
                default:
                    if (element is View view && !(view is Layout) && ImageSourceOf(view) is ImageSource imageSource)
                    {
                        p.Add("image", SourceText(imageSource) ?? "", view, indent);
                        break;
                    }
                    foreach (var child in Children(element))
                        Visit(p, child, indent);
                    break;
            }
            // Something one can tap that shows nothing else (a coloured box, an empty frame with a gesture).
            if (p.Lines.Count == before && element is View tappable && HasTap(tappable))
                p.Add("tap area", "", tappable, indent);
        }

        private static string Field(string placeholder, string text)
        {
            var label = OneLine(placeholder);
            return ((label.Length > 0 ? "[" + label + "] " : "") + OneLine(text)).TrimEnd();
        }

        private static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>Children in reading order: a grid's cells top to bottom, left to right.</summary>
        private static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is Grid || element is AbsoluteLayout || element is RelativeLayout)
                return children.Select((c, i) => (c, i))
                    .OrderBy(t => t.c is VisualElement v ? Math.Round(v.Y) : 0)
                    .ThenBy(t => t.c is VisualElement v ? Math.Round(v.X) : 0)
                    .ThenBy(t => t.i)
                    .Select(t => t.c);
            return children;
        }

        private void PrintList(Printer p, ListView list, int indent)
        {
            var rows = Rows(list);
            int count = rows.Count(r => !r.Header);
            var native = RendererOf(list)?.TouchView;
            var notes = new List<string> { count + (count == 1 ? " row" : " rows") };
            if (list.IsRefreshing)
                notes.Add("refreshing");
            if (native != null && native.VerticalScrollBarEnabled && list.VerticalScrollBarVisibility != ScrollBarVisibility.Never)
                notes.Add("scroll bar");
            var line = p.Add("list", "(" + string.Join(", ", notes) + ")", list, indent);
            line.List = list;
            if (list.HeaderElement != null && Shown(list.HeaderElement))
                Visit(p, list.HeaderElement, indent + 1);
            foreach (var row in rows)
            {
                if (row.Cell == null)
                    continue;
                if (row.Header)
                {
                    var headerText = CellText(row.Cell);
                    p.Note("group: " + (headerText ?? ""), indent + 1);
                    if (row.Cell is ViewCell headerCell && headerCell.View != null && headerText == null)
                        Visit(p, headerCell.View, indent + 2);
                    continue;
                }
                p.Note("row " + row.Global + ":", indent + 1);
                PrintCell(p, row.Cell, indent + 2);
            }
            if (list.FooterElement != null && Shown(list.FooterElement))
                Visit(p, list.FooterElement, indent + 1);
        }

        /// <summary>The text of a text or image cell; null for other cells.</summary>
        private static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell text:
                    return OneLine(text.Text) + (string.IsNullOrWhiteSpace(text.Detail) ? "" : " / " + OneLine(text.Detail));
                default:
                    return null;
            }
        }

        private void PrintCell(Printer p, Cell cell, int indent)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    if (viewCell.View != null)
                        Visit(p, viewCell.View, indent);
                    break;
                case ImageCell image:
                    if (image.ImageSource != null)
                        p.Add("image", SourceText(image.ImageSource), cell, indent);
                    p.Add("label", CellText(cell), cell, indent);
                    break;
                case TextCell _:
                    p.Add("label", CellText(cell), cell, indent);
                    break;
                case SwitchCell switchCell:
                    p.Add("switch", OneLine(switchCell.Text) + " " + (switchCell.On ? "on" : "off"), cell, indent);
                    break;
                case EntryCell entryCell:
                    p.Add("entry", OneLine(entryCell.Label) + " " + Field(entryCell.Placeholder, entryCell.Text), cell, indent);
                    break;
            }
        }

        private void PrintDialogs(Printer p)
        {
            object top;
            lock (sync)
                top = dialogs.LastOrDefault();
            switch (top)
            {
                case AlertArguments alert:
                    p.Raw("** alert: " + OneLine(alert.Title));
                    if (!string.IsNullOrWhiteSpace(alert.Message))
                        p.Raw("   " + OneLine(alert.Message));
                    p.Raw("   answer: " + string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(OneLine)));
                    break;
                case ActionSheetArguments sheet:
                    p.Raw("** choose: " + OneLine(sheet.Title));
                    var buttons = new List<string>();
                    if (sheet.Destruction != null)
                        buttons.Add(sheet.Destruction);
                    buttons.AddRange(sheet.Buttons ?? Enumerable.Empty<string>());
                    if (sheet.Cancel != null)
                        buttons.Add(sheet.Cancel);
                    p.Raw("   answer: " + string.Join(" | ", buttons.Select(OneLine)));
                    break;
                case PromptArguments prompt:
                    p.Raw("** prompt: " + OneLine(prompt.Title));
                    if (!string.IsNullOrWhiteSpace(prompt.Message))
                        p.Raw("   " + OneLine(prompt.Message));
                    p.Raw("   answer: the text, or " + OneLine(prompt.Cancel) + (prompt.Placeholder != null ? "  [" + OneLine(prompt.Placeholder) + "]" : ""));
                    break;
                case PickerDialog dialog:
                    switch (dialog.Element)
                    {
                        case DatePicker date:
                            // The open date dialog also prints the date as yyyy-MM-dd and ignores
                            // DatePicker.Format, unlike the Android date dialog, which shows the
                            // date in the phone's own calendar view.
                            p.Raw("** date picker: " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                            p.Raw("   answer: a date (yyyy-MM-dd) | Cancel");
                            break;
                        case TimePicker time:
                            // The open time dialog prints the time as 24-hour HH:mm and ignores
                            // TimePicker.Format, unlike the Android time dialog, which shows a
                            // clock or spinner view.
                            p.Raw("** time picker: " + DateTime.Today.Add(time.Time).ToString("HH:mm", CultureInfo.InvariantCulture));
                            p.Raw("   answer: a time (HH:mm) | Cancel");
                            break;
                        case Picker picker:
                            p.Raw("** picker: " + OneLine(picker.Title));
                            p.Raw("   answer: " + string.Join(" | ", picker.Items.Select(OneLine).Concat(new[] { "Cancel" })));
                            break;
                    }
                    break;
            }
        }

        private void PrintPhone(Printer p)
        {
            List<string> fresh;
            lock (sync)
            {
                fresh = news.ToList();
                news.Clear();
            }
            foreach (var item in fresh)
                p.Raw("phone: " + item);
            PrintTray(p);
        }
    }
}
