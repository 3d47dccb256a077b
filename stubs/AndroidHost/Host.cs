// Stand-in for the Android device: does MainActivity's part (platform set up, elleDor.App
// created and started), shows the visible page as text and carries out a user's typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using elleDor.Interfaces;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public class Host
    {
        private readonly UiQueue _queue = new UiQueue();
        private readonly HashSet<Page> _shown = new HashSet<Page>();
        // As on the device, a page being popped disappears while it is still on the stack.
        private readonly HashSet<NavigationPage> _hooked = new HashSet<NavigationPage>();
        private readonly StringWriter _output = new StringWriter();
        private AlertArguments _alert;
        private ActionSheetArguments _actionSheet;
        private PromptArguments _prompt;

        public elleDor.App App { get; private set; }

        /// <summary>
        /// position: the GPS fix the device reports ("lat,lon"), or null for none.
        /// </summary>
        public Host(string position = null)
        {
            var parts = position?.Split(',');
            // The fix stays the same for the whole run and is parsed with invariant culture, so
            // "48.1,11.6" gives latitude 48.1 and longitude 11.6; a phone's fix comes from its GPS
            // and changes as it moves.
            Plugin.Geolocator.CrossGeolocator.Position = parts == null ? null : new Plugin.Geolocator.Abstractions.Position(
                double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
            Plugin.Media.CrossMedia.PicturesFolder = HostFolders.Pictures;
        }

        /// <summary>
        /// Sets up the platform, creates and starts the app and returns the first page's text.
        /// </summary>
        public string Start()
        {
            // The device is set to German, the app's own language.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            SynchronizationContext.SetSynchronizationContext(_queue);
            _queue.Error = ex => _output.WriteLine("error: " + (ex.InnerException ?? ex).Message);
            Device.PlatformServices = new HostPlatformServices(_queue);
            Device.Info = new HostDeviceInfo();
            // Idiom, flow direction and flags get fixed values here, where on a device
            // Xamarin.Forms takes them from the phone's configuration.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
            DependencyService.Register<IPlatformSpecific, HostPlatformSpecific>();
            DependencyService.Register<IDeviceIdentifier, HostDeviceIdentifier>();
            DependencyService.Register<IFileService, HostFileService>();
            DependencyService.Register<IFileViewer, HostFileViewer>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => _alert = a);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => _actionSheet = a);
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => _prompt = a);
            return Run(() =>
            {
                App = new elleDor.App();
                App.SendStart();
            });
        }

        /// <summary>
        /// Carries out one command and returns what the device shows afterwards.
        /// </summary>
        public string Execute(string line)
        {
            var parts = (line ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            var command = parts[0].ToLowerInvariant();
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (command)
                {
                    case "show": return Run(() => { });
                    case "wait": return Run(() => { }, int.Parse(argument));
                    case "tap": return Run(() => Tap(argument));
                    case "type": return Run(() => TypeText(argument));
                    case "enter": return Run(() => { if (Find(argument) is Editor editor) editor.SendCompleted(); else ((Entry)Find(argument)).SendCompleted(); });
                    case "pick": return Run(() => Pick(argument));
                    case "toggle": return Run(() => Toggle(Find(argument)));
                    case "select": return Run(() => Select(argument));
                    case "scroll": return Run(() => Scroll(argument));
                    case "pull": return Run(() => Pull(argument));
                    case "toolbar": return Run(() => ToolbarItem(argument));
                    case "tab": return Run(() => SelectTab(argument));
                    case "menu": return Run(() => ((FlyoutPage)App.MainPage).IsPresented = true);
                    case "back": return Run(Back);
                    case "answer": return Run(() => Answer(argument));
                    // The typed text is handed to an open scanner as the scanned code instead of
                    // being read from the camera; with no scanner open the command fails.
                    case "scan": return Run(() => { if (!ZXing.Mobile.MobileBarcodeScanner.SupplyCode(argument)) throw new InvalidOperationException("no scanner open"); });
                    case "draw": return Run(() => Draw(argument));
                    default: return "unknown command: " + command + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                return "error: " + ex.Message + Environment.NewLine;
            }
        }

        private string Run(Action action, int minMs = 0)
        {
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(_output));
            try
            {
                _queue.Post(_ => action(), null);
                // Unlike on a phone, time passes only inside Run: queued work, timers and awaits
                // go on until the queue stays empty for 150 ms, so work that waits longer shows up
                // only with a later command such as wait.
                _queue.Drain(150, minMs);
                UpdateAppearing();
                _queue.Drain(150);
                UpdateAppearing();
            }
            finally
            {
                Console.SetOut(console);
            }
            var text = _output.ToString();
            _output.GetStringBuilder().Clear();
            return text + Show();
        }

        /// <summary>
        /// The pages the user sees, outermost first: the top modal page or the main page, then
        /// down through flyout (its menu only when open), navigation and tab pages.
        /// </summary>
        public List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var page = App?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App?.MainPage;
            void Add(Page p)
            {
                if (p == null)
                    return;
                pages.Add(p);
                switch (p)
                {
                    case FlyoutPage flyout:
                        if (flyout.IsPresented)
                            Add(flyout.Flyout);
                        Add(flyout.Detail);
                        break;
                    case NavigationPage navigation: Add(navigation.CurrentPage); break;
                    case TabbedPage tabs: Add(tabs.CurrentPage); break;
                }
            }
            Add(page);
            return pages;
        }

        private void UpdateAppearing()
        {
            var visible = VisiblePages();
            // No renderer raises Appearing and Disappearing here, so they are sent by comparing
            // the visible pages with those shown after the last step: pages that left get
            // Disappearing first, then new ones get IsPlatformEnabled and Appearing.
            foreach (var navigation in visible.OfType<NavigationPage>().Where(n => _hooked.Add(n)))
                ((INavigationPageController)navigation).PopRequested += (sender, e) => { if (_shown.Remove(e.Page)) e.Page.SendDisappearing(); };
            foreach (var page in _shown.Where(p => !visible.Contains(p)).Reverse().ToList())
            {
                _shown.Remove(page);
                page.SendDisappearing();
            }
            foreach (var page in visible.Where(p => !_shown.Contains(p)))
            {
                _shown.Add(page);
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        /// <summary>
        /// The text of the innermost visible page (the menu too when open) and any open alert.
        /// </summary>
        public string Show()
        {
            var text = "";
            foreach (var page in VisiblePages().Where(p => p is ContentPage))
                text += PageText.Show(page);
            var owner = VisiblePages().LastOrDefault(p => p.ToolbarItems.Count > 0 && !(p is ContentPage));
            if (owner != null)
                text += "toolbar: " + string.Join(" | ", owner.ToolbarItems.Select(t => t.Text)) + Environment.NewLine;
            var tabs = VisiblePages().OfType<TabbedPage>().LastOrDefault();
            if (tabs != null)
                text += "tabs: " + string.Join(" | ", tabs.Children.Select(t => (t == tabs.CurrentPage ? "*" : "") + (string.IsNullOrEmpty(t.Title) ? t.GetType().Name : t.Title))) + Environment.NewLine;
            if (_alert != null)
                text += "alert: " + _alert.Title + ": " + _alert.Message + " [" + _alert.Accept + " / " + _alert.Cancel + "]" + Environment.NewLine;
            if (_actionSheet != null)
                text += "action sheet: " + _actionSheet.Title + " [" + string.Join(" | ", _actionSheet.Buttons) + (_actionSheet.Cancel != null ? " | " + _actionSheet.Cancel : "") + "]" + Environment.NewLine;
            if (_prompt != null)
                text += "prompt: " + _prompt.Title + ": " + _prompt.Message + Environment.NewLine;
            return text;
        }

        /// <summary>
        /// The last visible element named so (x:Name or AutomationId) or showing this text: the
        /// newest box lies on top.
        /// </summary>
        public Element Find(string nameOrText)
        {
            var pages = VisiblePages().Where(p => p is ContentPage).ToList();
            var all = pages.SelectMany(p => PageText.Elements(p)).ToList();
            return all.LastOrDefault(e => e.StyleId == nameOrText || e.AutomationId == nameOrText)
                ?? all.LastOrDefault(e => e is Button b && b.Text == nameOrText || e is Cell c && PageText.Texts(c).Contains(nameOrText)
                    || e is View v && v.GestureRecognizers.Count > 0 && PageText.Texts(v).Contains(nameOrText))
                ?? InputBesideLabel(all, nameOrText)
                ?? throw new InvalidOperationException("no element " + nameOrText);
        }

        /// <summary>
        /// An unnamed input is found by the label shown beside it (its trimmed text): in the same
        /// grid row, else the nearest input.
        /// </summary>
        private static Element InputBesideLabel(List<Element> all, string text)
        {
            var label = all.FindLastIndex(e => e is Label l && PageText.Texts(l).Any(t => t.Trim() == text));
            if (label < 0)
                return null;
            var inputs = all.Select((e, i) => (e, i)).Where(x => PageText.IsInput(x.e)).ToList();
            var row = inputs.FirstOrDefault(x => x.e.Parent == all[label].Parent && x.e.Parent is Grid
                && Grid.GetRow((BindableObject)x.e) == Grid.GetRow(all[label]));
            if (row.e != null)
                return row.e;
            return inputs.OrderBy(x => Math.Abs(x.i - label)).Select(x => x.e).FirstOrDefault();
        }

        /// <summary>
        /// A tab shows its page's title, or its icon when the page has none.
        /// </summary>
        private static string TabText(Page page) => page.Title ?? (page.IconImageSource as FileImageSource)?.File;

        private void Tap(string nameOrText)
        {
            var toolbar = VisiblePages().SelectMany(p => p.ToolbarItems).LastOrDefault(t => t.Text == nameOrText);
            var tab = VisiblePages().OfType<TabbedPage>().SelectMany(t => t.Children).LastOrDefault(p => TabText(p) == nameOrText);
            Element element;
            try { element = Find(nameOrText); }
            catch (InvalidOperationException) when (toolbar != null) { ((IMenuItemController)toolbar).Activate(); return; }
            catch (InvalidOperationException) when (tab != null) { ((TabbedPage)tab.Parent).CurrentPage = tab; return; }
            switch (element)
            {
                case Button button: button.SendClicked(); break;
                case ImageButton button: button.SendClicked(); break;
                // With no native list to tap, the cell's non-public OnTapped is called by
                // reflection, which raises the cell's Tapped event.
                case Cell cell: typeof(Cell).GetMethod("OnTapped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(cell, null); break;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                        gesture.SendTapped(view);
                    break;
                default: throw new InvalidOperationException(nameOrText + " cannot be tapped");
            }
        }

        private void TypeText(string argument)
        {
            var parts = argument.Split(' ', 2);
            var text = parts.Length > 1 ? parts[1] : "";
            switch (Find(parts[0]))
            {
                case Entry entry: entry.Text = text; break;
                case Editor editor: editor.Text = text; break;
                default: throw new InvalidOperationException(parts[0] + " takes no text");
            }
        }

        private void Pick(string argument)
        {
            var parts = argument.Split(' ', 2);
            var value = parts.Length > 1 ? parts[1] : "";
            var element = Find(parts[0]);
            if (element is DatePicker date)
            {
                date.Date = DateTime.Parse(value, CultureInfo.InvariantCulture);
                return;
            }
            if (element is TimePicker time)
            {
                time.Time = TimeSpan.Parse(value, CultureInfo.InvariantCulture);
                return;
            }
            var picker = (Picker)element;
            var items = ((System.Collections.IEnumerable)picker.ItemsSource ?? picker.Items).Cast<object>().ToList();
            var index = items.FindIndex(i => PageText.ItemText(picker, i) == value);
            // The picker's dialog takes the focus while open and gives it back when closed.
            ((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            picker.SelectedIndex = index >= 0 ? index : int.Parse(value);
            ((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        private static void Toggle(Element element)
        {
            switch (element)
            {
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
                case CheckBox check: check.IsChecked = !check.IsChecked; break;
                default: throw new InvalidOperationException("nothing to toggle");
            }
        }

        private void Select(string argument)
        {
            var parts = argument.Split(' ');
            var index = int.Parse(parts[1]);
            switch (Find(parts[0]))
            {
                case CollectionView list:
                    if (list.SelectionMode == SelectionMode.None)
                        throw new InvalidOperationException(parts[0] + " cannot be selected");
                    list.SelectedItem = PageText.Rows(list).ElementAt(index).BindingContext;
                    break;
                case ListView list:
                    list.NotifyRowTapped(index, (Cell)list.TemplatedItems[index]);
                    break;
                default: throw new InvalidOperationException(parts[0] + " is no list");
            }
        }

        /// <summary>
        /// Scrolls a list to its end, as a user does to load the next page.
        /// </summary>
        private void Scroll(string name)
        {
            var list = (CollectionView)Find(name);
            var last = PageText.Rows(list).Count() - 1;
            // The scroll is made up, not measured: with 20 rows, last is 19, so the first visible
            // index is 14 and the centre is 17; VerticalDelta is always 100, a downward scroll.
            list.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = Math.Max(0, last - 5), CenterItemIndex = Math.Max(0, last - 2), LastVisibleItemIndex = last, VerticalDelta = 100 });
        }

        /// <summary>
        /// Pulls a list down, as a finger does: the RefreshView that holds it starts refreshing,
        /// which raises its Refreshing event and runs its command.
        /// </summary>
        private void Pull(string name)
        {
            var refresh = Find(name) is ItemsView list ? list.Parent as RefreshView : null;
            (refresh ?? throw new InvalidOperationException("no list " + name + " in a refresh view")).IsRefreshing = true;
        }

        /// <summary>
        /// A tab is named by its title, or by its icon's file name when it shows only an icon.
        /// </summary>
        private void ToolbarItem(string text)
        {
            var item = VisiblePages().SelectMany(p => p.ToolbarItems).LastOrDefault(t => t.Text == text)
                ?? throw new InvalidOperationException("no toolbar item " + text);
            ((IMenuItemController)item).Activate();
        }

        /// <summary>
        /// Chooses a tab of the innermost tab page by its title, its page type, its icon (e.g.
        /// "stock") or its number.
        /// </summary>
        private void SelectTab(string titleOrIndex)
        {
            var tabs = VisiblePages().OfType<TabbedPage>().LastOrDefault() ?? throw new InvalidOperationException("no tabs");
            tabs.CurrentPage = tabs.Children.FirstOrDefault(p => p.Title == titleOrIndex || p.GetType().Name == titleOrIndex
                || p.IconImageSource is FileImageSource icon && Path.GetFileNameWithoutExtension(icon.File) == titleOrIndex) ?? tabs.Children[int.Parse(titleOrIndex)];
        }

        private async void Back()
        {
            var modal = App.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    await App.MainPage.Navigation.PopModalAsync();
            }
            else if (!App.MainPage.SendBackButtonPressed())
                Console.WriteLine("back: the app would close");
        }

        private void Answer(string text)
        {
            if (_alert != null)
            {
                var alert = _alert;
                _alert = null;
                alert.SetResult(text == alert.Accept);
            }
            else if (_actionSheet != null)
            {
                var sheet = _actionSheet;
                _actionSheet = null;
                sheet.SetResult(text);
            }
            else if (_prompt != null)
            {
                var prompt = _prompt;
                _prompt = null;
                prompt.SetResult(text);
            }
            else if (!Xamarin.Essentials.FilePicker.SupplyPath(text))
                throw new InvalidOperationException("nothing to answer");
        }

        /// <summary>
        /// A finger down at the first point, moved through the others and lifted at the last, on
        /// the view that carries a touch effect. Its page is laid out on the screen first, as a
        /// phone shows it, so the points are in the view's units.
        /// </summary>
        private void Draw(string argument)
        {
            var points = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(','))
                .Select(p => new Point(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture))).ToList();
            var page = VisiblePages().OfType<ContentPage>().LastOrDefault(p => PageText.Elements(p).OfType<View>().Any(v => v.Effects.OfType<TouchEffect>().Any()))
                ?? throw new InvalidOperationException("nothing to draw on");
            var view = PageText.Elements(page).OfType<View>().First(v => v.Effects.OfType<TouchEffect>().Any());
            // Nothing lays pages out here, so a view still at width zero gets its page laid out
            // once on the 360 by 640 scaled screen before the touch points are sent.
            if (view.Width <= 0)
            {
                foreach (var element in PageText.Elements(page).OfType<VisualElement>())
                    element.IsPlatformEnabled = true;
                page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            }
            var effect = view.Effects.OfType<TouchEffect>().First();
            // Every point uses touch id 1, and the last point is sent again as the release, so a
            // single point gives a press and a release at the same place.
            effect.OnTouchAction(view, new TouchActionEventArgs(1, TouchActionType.Pressed, points[0]));
            foreach (var point in points.Skip(1))
                effect.OnTouchAction(view, new TouchActionEventArgs(1, TouchActionType.Moved, point));
            effect.OnTouchAction(view, new TouchActionEventArgs(1, TouchActionType.Released, points.Last()));
        }
    }
}
