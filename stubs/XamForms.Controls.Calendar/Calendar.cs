// Stand-in for XamForms.Controls.Calendar: a month calendar. It keeps the month it shows, the
// selected date and the special (marked) dates; its title row, the month between two arrows,
// changes the month. A tap on a day (TapDate) selects it and raises DateClicked. No day grid is
// drawn: there is no renderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class Calendar : ContentView
    {
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay);

        public static readonly BindableProperty SpecialDatesProperty =
            BindableProperty.Create(nameof(SpecialDates), typeof(IEnumerable<SpecialDate>), typeof(Calendar));

        private readonly Label _title = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
        private DateTime _startDate;

        public Calendar()
        {
            var previous = new Button { Text = "<" };
            previous.Clicked += (sender, e) => StartDate = StartDate.AddMonths(-1);
            var next = new Button { Text = ">" };
            next.Clicked += (sender, e) => StartDate = StartDate.AddMonths(1);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { previous, _title, next } };
            StartDate = DateTime.Today;
        }

        public event EventHandler DateClicked;

        /// <summary>The month shown, as its first day.</summary>
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = new DateTime(value.Year, value.Month, 1);
                _title.Text = _startDate.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            }
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public IEnumerable<SpecialDate> SpecialDates
        {
            get => (IEnumerable<SpecialDate>)GetValue(SpecialDatesProperty);
            set => SetValue(SpecialDatesProperty, value);
        }

        /// <summary>The special dates of the month shown, in order.</summary>
        public IEnumerable<SpecialDate> MarkedDates =>
            (SpecialDates ?? Enumerable.Empty<SpecialDate>())
                .Where(d => d.Date.Year == StartDate.Year && d.Date.Month == StartDate.Month)
                .OrderBy(d => d.Date);

        public Color DisabledBorderColor { get; set; }
        public bool EnableTitleMonthYearView { get; set; }
        public bool MultiSelectDates { get; set; }
        public int SelectedBorderWidth { get; set; }
        public Color SelectedTextColor { get; set; }
        public bool ShowNumberOfWeek { get; set; }
        public DayOfWeek StartDay { get; set; }
        public Color TitleLabelTextColor { get; set; }
        public double TitleLeftArrowFontSize { get; set; }
        public Color TitleLeftArrowTextColor { get; set; }
        public double TitleRightArrowFontSize { get; set; }

        /// <summary>A tap on a day: its month shows, it becomes the selected date, DateClicked follows.</summary>
        public void TapDate(DateTime date)
        {
            StartDate = date;
            SelectedDate = date.Date;
            DateClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
