// Stand-in for the Android head and its user: starts App on the host's UI thread, lets it run until
// it is idle, and carries out the screen commands. Program reads them from stdin; the tests call
// them directly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CALVIRIX.Host
{
    public sealed class Driver : IDisposable
    {
        private static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(20);
        private readonly List<string> _events = new List<string>();
        private UiThread _ui;
        private Page _appeared;
        private object _alert;

        private Application App { get; set; }

        /// <summary>The alert or action sheet that waits for an answer, as printed.</summary>
        public string Alert { get; private set; }

        /// <summary>The exceptions that escaped the app: each would close it on a phone.</summary>
        public List<Exception> Crashes { get; } = new List<Exception>();

        /// <summary>
        /// Starts the app as the Android head does, or as from a notification with its text. Fresh
        /// starts with no stored settings, as a new installation.
        /// </summary>
        public string Start(bool fresh = false, string notification = null)
        {
            var settings = Path.Combine(Plugin.Settings.CrossSettings.DataFolder, "settings.json");
            if (fresh && File.Exists(settings))
                File.Delete(settings);
            HttpRequests.Listen();
            _ui = new UiThread();
            _ui.Crashed += ex =>
            {
                Crashes.Add(ex);
                _events.Add("crash: " + ex.GetBaseException().Message);
            };
            Xamarin.Essentials.Launcher.Opened += OnOpened;
            _ui.Invoke(() =>
            {
                Device.PlatformServices = new Platform(_ui);
                Device.Info = new PhoneInfo();
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => OnAlert(alert,
                    $"alert: {alert.Title}: {alert.Message} [{string.Join("] [", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]"));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => OnAlert(sheet,
                    $"choose: {sheet.Title} [{string.Join("] [", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null))}]"));
                App = notification == null ? new App() : new App(true, notification);
                App.PropertyChanging += (sender, e) =>
                {
                    // A new main page replaces everything on screen, the modal pages too.
                    if (e.PropertyName == nameof(Application.MainPage) && App.MainPage != null)
                        while (App.MainPage.Navigation.ModalStack.Count > 0)
                            App.MainPage.Navigation.PopModalAsync(false);
                };
                return 0;
            });
            return Settle();
        }

        /// <summary>Runs one command line and returns what the screen then shows.</summary>
        public string Run(string line)
        {
            line = line.Trim();
            if (_alert != null)
                return Answer(line);
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "show": return Show();
                case "tap": return Tap(rest);
                case "type": return Type(rest);
                case "enter": return Enter(rest);
                case "pick": return Pick(rest);
                case "check": return Check(rest);
                case "date": return Date(rest);
                case "menu": return Menu();
                case "back": return Back();
                case "scan": return Scan(rest);
                case "photo": return Photo(rest);
                case "push": return Push();
                case "refresh": return Refresh();
                default:
                    _events.Add($"unknown command: {command} (show, tap, type, enter, pick, check, date, menu, back, scan, photo, push, refresh, quit)");
                    return Settle();
            }
        }

        public string Show() => Settle();

        public string Tap(string text) => Act(screen =>
        {
            var target = screen.FindTap(text) ?? throw new HostException($"nothing to tap named \"{text}\"");
            target.Tap();
        });

        /// <summary>"field text": the field by number, placeholder or the label before it; a stepper takes a number.</summary>
        public string Type(string fieldAndText) => Act(screen =>
        {
            var (field, text) = Split(screen, fieldAndText, "entry", "editor", "stepper", "search");
            if (field.Element is Entry entry)
                entry.Text = text;
            else if (field.Element is Stepper stepper)
                stepper.Value = double.Parse(text, CultureInfo.InvariantCulture);
            else if (field.Element is SearchBar search)
                search.Text = text;
            else
                ((Editor)field.Element).Text = text;
        });

        /// <summary>The keyboard's enter key in a field: an entry completes, a search bar searches.</summary>
        public string Enter(string name) => Act(screen =>
        {
            var field = screen.FindField(name, "entry", "search") ?? throw new HostException($"no entry or search bar named \"{name}\"");
            if (field.Element is Entry entry)
                entry.SendCompleted();
            else
                ((SearchBar)field.Element).OnSearchButtonPressed();
        });

        public string Pick(string pickerAndItem) => Act(screen =>
        {
            var (field, item) = Split(screen, pickerAndItem, "picker");
            var picker = (Picker)field.Element;
            var index = picker.Items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new HostException($"{field.Name} has no item \"{item}\"");
            picker.SelectedIndex = index;
        });

        public string Check(string name) => Act(screen =>
        {
            var field = screen.FindField(name, "switch", "checkbox", "radio") ?? throw new HostException($"nothing to check named \"{name}\"");
            switch (field.Element)
            {
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
                case CheckBox box: box.IsChecked = !box.IsChecked; break;
                case RadioButton radio: radio.IsChecked = true; break;
            }
        });

        /// <summary>"picker yyyy-MM-dd": sets a date picker, or taps that day on a calendar.</summary>
        public string Date(string pickerAndDate) => Act(screen =>
        {
            var (field, text) = Split(screen, pickerAndDate, "date", "calendar");
            var date = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            switch (field.Element)
            {
                case DatePicker picker: picker.Date = date; break;
                case XamForms.Controls.Calendar calendar: calendar.TapDate(date); break;
                case Xamarin.Plugin.Calendar.Controls.Calendar calendar: calendar.TapDate(date); break;
            }
        });

        public string Menu() => Act(screen =>
        {
            var menu = FindMenu(Top()) ?? throw new HostException("this page has no side menu");
            menu.IsPresented = true;
        });

        /// <summary>The phone's back button.</summary>
        public string Back() => Act(screen =>
        {
            var top = Top();
            var menu = FindMenu(top);
            if (menu != null && menu.IsPresented)
                menu.IsPresented = false;
            else if (!top.SendBackButtonPressed() && App.MainPage.Navigation.ModalStack.Count > 0)
                App.MainPage.Navigation.PopModalAsync();
        });

        /// <summary>The camera shows this text to the scanner view on screen.</summary>
        public string Scan(string text) => Act(screen =>
        {
            var scanner = screen.Items.Select(i => i.Element).OfType<View>()
                .Concat(All(screen.Page)).FirstOrDefault(v => v.IsVisible && v.GetType().GetMethod("Scan", new[] { typeof(string) }) != null)
                ?? throw new HostException("no scanner on screen");
            scanner.GetType().GetMethod("Scan", new[] { typeof(string) }).Invoke(scanner, new object[] { text });
        });

        /// <summary>The gallery's next pick is this file.</summary>
        public string Photo(string file) => Act(screen => Plugin.Media.CrossMedia.NextPick = Path.GetFullPath(file));

        /// <summary>A push notification arrives.</summary>
        public string Push() => Act(screen => MessagingCenter.Send("push", "FCM"));

        /// <summary>The list on screen is pulled down, to refresh it.</summary>
        public string Refresh() => Act(screen =>
        {
            var list = All(screen.Page).OfType<ListView>().FirstOrDefault(l => l.IsVisible && l.IsPullToRefreshEnabled)
                ?? throw new HostException("no list to refresh on screen");
            ((IListViewController)list).SendRefreshing();
        });

        /// <summary>Answers the open alert: accept, cancel, or an action sheet's choice.</summary>
        public string Answer(string answer)
        {
            var alert = _alert;
            if (alert == null)
                return Settle();
            Guard(() =>
            {
                if (alert is AlertArguments question)
                {
                    if (Is(answer, "accept", question.Accept))
                        question.SetResult(true);
                    else if (Is(answer, "cancel", question.Cancel) || question.Accept == null)
                        question.SetResult(false);
                    else
                        throw new HostException("answer accept or cancel");
                }
                else
                {
                    var sheet = (ActionSheetArguments)alert;
                    var choice = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel })
                        .FirstOrDefault(b => b != null && string.Equals(b, answer, StringComparison.OrdinalIgnoreCase));
                    if (choice == null && answer == "cancel")
                        choice = sheet.Cancel;
                    if (choice == null)
                        throw new HostException("answer one of the choices");
                    sheet.SetResult(choice);
                }
                // The answer may have run the app on to its next alert, which stays open.
                if (_alert == alert)
                {
                    _alert = null;
                    Alert = null;
                }
                return 0;
            });
            return Settle();
        }

        public void Dispose()
        {
            Xamarin.Essentials.Launcher.Opened -= OnOpened;
            if (_ui != null)
            {
                _ui.Invoke(() =>
                {
                    MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                    MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
                    return 0;
                });
                _ui.Dispose();
            }
        }

        /// <summary>The page the user sees: a menu that is open, else the top page's leaf.</summary>
        private Page ShownPage() => _ui.Invoke(() =>
        {
            var menu = FindMenu(Top());
            return menu != null && menu.IsPresented ? Leaf(menu.Flyout) : Leaf(Top());
        });

        private string Act(Action<Screen> action)
        {
            Guard(() =>
            {
                action(Host.Screen.Read(ShownPage()));
                return 0;
            });
            return Settle();
        }

        /// <summary>Runs on the UI thread; a command the screen cannot carry out is reported.</summary>
        private void Guard(Func<int> function)
        {
            try
            {
                _ui.Invoke(function);
            }
            catch (HostException ex)
            {
                _events.Add("? " + ex.Message);
            }
            catch (Exception ex)
            {
                Crashes.Add(ex);
                _events.Add("crash: " + ex.GetBaseException().Message);
            }
        }

        private static bool Is(string answer, string word, string button) =>
            string.Equals(answer, word, StringComparison.OrdinalIgnoreCase) ||
            (button != null && string.Equals(answer, button, StringComparison.OrdinalIgnoreCase));

        /// <summary>Splits "name rest" where name is the longest run of words that names a field.</summary>
        private static (ScreenItem Field, string Remainder) Split(Screen screen, string line, params string[] kinds)
        {
            var words = line.Split(' ');
            for (var count = words.Length; count > 0; count--)
            {
                var field = screen.FindField(string.Join(" ", words.Take(count)), kinds);
                if (field != null)
                    return (field, string.Join(" ", words.Skip(count)));
            }
            throw new HostException($"no {string.Join(" or ", kinds)} named in \"{line}\"");
        }

        /// <summary>Lets the app run until idle, shows the page that is now on top, and prints it.</summary>
        private string Settle()
        {
            for (var round = 0; round < 20; round++)
            {
                _ui.WaitIdle(() => _alert != null, IdleTimeout);
                if (!_ui.Invoke(Appear))
                    break;
            }
            var sb = new StringBuilder();
            foreach (var line in _events)
                sb.AppendLine(line);
            _events.Clear();
            sb.Append(_ui.Invoke(() => Host.Screen.Read(ShownPage()).ToString()));
            if (Alert != null)
                sb.AppendLine().Append(Alert);
            return sb.ToString();
        }

        /// <summary>
        /// The platform's part once the app is idle: the pages on screen are live, and the page that
        /// has come on top appears. True when that changed something.
        /// </summary>
        private bool Appear()
        {
            if (App.MainPage == null)
                return false;
            foreach (var page in new[] { App.MainPage }.Concat(App.MainPage.Navigation.ModalStack).SelectMany(Pages))
                page.IsPlatformEnabled = true;
            var shown = Leaf(Top());
            if (shown == _appeared)
                return false;
            _appeared?.SendDisappearing();
            _appeared = shown;
            shown.SendAppearing();
            return true;
        }

        private Page Top() => App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;

        private static FlyoutPage FindMenu(Page page) =>
            page as FlyoutPage ?? (page is NavigationPage navigation ? FindMenu(navigation.CurrentPage) : null);

        private static Page Leaf(Page page)
        {
            switch (page)
            {
                case FlyoutPage menu: return Leaf(menu.Detail);
                case NavigationPage navigation: return Leaf(navigation.CurrentPage);
                case TabbedPage tabs: return Leaf(tabs.CurrentPage);
                default: return page;
            }
        }

        private static IEnumerable<Page> Pages(Page page)
        {
            yield return page;
            var children = page is FlyoutPage menu ? new[] { menu.Flyout, menu.Detail }
                : page is NavigationPage navigation ? navigation.Navigation.NavigationStack
                : page is TabbedPage tabs ? tabs.Children
                : (IEnumerable<Page>)Array.Empty<Page>();
            foreach (var child in children.Where(c => c != null))
                foreach (var inner in Pages(child))
                    yield return inner;
        }

        private static IEnumerable<View> All(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child =>
                (child is View view ? new[] { view } : Array.Empty<View>()).Concat(All(child)));

        private void OnAlert(object alert, string text)
        {
            _alert = alert;
            Alert = text;
        }

        private void OnOpened(Uri uri) => _events.Add("open " + uri);
    }

    public sealed class HostException : Exception
    {
        public HostException(string message) : base(message)
        {
        }
    }
}
