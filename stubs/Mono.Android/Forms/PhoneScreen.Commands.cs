// Part of the phone's screen stand-in (see PhoneScreen.cs): the user's commands. Each one acts as a finger or
// the phone's keys would, waits until the phone has settled, and returns the screen as printed then.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed partial class PhoneScreen
    {
        /// <summary>The commands a user types, one a line (see Run).</summary>
        public const string Help =
            "show | tap N | tap TEXT | type N TEXT | pick N ITEM | toggle N | row N I | longpress N | refresh N | more N | " +
            "back | menu | answer TEXT | file PATH | network on|off | permissions allow|deny | open N | sleep | resume | wait MS | quit";

        /// <summary>Runs one typed command line and returns what the screen shows then (or the problem, then the screen).</summary>
        public string Run(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            if (line.Length == 0)
                return Show();
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "show":
                        return Show();
                    case "tap":
                        return int.TryParse(rest, NumberStyles.None, CultureInfo.InvariantCulture, out var tapped) ? Tap(tapped) : Tap(rest);
                    case "type":
                        var (typeLine, text) = NumberAndText(rest, true);
                        return Type(typeLine, text);
                    case "pick":
                        var (pickLine, item) = NumberAndText(rest, false);
                        return Pick(pickLine, item);
                    case "toggle":
                        return Toggle(Number(rest));
                    case "row":
                        var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length != 2)
                            throw new ScreenException("usage: row N I");
                        return Row(Number(parts[0]), Number(parts[1]));
                    case "longpress":
                        return LongPress(Number(rest));
                    case "refresh":
                        return Refresh(Number(rest));
                    case "more":
                        return More(Number(rest));
                    case "back":
                        return Back();
                    case "menu":
                        return Menu();
                    case "answer":
                        return Answer(rest);
                    case "file":
                        return File(rest);
                    case "network":
                        if (rest != "on" && rest != "off")
                            throw new ScreenException("usage: network on|off");
                        return Network(rest == "on");
                    case "permissions":
                        if (rest != "allow" && rest != "deny")
                            throw new ScreenException("usage: permissions allow|deny");
                        return Permissions(rest == "allow");
                    case "open":
                        return Open(Number(rest));
                    case "sleep":
                        return Sleep();
                    case "resume":
                        return Resume();
                    case "wait":
                        return Wait(Number(rest));
                    case "quit":
                        Quit();
                        return "";
                    case "help":
                        return Help + "\n" + Text;
                    default:
                        throw new ScreenException("unknown command: " + verb + "\ncommands: " + Help);
                }
            }
            catch (ScreenException e)
            {
                return "?? " + e.Message + "\n" + Text;
            }
        }

        private static int Number(string text)
        {
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var number))
                throw new ScreenException("a number is needed, not '" + text + "'");
            return number;
        }

        private static (int, string) NumberAndText(string rest, bool textMayBeEmpty)
        {
            var space = rest.IndexOf(' ');
            var number = Number(space < 0 ? rest : rest.Substring(0, space));
            var text = space < 0 ? "" : rest.Substring(space + 1);
            if (!textMayBeEmpty && text.Length == 0)
                throw new ScreenException("what to pick?");
            return (number, text);
        }

        // ------------------------------------------------------------------ the commands

        /// <summary>Prints the screen (after the phone settles).</summary>
        public string Show() => Act(() => { }, true, true);

        /// <summary>Taps line N as a finger would.</summary>
        public string Tap(int n) => Act(() => TapLine(LineAt(n)), false);

        /// <summary>Taps the first line whose text is (or else contains) <paramref name="text"/>, ignoring case and spacing.</summary>
        public string Tap(string text) => Act(() => TapLine(LineWith(text)), false);

        /// <summary>Types into the entry, editor or search bar on line N (replacing its text) and presses the keyboard's action key.</summary>
        public string Type(int n, string text) => Act(() =>
        {
            var line = LineAt(n);
            var element = line.Element as VisualElement;
            if (!(element is InputView || element is SearchBar))
                throw new ScreenException($"line {n} is not a text field");
            if (!IsEnabledUp(element))
                throw new ScreenException($"line {n} is disabled");
            Touch(element);
            element.SetValue(VisualElement.IsFocusedPropertyKey, true);
            switch (element)
            {
                case Entry entry:
                    entry.Text = text;
                    ((IEntryController)entry).SendCompleted();
                    break;
                case Editor editor:
                    editor.Text = text;
                    break;
                case SearchBar search:
                    search.Text = text;
                    if (!string.IsNullOrEmpty(text))
                        ((ISearchBarController)search).OnSearchButtonPressed();
                    break;
                case InputView input:
                    input.SetValue(InputView.TextProperty, text);
                    break;
            }
            element.SetValue(VisualElement.IsFocusedPropertyKey, false);
            if (element is Editor done)
                ((IEditorController)done).SendCompleted();
        });

        /// <summary>Chooses <paramref name="item"/> in the picker, date picker (yyyy-MM-dd), time picker (HH:mm) or slider (a number) on line N.</summary>
        public string Pick(int n, string item) => Act(() =>
        {
            var line = LineAt(n);
            if (line.Element is VisualElement visual && !IsEnabledUp(visual))
                throw new ScreenException($"line {n} is disabled");
            if (!Choose(line.Element, item))
                throw new ScreenException($"line {n} is not a picker");
        });

        /// <summary>Sets what the user chose in a picker, date picker, time picker or slider; false for any other element.</summary>
        private static bool Choose(Element element, string item)
        {
            switch (element)
            {
                case Picker picker:
                    var items = picker.Items.ToList();
                    int index = items.FindIndex(i => Same(i, item));
                    if (index < 0)
                        index = items.FindIndex(i => Normal(i).Contains(Normal(item)));
                    if (index < 0 && int.TryParse(item, out var number) && number >= 1 && number <= items.Count)
                        index = number - 1;
                    if (index < 0)
                        throw new ScreenException($"the picker has no item '{item}'");
                    picker.SelectedIndex = index;
                    break;
                case DatePicker date:
                    if (!DateTime.TryParseExact(item, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                        throw new ScreenException("a date is picked as yyyy-MM-dd");
                    if (day < date.MinimumDate || day > date.MaximumDate)
                        throw new ScreenException("the date picker does not offer " + item);
                    date.Date = day;
                    break;
                case TimePicker time:
                    if (!TimeSpan.TryParseExact(item, new[] { "hh\\:mm", "h\\:mm" }, CultureInfo.InvariantCulture, out var clock))
                        throw new ScreenException("a time is picked as HH:mm");
                    time.Time = clock;
                    break;
                case Slider slider:
                    // The finger drags the slider to the value (a number within its range).
                    if (!double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || value < slider.Minimum || value > slider.Maximum)
                        throw new ScreenException($"the slider goes from {slider.Minimum.ToString(CultureInfo.InvariantCulture)} to {slider.Maximum.ToString(CultureInfo.InvariantCulture)}");
                    slider.Value = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>Flips the switch or check box on line N.</summary>
        public string Toggle(int n) => Act(() =>
        {
            var line = LineAt(n);
            if (line.Element is VisualElement visual && !IsEnabledUp(visual))
                throw new ScreenException($"line {n} is disabled");
            switch (line.Element)
            {
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    break;
                case SwitchCell cell:
                    cell.On = !cell.On;
                    break;
                default:
                    throw new ScreenException($"line {n} is not a switch or check box");
            }
        });

        /// <summary>Taps row I (0 first, as printed) of the list on line N.</summary>
        public string Row(int n, int i) => Act(() =>
        {
            var list = LineAt(n).Element as ListView ?? throw new ScreenException($"line {n} is not a list");
            var row = Rows(list).FirstOrDefault(r => !r.Header && r.Global == i) ?? throw new ScreenException($"the list has no row {i}");
            Reveal(list, i);
            // A finger on the middle of the row: the view there takes the touch when it listens for taps.
            if (row.Cell is ViewCell viewCell && viewCell.View != null)
            {
                var view = viewCell.View;
                var hit = HitTest(view, view.Width / 2, view.Height / 2);
                for (var element = hit; element != null && element != viewCell; element = element.Parent)
                    if (TouchView(element))
                        return;
            }
            TapRow(list, row);
        }, false);

        /// <summary>The innermost shown view under the point (relative to <paramref name="view"/>).</summary>
        private static Element HitTest(VisualElement view, double x, double y)
        {
            foreach (var child in ((IElementController)view).LogicalChildren.OfType<VisualElement>().Reverse())
            {
                if (!child.IsVisible || child.InputTransparent || child.Opacity <= 0)
                    continue;
                var b = child.Bounds;
                if (x >= b.X && x < b.X + b.Width && y >= b.Y && y < b.Y + b.Height)
                    return HitTest(child, x - b.X, y - b.Y);
            }
            return view;
        }

        /// <summary>The element takes a touch itself (a native click, a tap gesture or a button): true when it did.</summary>
        private bool TouchView(Element element)
        {
            if (element is VisualElement ve && Touch(ve))
                return true;
            if (element is View view)
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList();
                if (taps.Count > 0)
                {
                    if (IsEnabledUp(view))
                        foreach (var tap in taps)
                            tap.SendTapped(view);
                    return true;
                }
            }
            if (element is Button || element is ImageButton)
            {
                if (IsEnabledUp(element))
                    ((IButtonController)element).SendClicked();
                return true;
            }
            return false;
        }

        /// <summary>Presses line N long (the native view's long click, where the app's renderer listens for it).</summary>
        public string LongPress(int n) => Act(() =>
        {
            var line = LineAt(n);
            for (var element = line.Element; element != null; element = element.Parent)
            {
                var renderer = RendererOf(element);
                if (renderer != null && renderer.TouchView.PerformLongClick())
                    return;
                if (element is Page)
                    break;
            }
        }, false);

        /// <summary>Pulls the list (or pull-to-refresh layout) on or around line N down to refresh it.</summary>
        public string Refresh(int n) => Act(() =>
        {
            for (var element = LineAt(n).Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is ListView list && list.IsPullToRefreshEnabled && list.RefreshAllowed)
                {
                    ((IElementController)list).SetValueFromRenderer(ListView.IsRefreshingProperty, true);
                    ((IListViewController)list).SendRefreshing();
                    return;
                }
                var command = element.GetType().GetProperty("RefreshCommand", BindingFlags.Public | BindingFlags.Instance);
                var refreshing = element.GetType().GetProperty("IsRefreshing", BindingFlags.Public | BindingFlags.Instance);
                if (command != null && typeof(ICommand).IsAssignableFrom(command.PropertyType))
                {
                    var refresh = command.GetValue(element) as ICommand;
                    if (refresh == null || !refresh.CanExecute(null))
                        throw new ScreenException("pulling does not refresh here");
                    if (refreshing != null && refreshing.CanWrite)
                        refreshing.SetValue(element, true);
                    refresh.Execute(null);
                    return;
                }
            }
            throw new ScreenException($"line {n} is not in a list that can be pulled to refresh");
        });

        /// <summary>Scrolls the list on line N to its end: its last row appears.</summary>
        public string More(int n) => Act(() =>
        {
            var list = LineAt(n).Element as ListView ?? throw new ScreenException($"line {n} is not a list");
            var last = Rows(list).Where(r => !r.Header).Select(r => r.Global).DefaultIfEmpty(-1).Max();
            Reveal(list, last);
        });

        /// <summary>The phone's Back key (an open dialog is dismissed first).</summary>
        public string Back() => Act(() =>
        {
            object dialog;
            lock (sync)
                dialog = dialogs.LastOrDefault();
            if (dialog != null)
            {
                Close(dialog, null);
                return;
            }
            Phone.Back();
        }, true, true);

        /// <summary>The drawer's menu button: opens or closes the drawer.</summary>
        public string Menu() => Act(() =>
        {
            var flyout = Drawer() ?? throw new ScreenException("this page has no drawer");
            flyout.IsPresented = !flyout.IsPresented;
        });

        /// <summary>The drawer of the page on screen (the main page or the top modal page), or null.</summary>
        private FlyoutPage Drawer()
        {
            var chain = new List<Page>();
            foreach (var layer in Layers().Take(1))
                Chain(layer, chain, false);
            return chain.OfType<FlyoutPage>().LastOrDefault();
        }

        /// <summary>Answers the open alert, action sheet, prompt or picker dialog with one of its buttons (or, for a prompt, the text; for a picker, the value chosen).</summary>
        public string Answer(string text) => Act(() =>
        {
            object dialog;
            lock (sync)
                dialog = dialogs.LastOrDefault();
            if (dialog == null)
                throw new ScreenException("no dialog is open");
            Close(dialog, text);
        }, true, true);

        /// <summary>The file that the next gallery, camera or file picker returns (an empty path: the user cancels).</summary>
        public string File(string path) => Act(() => Phone.NextFile = string.IsNullOrWhiteSpace(path) ? null : path, true, true);

        /// <summary>Switches the phone's network on or off.</summary>
        public string Network(bool on) => Act(() => Phone.NetworkOn = on, true, true);

        /// <summary>How the user answers the app's next permission prompts: allow or deny.</summary>
        public string Permissions(bool allow) => Act(() => Phone.GrantPermissions = allow, true, true);

        /// <summary>Taps notification N (1 first, as printed) in the tray.</summary>
        public string Open(int n) => Act(() =>
        {
            if (n < 1 || n > Phone.Tray.Count)
                throw new ScreenException($"the tray has no notification {n}");
            Phone.OpenNotification(n - 1);
        }, true, true);

        /// <summary>The user leaves the app (or the screen goes off): the activity pauses and the app sleeps.</summary>
        public string Sleep() => Act(Phone.Sleep, true, true);

        /// <summary>The user comes back: the activity resumes and the app resumes.</summary>
        public string Resume() => Act(Phone.Resume, true, true);

        /// <summary>Waits <paramref name="ms"/> milliseconds, then prints the screen.</summary>
        public string Wait(int ms)
        {
            Thread.Sleep(Math.Max(0, ms));
            return Show();
        }

        /// <summary>The user is done: the session ends.</summary>
        public void Quit() => HasQuit = true;

        // ------------------------------------------------------------------ helpers

        /// <summary>
        /// Runs the action on the UI thread, then lets the phone settle and prints the screen. With dialogs open,
        /// only commands that dialogs allow run (<paramref name="allowedWithDialog"/>).
        /// </summary>
        private string Act(Action action, bool allowedWithDialog = true, bool phoneLevel = false)
        {
            commandRunning = true;
            try
            {
                bool answered = UiThread.TryInvoke(() =>
                {
                    bool dialogOpen;
                    lock (sync)
                        dialogOpen = dialogs.Count > 0;
                    if (dialogOpen && !allowedWithDialog)
                        throw new ScreenException("a dialog is open: answer it (or back)");
                    if (!phoneLevel && (App == null || appClosed || IsActivityClosed()))
                        throw new ScreenException("no app is on the screen");
                    try
                    {
                        action();
                    }
                    catch (ScreenException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        Crash(e);
                    }
                    return true;
                }, SettleLimit, out _);
                if (!answered)
                    return Text = "(the app is not responding: its UI thread is stuck)\n";
                return Print();
            }
            catch (ScreenException)
            {
                Print();
                throw;
            }
            finally
            {
                commandRunning = false;
            }
        }

        /// <summary>Prints the screen as it is this moment, without waiting for the phone to settle.</summary>
        public string Look() =>
            Text = UiThread.TryInvoke(() =>
            {
                SyncUi();
                return Render();
            }, SettleLimit, out var text) ? text : "(the app is not responding: its UI thread is stuck)\n";

        /// <summary>Waits for the phone to settle, then prints the screen.</summary>
        public string Print()
        {
            bool running = commandRunning;
            commandRunning = true;
            try
            {
                InFlight.Settle(SyncUi, QuietTime, MinimumWait, SettleLimit);
                return Look();
            }
            finally
            {
                commandRunning = running;
            }
        }

        private Line LineAt(int n)
        {
            if (n < 1 || n > lines.Count)
                throw new ScreenException($"the screen has no line {n}");
            return lines[n - 1];
        }

        private static string Normal(string text) => OneLine(text).ToLowerInvariant();

        private static bool Same(string a, string b) => Normal(a) == Normal(b);

        private Line LineWith(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new ScreenException("tap what?");
            var wanted = Normal(text);
            return lines.FirstOrDefault(l => Normal(l.Text) == wanted)
                ?? lines.FirstOrDefault(l => Normal(l.Text).Contains(wanted))
                ?? throw new ScreenException($"nothing on the screen reads '{text}'");
        }

        private static bool IsEnabledUp(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled)
                    return false;
            return true;
        }

        /// <summary>A finger on a native view: the renderer's native view gets the click first, where there is one.</summary>
        private bool Touch(Element element)
        {
            var renderer = RendererOf(element);
            return renderer != null && !(element is ListView) && renderer.TouchView.PerformClick();
        }

        private void TapLine(Line line)
        {
            if (line.Toolbar != null)
            {
                if (line.Toolbar.IsEnabled)
                    ((IMenuItemController)line.Toolbar).Activate();
                return;
            }
            if (line.Tab != null)
            {
                line.Tabs.CurrentPage = line.Tab;
                return;
            }
            if (line.Element is ListView)
                throw new ScreenException("tap a row of the list: row N I");
            if (line.Element is Cell cell)
            {
                TapCell(cell);
                return;
            }
            if (line.Element is VisualElement visual && !IsEnabledUp(visual))
                return;
            switch (line.Element)
            {
                case Button button:
                    if (Touch(button))
                        return;
                    ((IButtonController)button).SendPressed();
                    ((IButtonController)button).SendReleased();
                    ((IButtonController)button).SendClicked();
                    return;
                case ImageButton imageButton:
                    if (Touch(imageButton))
                        return;
                    ((IButtonController)imageButton).SendPressed();
                    ((IButtonController)imageButton).SendReleased();
                    ((IButtonController)imageButton).SendClicked();
                    return;
                case InputView _:
                    if (!Touch(line.Element))
                        line.Element.SetValue(VisualElement.IsFocusedPropertyKey, true);
                    return;
                case Switch toggle:
                    if (!Touch(toggle))
                        toggle.IsToggled = !toggle.IsToggled;
                    return;
                case CheckBox check:
                    if (!Touch(check))
                        check.IsChecked = !check.IsChecked;
                    return;
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    throw new ScreenException("choose with: pick N ITEM");
            }
            // Anything else: the touch goes to the innermost view that takes it (a native click, a tap gesture,
            // or the list row the view is in).
            for (var element = line.Element; element != null && !(element is Page); element = element.Parent)
            {
                if (TouchView(element))
                    return;
                if (element is Cell rowCell)
                {
                    TapCell(rowCell);
                    return;
                }
            }
        }

        private void TapCell(Cell cell)
        {
            if (!(cell.Parent is ListView list))
                return;
            var row = Rows(list).FirstOrDefault(r => r.Cell == cell);
            if (row == null || row.Header)
                return;
            TapRow(list, row);
        }

        private static void TapRow(ListView list, ListRow row)
        {
            if (!row.Cell.IsEnabled)
                return;
            var controller = (IListViewController)list;
            if (list.IsGroupingEnabled)
                controller.NotifyRowTapped(row.Group, row.Index, row.Cell);
            else
                controller.NotifyRowTapped(row.Index, row.Cell);
        }

        private void Close(object dialog, string answer)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    if (answer == null)
                        alert.SetResult(false);
                    else if (alert.Accept != null && Same(alert.Accept, answer))
                        alert.SetResult(true);
                    else if (alert.Cancel != null && Same(alert.Cancel, answer))
                        alert.SetResult(false);
                    else
                        throw new ScreenException("the alert's buttons are: " + string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
                    break;
                case ActionSheetArguments sheet:
                    if (answer == null)
                    {
                        sheet.SetResult(sheet.Cancel);
                        break;
                    }
                    var buttons = new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
                    var chosen = buttons.FirstOrDefault(b => Same(b, answer)) ?? throw new ScreenException("the choices are: " + string.Join(" | ", buttons));
                    sheet.SetResult(chosen);
                    break;
                case PromptArguments prompt:
                    prompt.SetResult(answer == null || (prompt.Cancel != null && Same(prompt.Cancel, answer)) ? null : answer);
                    break;
                case PickerDialog picker:
                    // OK sets the value, then (as on Cancel) the picker loses focus, as Android's picker dialogs do.
                    if (answer != null && !Same(answer, "Cancel"))
                        Choose(picker.Element, answer);
                    picker.Element.SetValue(VisualElement.IsFocusedPropertyKey, false);
                    break;
            }
            lock (sync)
                dialogs.Remove(dialog);
        }

        private void PrintTray(Printer p)
        {
            var tray = Phone.Tray;
            for (int i = 0; i < tray.Count; i++)
                p.Raw($"tray {i + 1}: {OneLine(tray[i].Title)}: {OneLine(tray[i].Body)}");
        }

        /// <summary>Forms' handling of the Back key (FormsAppCompatActivity): the top modal page, else an open drawer closes, else the main page.</summary>
        internal bool HandleBackPressed()
        {
            if (App?.MainPage == null)
                return false;
            var modal = App.MainPage.Navigation.ModalStack;
            if (modal.Count > 0)
            {
                if (!modal[modal.Count - 1].SendBackButtonPressed())
                    App.MainPage.Navigation.PopModalAsync();
                return true;
            }
            var drawer = Drawer();
            if (drawer?.IsPresented == true)
            {
                drawer.IsPresented = false;
                return true;
            }
            return App.MainPage.SendBackButtonPressed();
        }
    }
}
