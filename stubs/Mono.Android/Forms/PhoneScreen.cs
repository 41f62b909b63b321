// Stand-in for the phone's display and touch screen behind Xamarin.Forms.Platform.Android (part of the
// Mono.Android stand-in): it follows the page a phone would show, sends Appearing/Disappearing and lays pages
// out as the renderers do, creates the renderers the app registers, shows dialogs and what the phone shows
// outside the app, prints all of it as numbered text lines, and takes a user's commands (also as methods).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A command the screen cannot carry out (no such line, wrong kind of line, a dialog in the way...).</summary>
    public sealed class ScreenException : InvalidOperationException
    {
        public ScreenException(string message) : base(message)
        {
        }
    }

    public sealed partial class PhoneScreen
    {
        private const double Width = PhoneDeviceInfo.Width;
        private const double Height = PhoneDeviceInfo.Height;

        private readonly object sync = new object();
        private readonly List<object> dialogs = new List<object>();
        private readonly List<string> news = new List<string>();
        private readonly List<string> crashes = new List<string>();
        private readonly List<Page> appeared = new List<Page>();
        private readonly ConditionalWeakTable<Element, IPhoneRenderer> renderers = new ConditionalWeakTable<Element, IPhoneRenderer>();
        private readonly ConditionalWeakTable<Element, object> noRenderer = new ConditionalWeakTable<Element, object>();
        private readonly ConditionalWeakTable<Cell, object> cellsShown = new ConditionalWeakTable<Cell, object>();
        private readonly ConditionalWeakTable<ListView, ListState> lists = new ConditionalWeakTable<ListView, ListState>();
        private readonly ConditionalWeakTable<WebView, object> webLoaded = new ConditionalWeakTable<WebView, object>();
        private readonly ConditionalWeakTable<VisualElement, object> focusHooked = new ConditionalWeakTable<VisualElement, object>();
        private List<Line> lines = new List<Line>();
        private global::Android.Content.Context context;
        private bool appClosed;
        private bool commandRunning;

        private PhoneScreen()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => AddDialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => AddDialog(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => AddDialog(args));
            Phone.Showed += (kind, text) =>
            {
                lock (sync)
                    news.Add($"[{kind}] {OneLine(text)}");
            };
            UiThread.Crashed += Crash;
            Frame();
        }

        /// <summary>An exception escaped the app's code on the UI thread: on a phone the app would crash. It is shown and kept.</summary>
        private void Crash(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            var full = e.ToString();
            lock (sync)
            {
                if (crashes.Count > 0 && crashes[crashes.Count - 1] == full)
                    return;
                crashes.Add(full);
                news.Add("[crash] " + OneLine($"{e.GetType().Name}: {e.Message}"));
            }
            Console.Error.WriteLine("crash on the UI thread: " + full);
        }

        /// <summary>The phone's screen (made by Forms.Init).</summary>
        public static PhoneScreen Current { get; private set; }

        /// <summary>How long the phone must stay still before the screen is printed.</summary>
        public static TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(250);

        /// <summary>The shortest time the screen waits after a command before it prints.</summary>
        public static TimeSpan MinimumWait { get; set; } = TimeSpan.FromMilliseconds(500);

        /// <summary>The longest the screen waits for the phone to settle after a command.</summary>
        public static TimeSpan SettleLimit { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>The application on the screen (LoadApplication).</summary>
        public Application App { get; private set; }

        /// <summary>The screen as last printed.</summary>
        public string Text { get; private set; } = "";

        /// <summary>Exceptions that escaped the app's UI code (on a phone: crashes), in full.</summary>
        public IReadOnlyList<string> Crashes
        {
            get { lock (sync) return crashes.ToArray(); }
        }

        /// <summary>True once the user ended the session (quit).</summary>
        public bool HasQuit { get; private set; }

        internal static PhoneScreen Create(global::Android.Content.Context context)
        {
            if (Current == null)
                Current = new PhoneScreen();
            if (context != null)
                Current.context = context;
            return Current;
        }

        internal void Load(Application app, global::Android.Content.Context activity)
        {
            context = activity ?? context;
            appClosed = false;
            if (App == app)
                return;
            foreach (var page in appeared.AsEnumerable().Reverse().ToList())
                page.SendDisappearing();
            appeared.Clear();
            lock (sync)
                dialogs.Clear();
            App = app;
            app.PropertyChanging += (s, e) =>
            {
                // Android lets only the UI thread change what the screen shows.
                if (e.PropertyName == nameof(Application.MainPage) && !UiThread.IsCurrent)
                    throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
            };
        }

        /// <summary>The app asked to end (Application.Quit / the platform's QuitApplication).</summary>
        internal void AppQuit() => appClosed = true;

        private void AddDialog(object args)
        {
            lock (sync)
                dialogs.Add(args);
        }

        /// <summary>A phone redraws by itself: while no command runs, the renderer pass runs a few times a second.</summary>
        private void Frame()
        {
            UiThread.PostDelayed(() =>
            {
                try
                {
                    if (!commandRunning)
                        SyncUi();
                }
                finally
                {
                    Frame();
                }
            }, TimeSpan.FromMilliseconds(200));
        }

        // ------------------------------------------------------------------ the renderer pass

        /// <summary>
        /// Brings the app's pages to what a phone's renderers would make of them: the visible pages get
        /// Appearing (and the hidden ones Disappearing), every shown element is platform-enabled, pages are
        /// laid out at the phone's size, list rows are built and the rows on screen appear, web views load,
        /// and the registered renderers are created.
        /// </summary>
        internal void SyncUi()
        {
            if (App == null)
                return;
            try
            {
                SyncPages();
            }
            catch (Exception e)
            {
                Crash(e);
            }
        }

        private void SyncPages()
        {
            for (int pass = 0; pass < 5; pass++)
            {
                var visible = VisiblePages();
                bool changed = false;
                foreach (var page in appeared.AsEnumerable().Reverse().ToList())
                    if (!visible.Contains(page))
                    {
                        appeared.Remove(page);
                        page.SendDisappearing();
                        changed = true;
                    }
                foreach (var page in visible)
                    if (!appeared.Contains(page))
                    {
                        appeared.Add(page);
                        page.IsPlatformEnabled = true;
                        page.SendAppearing();
                        changed = true;
                    }
                foreach (var root in Layers())
                    PreparePage(root, true);
                if (!changed)
                    break;
            }
        }

        /// <summary>The page roots on the screen, bottom first: the main page or the top modal page, then the popups.</summary>
        private List<Page> Layers()
        {
            var layers = new List<Page>();
            if (App?.MainPage == null || appClosed)
                return layers;
            var modal = App.MainPage.Navigation.ModalStack;
            layers.Add(modal.Count > 0 ? modal[modal.Count - 1] : App.MainPage);
            lock (Phone.Popups)
                layers.AddRange(Phone.Popups.Where(p => p != null));
            return layers;
        }

        /// <summary>Every page that is on screen: the chain of each layer (container pages down to the shown page).</summary>
        private List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            foreach (var layer in Layers())
                Chain(layer, pages, true);
            return pages;
        }

        private static void Chain(Page page, List<Page> pages, bool withDrawer)
        {
            if (page == null || pages.Contains(page))
                return;
            pages.Add(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    Chain(flyout.Detail, pages, withDrawer);
                    if (withDrawer && flyout.IsPresented)
                        Chain(flyout.Flyout, pages, withDrawer);
                    break;
                case NavigationPage navigation:
                    Chain(navigation.CurrentPage, pages, withDrawer);
                    break;
                case MultiPage<Page> multi:
                    Chain(multi.CurrentPage, pages, withDrawer);
                    break;
            }
        }

        private void PreparePage(Page page, bool root)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            if (root)
            {
                var bounds = new Rectangle(0, 0, Width, Height);
                if (page.Bounds != bounds)
                    page.Layout(bounds);
            }
            switch (page)
            {
                case FlyoutPage flyout:
                    var detailBounds = new Rectangle(0, 0, Width, Height);
                    var flyoutBounds = new Rectangle(0, 0, Math.Round(Width * 0.8), Height);
                    if (flyout.DetailBounds != detailBounds || flyout.FlyoutBounds != flyoutBounds)
                    {
                        flyout.DetailBounds = detailBounds;
                        flyout.FlyoutBounds = flyoutBounds;
                        flyout.ForceLayout();
                    }
                    PreparePage(flyout.Detail, false);
                    if (flyout.IsPresented)
                        PreparePage(flyout.Flyout, false);
                    break;
                case NavigationPage navigation:
                    PreparePage(navigation.CurrentPage, false);
                    break;
                case MultiPage<Page> multi:
                    PreparePage(multi.CurrentPage, false);
                    break;
                default:
                    if (page.Bounds.Width <= 0 && page.Parent is Page)
                        page.Layout(new Rectangle(0, 0, Width, Height));
                    var titleView = NavigationPage.GetTitleView(page);
                    if (titleView != null)
                    {
                        PrepareTree(titleView);
                        if (titleView.Bounds.Width <= 0)
                        {
                            var size = titleView.Measure(Width, 56, MeasureFlags.IncludeMargins);
                            titleView.Layout(new Rectangle(0, 0, Width, Math.Max(56, size.Request.Height)));
                        }
                    }
                    foreach (var child in ((IElementController)page).LogicalChildren)
                        PrepareTree(child);
                    break;
            }
        }

        private void PrepareTree(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
                EnsureRenderer(visual);
            }
            switch (element)
            {
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    HookPickerFocus((VisualElement)element);
                    break;
                case ListView list:
                    PrepareList(list);
                    return;
                case WebView web:
                    LoadWeb(web);
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                PrepareTree(child);
        }

        private void EnsureRenderer(VisualElement element)
        {
            if (context == null || renderers.TryGetValue(element, out _) || noRenderer.TryGetValue(element, out _))
                return;
            var type = RendererRegistry.RendererFor(element.GetType());
            if (type == null && element is ListView)
                type = typeof(ListViewRenderer);
            if (type == null)
            {
                noRenderer.Add(element, null);
                return;
            }
            var renderer = (IPhoneRenderer)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { context }, null);
            renderers.Add(element, renderer);
            renderer.Attach(element);
        }

        /// <summary>A picker's dialog, open while the user chooses (the picker was focused, e.g. by the app's Focus()).</summary>
        private sealed class PickerDialog
        {
            public VisualElement Element;
        }

        /// <summary>
        /// As Android's picker renderers do, a focus request on a picker, date picker or time picker (shown or hidden)
        /// focuses it and opens its dialog; answering the dialog (or Back) unfocuses it.
        /// </summary>
        private void HookPickerFocus(VisualElement picker)
        {
            if (focusHooked.TryGetValue(picker, out _))
                return;
            focusHooked.Add(picker, null);
            picker.FocusChangeRequested += (s, e) =>
            {
                if (!e.Focus)
                    return;
                e.Result = true;
                picker.SetValue(VisualElement.IsFocusedPropertyKey, true);
                AddDialog(new PickerDialog { Element = picker });
            };
        }

        private IPhoneRenderer RendererOf(Element element) =>
            element != null && renderers.TryGetValue(element, out var renderer) ? renderer : null;

        private void LoadWeb(WebView web)
        {
            var source = web.Source;
            if (source == null)
                return;
            if (webLoaded.TryGetValue(web, out var loaded) && ReferenceEquals(loaded, source))
                return;
            webLoaded.Remove(web);
            webLoaded.Add(web, source);
            string url = source is UrlWebViewSource u ? u.Url : "about:blank";
            var controller = (IWebViewController)web;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            controller.SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            bool ok = !(source is UrlWebViewSource) || Phone.NetworkOn;
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, ok ? WebNavigationResult.Success : WebNavigationResult.Failure));
        }

        // ------------------------------------------------------------------ lists

        private sealed class ListState
        {
            public int Revealed = -1;
            public bool Hooked;
        }

        private sealed class ListRow
        {
            public int Group = -1;
            public int Index;
            public int Global;
            public Cell Cell;
            public bool Header;
        }

        private ListState StateOf(ListView list)
        {
            var state = lists.GetValue(list, _ => new ListState());
            if (!state.Hooked)
            {
                state.Hooked = true;
                // A list whose items are replaced starts again at the top, as a phone's list does.
                ((ITemplatedItemsView<Cell>)list).TemplatedItems.CollectionChanged += (s, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Reset)
                        state.Revealed = -1;
                };
                list.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName)
                        state.Revealed = -1;
                };
            }
            return state;
        }

        /// <summary>The list's rows in display order (group headers included when grouped).</summary>
        private static List<ListRow> Rows(ListView list)
        {
            var rows = new List<ListRow>();
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            int global = 0;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group == null)
                        continue;
                    rows.Add(new ListRow { Group = g, Index = -1, Cell = group.HeaderContent, Header = true, Global = -1 });
                    for (int i = 0; i < group.Count; i++)
                        rows.Add(new ListRow { Group = g, Index = i, Cell = group[i], Global = global++ });
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                    rows.Add(new ListRow { Index = i, Cell = items[i], Global = global++ });
            }
            return rows;
        }

        private void PrepareList(ListView list)
        {
            var state = StateOf(list);
            double width = list.Width > 0 ? list.Width : Width;
            double viewport = list.Height > 0 ? Math.Min(list.Height, Height) : Height;
            double y = 0;
            if (list.HeaderElement != null)
            {
                PrepareTree(list.HeaderElement);
                y += LayoutRowView(list.HeaderElement as View, width, -1);
            }
            foreach (var row in Rows(list))
            {
                if (row.Cell == null)
                    continue;
                double height = PrepareCell(list, row.Cell, width);
                bool onScreen = y < viewport || (!row.Header && row.Global <= state.Revealed);
                y += height;
                // A row cell's Appearing also raises the list's ItemAppearing. The row appears in a frame drawn
                // once the work already posted to the UI thread (such as the app's follow-up to adding the rows)
                // has run; while some waits, it appears in the next frame.
                if (onScreen && !row.Header && !UiThread.HasQueued && !cellsShown.TryGetValue(row.Cell, out _))
                {
                    cellsShown.Add(row.Cell, null);
                    row.Cell.SendAppearing();
                }
            }
            if (list.FooterElement != null)
            {
                PrepareTree(list.FooterElement);
                LayoutRowView(list.FooterElement as View, width, -1);
            }
        }

        private double PrepareCell(ListView list, Cell cell, double width)
        {
            double fixedHeight = !list.HasUnevenRows && list.RowHeight > 0 ? list.RowHeight : cell.Height > 0 ? cell.Height : -1;
            if (cell is ViewCell viewCell && viewCell.View != null)
            {
                PrepareTree(viewCell.View);
                return LayoutRowView(viewCell.View, width, fixedHeight);
            }
            foreach (var child in ((IElementController)cell).LogicalChildren)
                PrepareTree(child);
            return fixedHeight > 0 ? fixedHeight : 48;
        }

        private static double LayoutRowView(View view, double width, double fixedHeight)
        {
            if (view == null)
                return 0;
            double height = fixedHeight;
            if (height <= 0)
            {
                var size = view.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins);
                height = Math.Max(1, size.Request.Height);
            }
            var bounds = new Rectangle(0, 0, width, height);
            if (view.Bounds != bounds)
                view.Layout(bounds);
            return height;
        }

        /// <summary>The list scrolls until row <paramref name="global"/> (or the last row) is on screen.</summary>
        private void Reveal(ListView list, int global)
        {
            var state = StateOf(list);
            state.Revealed = Math.Max(state.Revealed, global);
            PrepareList(list);
        }
    }
}
