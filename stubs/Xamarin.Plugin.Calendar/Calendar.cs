// Stand-in for Xamarin.Plugin.Calendar: a month calendar with events per day. It keeps the month it
// shows, the selected date and the events. Its content is the header template, bound to the
// calendar (month, year, previous and next month), then the selected day's events, each from the
// event template, or the empty template when the day has none. A tap on a day (TapDate) selects it
// and runs DayTappedCommand. No day grid is drawn: there is no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace Xamarin.Plugin.Calendar.Controls
{
    public class Calendar : ContentView
    {
        public static readonly BindableProperty EventsProperty = BindableProperty.Create(nameof(Events), typeof(EventCollection), typeof(Calendar),
            propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).ShowEvents());

        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime), typeof(Calendar),
            DateTime.Today, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).ShowEvents());

        public static readonly BindableProperty MonthYearProperty = BindableProperty.Create(nameof(MonthYear), typeof(DateTime), typeof(Calendar),
            DateTime.Today, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var calendar = (Calendar)bindable;
                calendar.Year = calendar.MonthYear.Year;
                calendar.OnPropertyChanged(nameof(MonthText));
            });

        public static readonly BindableProperty YearProperty = BindableProperty.Create(nameof(Year), typeof(int), typeof(Calendar),
            DateTime.Today.Year, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var calendar = (Calendar)bindable;
                calendar.MonthYear = calendar.MonthYear.AddYears((int)newValue - calendar.MonthYear.Year);
            });

        public static readonly BindableProperty DayTappedCommandProperty = CommandProperty(nameof(DayTappedCommand));
        /// <summary>
        /// No swipe is detected in this stub, so SwipeLeftCommand, SwipeRightCommand and
        /// SwipeUpCommand are stored but never executed; the plugin runs them when the user swipes
        /// over the calendar.
        /// </summary>
        public static readonly BindableProperty SwipeLeftCommandProperty = CommandProperty(nameof(SwipeLeftCommand));
        public static readonly BindableProperty SwipeRightCommandProperty = CommandProperty(nameof(SwipeRightCommand));
        public static readonly BindableProperty SwipeUpCommandProperty = CommandProperty(nameof(SwipeUpCommand));

        private readonly ContentView _header = new ContentView();
        private readonly StackLayout _events = new StackLayout();
        private DataTemplate _headerSectionTemplate;
        private DataTemplate _eventTemplate;
        private DataTemplate _emptyTemplate;

        public Calendar()
        {
            PrevMonthCommand = new Command(() => MonthYear = MonthYear.AddMonths(-1));
            NextMonthCommand = new Command(() => MonthYear = MonthYear.AddMonths(1));
            Content = new StackLayout { Children = { _header, _events } };
        }

        public EventCollection Events
        {
            get => (EventCollection)GetValue(EventsProperty);
            set => SetValue(EventsProperty, value);
        }

        public DateTime SelectedDate
        {
            get => (DateTime)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        /// <summary>The month shown.</summary>
        public DateTime MonthYear
        {
            get => (DateTime)GetValue(MonthYearProperty);
            set => SetValue(MonthYearProperty, value);
        }

        public int Year
        {
            get => (int)GetValue(YearProperty);
            set => SetValue(YearProperty, value);
        }

        public string MonthText => MonthYear.ToString("MMMM", CultureInfo.CurrentCulture);

        public ICommand PrevMonthCommand { get; }

        public ICommand NextMonthCommand { get; }

        public ICommand DayTappedCommand
        {
            get => (ICommand)GetValue(DayTappedCommandProperty);
            set => SetValue(DayTappedCommandProperty, value);
        }

        public ICommand SwipeLeftCommand
        {
            get => (ICommand)GetValue(SwipeLeftCommandProperty);
            set => SetValue(SwipeLeftCommandProperty, value);
        }

        public ICommand SwipeRightCommand
        {
            get => (ICommand)GetValue(SwipeRightCommandProperty);
            set => SetValue(SwipeRightCommandProperty, value);
        }

        public ICommand SwipeUpCommand
        {
            get => (ICommand)GetValue(SwipeUpCommandProperty);
            set => SetValue(SwipeUpCommandProperty, value);
        }

        /// <summary>The days of the month shown that have events, in order.</summary>
        public IEnumerable<DateTime> MarkedDates =>
            (Events ?? new EventCollection())
                .Where(e => e.Key.Year == MonthYear.Year && e.Key.Month == MonthYear.Month && e.Value?.Count > 0)
                .Select(e => e.Key)
                .OrderBy(d => d);

        /// <summary>Built with the calendar as its binding context.</summary>
        public DataTemplate HeaderSectionTemplate
        {
            get => _headerSectionTemplate;
            set
            {
                _headerSectionTemplate = value;
                _header.Content = (View)value?.CreateContent();
                if (_header.Content != null)
                    _header.Content.BindingContext = this;
            }
        }

        public DataTemplate EventTemplate
        {
            get => _eventTemplate;
            set
            {
                _eventTemplate = value;
                ShowEvents();
            }
        }

        public DataTemplate EmptyTemplate
        {
            get => _emptyTemplate;
            set
            {
                _emptyTemplate = value;
                ShowEvents();
            }
        }

        /// <summary>
        /// In this stub these appearance settings are plain properties: bindings can't target them,
        /// and no code here reads them because no day grid is drawn. In the plugin they are
        /// bindable properties that style the month grid, day cells and event indicators.
        /// </summary>
        public bool AnimateCalendar { get; set; }
        public float DayViewCornerRadius { get; set; }
        public double DayViewSize { get; set; }
        public Color DaysTitleColor { get; set; }
        public double DaysTitleHeight { get; set; }
        public string DaysTitleMaximumLength { get; set; }
        public Color DeselectedDayTextColor { get; set; }
        public bool DisableSwipeDetection { get; set; }
        public Color EventIndicatorColor { get; set; }
        public Color EventIndicatorSelectedColor { get; set; }
        public Color EventIndicatorSelectedTextColor { get; set; }
        public Color EventIndicatorTextColor { get; set; }
        public string EventIndicatorType { get; set; }
        public Color MonthLabelColor { get; set; }
        public Color OtherMonthDayColor { get; set; }
        public bool OtherMonthDayIsVisible { get; set; }
        public Color SelectedDateColor { get; set; }
        public string SelectedDateTextFormat { get; set; }
        public Color SelectedDayBackgroundColor { get; set; }
        public Color SelectedDayTextColor { get; set; }
        public bool ShowYearPicker { get; set; }
        public bool SwipeToChangeMonthEnabled { get; set; }
        public bool SwipeUpToHideEnabled { get; set; }
        public Color TodayFillColor { get; set; }
        public Color TodayOutlineColor { get; set; }
        public Color YearLabelColor { get; set; }

        /// <summary>A tap on a day: its month shows, it becomes the selected date, DayTappedCommand follows.</summary>
        public void TapDate(DateTime date)
        {
            MonthYear = new DateTime(date.Year, date.Month, 1);
            SelectedDate = date.Date;
            if (DayTappedCommand?.CanExecute(date) == true)
                DayTappedCommand.Execute(date);
        }

        private static BindableProperty CommandProperty(string name) =>
            BindableProperty.Create(name, typeof(ICommand), typeof(Calendar));

        private void ShowEvents()
        {
            _events.Children.Clear();
            ICollection dayEvents = null;
            Events?.TryGetValue(SelectedDate.Date, out dayEvents);
            if (dayEvents == null || dayEvents.Count == 0)
            {
                if (EmptyTemplate?.CreateContent() is View empty)
                    _events.Children.Add(empty);
                return;
            }
            foreach (var item in dayEvents)
                if (EventTemplate?.CreateContent() is View view)
                {
                    view.BindingContext = item;
                    _events.Children.Add(view);
                }
        }
    }
}
