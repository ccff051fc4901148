/*
 * Implements a date picker control with three grids: days of a month, months of a year, and
 * sixteen-year pages. LoadCalendar must run first: it seeds the browsing date and the pending pick
 * from SelectedDate and draws the day grid. Header taps move from days to months to years. Cell
 * taps move back down from years to months to days, or set the pending pick. The left and right
 * buttons page whichever grid is active. The private currentSelection field routes every tap to
 * the right case, and Done writes the pending pick back to SelectedDate before raising
 * CloseCalendarTapped.
 */
using PelveTra.Models;

namespace PelveTra.Controls;

public partial class CustomCalendar
{
    #region ---> Bindable Properties
    public static readonly BindableProperty CalendarTitleProperty = BindableProperty.Create(nameof(CalendarTitle), typeof(string), typeof(CustomCalendar));

    public string CalendarTitle
    {
        get => (string)GetValue(CalendarTitleProperty);
        set => SetValue(CalendarTitleProperty, value);
    }

    public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(CustomCalendar));

    public DateTime MinimumDate
    {
        get => (DateTime)GetValue(MinimumDateProperty);
        set => SetValue(MinimumDateProperty, value);
    }

    public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(CustomCalendar));

    public DateTime MaximumDate
    {
        get => (DateTime)GetValue(MaximumDateProperty);
        set => SetValue(MaximumDateProperty, value);
    }

    /// <summary>
    /// DateTime.MinValue is the default and means no date is set. LoadCalendar then starts browsing
    /// at today. The two-way binding carries the value back out when Done assigns it.
    /// </summary>
    public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime), typeof(CustomCalendar),
			  defaultValue: DateTime.MinValue, defaultBindingMode: BindingMode.TwoWay);

    public DateTime SelectedDate
    {
        get => (DateTime)GetValue(SelectedDateProperty);
        set => SetValue(SelectedDateProperty, value);
    }
    #endregion
    #region ---> Initializer
    public CustomCalendar()
    {
        InitializeComponent();
        // Both lists are built once and reused for every redraw, unlike the day and year lists,
        // which are rebuilt. The last four month cells are marked out of month, and their list
        // positions (12 to 15) make them resolve into the following year when tapped.
        weeksList = new List<CalendarCell>(7)
        {
            new CalendarCell { Text = "SUN" },
            new CalendarCell { Text = "MON" },
            new CalendarCell { Text = "TUE" },
            new CalendarCell { Text = "WED" },
            new CalendarCell { Text = "THU" },
            new CalendarCell { Text = "FRI" },
            new CalendarCell { Text = "SAT" },
        };
        monthsList = new List<CalendarCell>(16)
        {
            new CalendarCell { Text = "JAN" },
            new CalendarCell { Text = "FEB" },
            new CalendarCell { Text = "MAR" },
            new CalendarCell { Text = "APR" },
            new CalendarCell { Text = "MAY" },
            new CalendarCell { Text = "JUN" },
            new CalendarCell { Text = "JUL" },
            new CalendarCell { Text = "AUG" },
            new CalendarCell { Text = "SEP" },
            new CalendarCell { Text = "OCT" },
            new CalendarCell { Text = "NOV" },
            new CalendarCell { Text = "DEC" },
            new CalendarCell { Text = "JAN",IsOutOfMonth = true },
            new CalendarCell { Text = "FEB",IsOutOfMonth = true },
            new CalendarCell { Text = "MAR",IsOutOfMonth = true },
            new CalendarCell { Text = "APR",IsOutOfMonth = true },
        };
    }
    #endregion
    public event EventHandler<TappedEventArgs> CloseCalendarTapped;
    #region ---> Privates
    /// <summary>
    /// First year shown on the current sixteen-year page. Paging moves it by 16.
    /// </summary>
    int startYear;
    DateTime currentDate;
    DateTime currentSelectedDate;
    CalendarSelection currentSelection;
    List<CalendarCell> daysList = new List<CalendarCell>();
    List<CalendarCell> yearsList = new List<CalendarCell>();
    readonly List<CalendarCell> weeksList, monthsList;
    #endregion

    #region ---> Protected Methods
    /// <summary>
    /// Keeps titleLabel's text equal to CalendarTitle whenever that property changes.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(CalendarTitle):
                titleLabel.Text = CalendarTitle;
                break;
        }
    }
    #endregion

    #region ---> Public Methods
    public void LoadCalendar()
    {
        // The browsing position (currentDate) and the pending pick (currentSelectedDate) both
        // start from SelectedDate, except that browsing starts at today when no date is set.
        // SelectedDate itself changes only on Done, so Cancel leaves the bound value as it was.
        currentSelectedDate = SelectedDate;
        currentDate = SelectedDate == DateTime.MinValue ? DateTime.Today : SelectedDate;
        weeksHeader.IsVisible =
            daySelection.IsVisible = true;
        yearMonthSelection.IsVisible = false;
        weeksHeader.ItemsSource = weeksList;
        SetDaySelectionLayout();
    }

    /// <summary>
    /// FadeTo takes its length in milliseconds, so the fade runs for half a second.
    /// </summary>
    public void FadeBackgroundTo(double value) => background.FadeTo(value, 500);
    #endregion
    #region ---> Private Methods
    private void OnLeftButtonTapped(object sender, EventArgs e)
    {
        LeftRightNavigation(true);
    }

    private void OnRightButtonTapped(object sender, EventArgs e)
    {
        LeftRightNavigation(false);
    }

    /// <summary>
    /// Each grid pages at its own step. The year grid moves 16 years, the month grid moves one year
    /// and only updates the header, and the day grid moves one month and is rebuilt.
    /// </summary>
    private void LeftRightNavigation(bool isLeft)
    {
        switch (currentSelection)
        {
            case CalendarSelection.Year:
                startYear += isLeft ? -16 : 16;
                SetYearSelectionLayout();
                break;
            case CalendarSelection.Month:
                currentDate = currentDate.AddYears(isLeft ? -1 : 1);
                headerLabel.Text = currentDate.Year.ToString();
                break;
            case CalendarSelection.Day:
                currentDate = currentDate.AddMonths(isLeft ? -1 : 1);
                SetDaySelectionLayout();
                break;
            default:
                break;
        }
    }

    private void OnCellSelected(object sender, EventArgs e)
    {
        // Ignores taps whose sender or binding context is not the expected cell type.
        if (sender is not CustomCalendarCell cell || cell.BindingContext is not CalendarCell selectedItem) return;

        // Stays an empty list for disabled day cells, so the highlight loop at the end changes
        // nothing.
        var selection = new List<CalendarCell>();

        switch (currentSelection)
        {
            case CalendarSelection.Year:
                selection = yearsList;
                // AddYears by the difference keeps month and day. A 29 February moves to 28
                // February in a non-leap year.
                var selectedYear = Convert.ToInt16(selectedItem.Text);
                currentDate = currentDate.AddYears(selectedYear - currentDate.Year);
                SetMonthSelectionLayout();
                break;
            case CalendarSelection.Month:
                selection = monthsList;
                // Index plus one is the month number. Tapping the trailing JAN (index 12) while
                // browsing March gives 13, so AddMonths(10) lands on January of the next year.
                var selectedMonth = selection.IndexOf(selectedItem) + 1;
                currentDate = currentDate.AddMonths(selectedMonth - currentDate.Month);
                weeksHeader.IsVisible =
            daySelection.IsVisible = true;
                yearMonthSelection.IsVisible = false;
                SetDaySelectionLayout();
                break;
            case CalendarSelection.Day:
                if (!selectedItem.IsDisabled)
                {
                    short selectedDay = Convert.ToInt16(selectedItem.Text);
                    // Leftover days shown from a neighbouring month are told apart by number. A
                    // value above 20 can only come from the leading previous-month block, and a
                    // smaller one only from the trailing next-month block.
                    if (selectedItem.IsOutOfMonth)
                    {
                        currentDate = currentDate.AddMonths(selectedDay > 20 ? -1 : 1);
                    }
                    // Example: browsing 15 March and tapping a leading 28 gives AddMonths(-1) → 15
                    // February, then AddDays(13) → 28 February. The grid is then redrawn for
                    // February.
                    currentDate = currentSelectedDate = currentDate.AddDays(selectedDay - currentDate.Day);

                    if (selectedItem.IsOutOfMonth)
                        SetDaySelectionLayout();
                    selection = daysList;
                }
                break;
            default:
                break;
        }
        selection.ForEach(item =>
        {
            // Only in-month, enabled cells are matched by text, so a leftover cell with the same
            // number is not highlighted.
            item.IsSelected = !item.IsOutOfMonth && !item.IsDisabled && item.Text == selectedItem.Text;
        });
    }

    /// <summary>
    /// Taps on the year grid's header do nothing, because no case handles them.
    /// </summary>
    private void OnHeaderTapped(object sender, EventArgs e)
    {
        switch (currentSelection)
        {
            case CalendarSelection.Day:
                SetMonthSelectionLayout();

                weeksHeader.IsVisible =
            daySelection.IsVisible = false;
                yearMonthSelection.IsVisible = true;
                break;
            case CalendarSelection.Month:
                // The year page opens with the browsed year as its first entry.
                startYear = currentDate.Year;
                SetYearSelectionLayout();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds a grid of exactly 42 cells. Leading days (0–6) plus the month (28–31) give 28 to 37
    /// cells, which are rounded up to 28, 35 or 42. The branches below then pad to 42.
    /// </summary>
    private void SetDaySelectionLayout()
    {
        daysList = new List<CalendarCell>();
        var firstDay = currentDate.AddDays(1 - currentDate.Day);
        // DayOfWeek is 0 for Sunday, which matches the SUN-first header. A month starting on
        // Wednesday gets three leading cells.
        var leadingDayCount = (int)firstDay.DayOfWeek + 1 - 1; //Get day in number "SUN - 0, MON - 1 ... SAT - 6" With FirstDayOfWeek
        var firstDayOfPrevMonth = currentDate.Month == 1 ?
            new DateTime(currentDate.Year - 1, 12, 1) :
            new DateTime(currentDate.Year, currentDate.Month - 1, 1);
        var prevMonthTotalDays = DateTime.DaysInMonth(firstDayOfPrevMonth.Year, firstDayOfPrevMonth.Month); // Total Days in Previous month

        // i counts down from the previous month's last day, and each cell is inserted at the
        // front, so the leading days end up in ascending order. For a 30-day previous month this
        // gives 28, 29, 30.
        for (int i = 0; i < leadingDayCount; i++)
        {
            // Prev month Days which were Out of month
            daysList.Insert(0, CreateCalendarCell(firstDayOfPrevMonth.Year, firstDayOfPrevMonth.Month, prevMonthTotalDays - i));
        }

        int thisMonthDays = DateTime.DaysInMonth(currentDate.Year, currentDate.Month);
        for (int i = 1; i <= thisMonthDays; i++)
        {
            var item = CreateCalendarCell(currentDate.Year, currentDate.Month, i, false);
            // A day is highlighted only while the browsed date equals the pending pick. Paging to
            // another month keeps the day number but changes the date, so nothing is highlighted
            // there.
            item.IsSelected = i == currentDate.Day && currentDate.Date == currentSelectedDate.Date;
            daysList.Add(item);
        }

        var tempNextMonth = currentDate.AddMonths(1);
        // The modulo gives how far the count is from the next multiple of 7. A result of 7 means
        // the rows are already full.
        int fillExtraDays = 7 - daysList.Count % 7;//Calendar should be 7 * 6 (7 Col, 6 Rows)
        if (fillExtraDays < 7)
        {
            for (int i = 1; i <= fillExtraDays; i++)
            {
                // Extra Days in next month Which were Out of month
                daysList.Add(CreateCalendarCell(tempNextMonth.Year, tempNextMonth.Month, i));
            }
        }

        // Only a 28-day month starting on Sunday reaches exactly 4 rows. It gets next-month days
        // 1–14.
        if (daysList.Count / 7 == 4)
        {
            //Add extra row
            for (int i = 1; i < 15; i++)
            {
                // Extra Days in next month Which were Out of month
                daysList.Add(CreateCalendarCell(tempNextMonth.Year, tempNextMonth.Month, i));
            }
        }
        else if (daysList.Count / 7 == 5)
        {
            //Add extra row
            var lastItem = daysList[daysList.Count - 1];

            // If the last cell is already a next-month day (below 8), numbering continues after
            // it. Otherwise the month ended the row, and numbering starts at 1. Example: a 30-day
            // month starting Monday fills to 35 with 1–4, so 5–11 are added.
            var lastday = Convert.ToInt16(lastItem.Text);
            int start = lastday < 8 ? lastday + 1 : 1;
            for (int i = start; i < start + 7; i++)
            {
                // Extra Days in next month Which were Out of month
                daysList.Add(CreateCalendarCell(tempNextMonth.Year, tempNextMonth.Month, i));
            }
        }

        daySelection.ItemsSource = daysList;
        // Set after every rebuild, so later taps and paging take the day branches.
        currentSelection = CalendarSelection.Day;
        headerLabel.Text = currentDate.ToString("MMMM yyyy");
    }

    /// <summary>
    /// Leftover cells are the default. Only the current month's days pass false.
    /// </summary>
    private CalendarCell CreateCalendarCell(int inputYear, int inputMonth, int inputDay, bool isOutOfMonth = true)
    {
        var tempDate = new DateTime(inputYear, inputMonth, inputDay);
        return new CalendarCell
        {
            Text = inputDay.ToString(),
            IsDisabled = IsDateOutOfRange(tempDate),
            IsOutOfMonth = isOutOfMonth
        };
    }

    /// <summary>
    /// A bound left at DateTime.MinValue counts as no bound. Only the date part is compared.
    /// </summary>
    private bool IsDateOutOfRange(DateTime iDate)
        => (MinimumDate != DateTime.MinValue && iDate.Date < MinimumDate.Date) || (MaximumDate != DateTime.MinValue && iDate.Date > MaximumDate.Date);

    private void SetMonthSelectionLayout()
    {
        // Highlights the committed SelectedDate's month, not the browsed one.
        monthsList.ForEach(item => item.IsSelected = false);
        monthsList[SelectedDate.Month - 1].IsSelected = true;
        yearMonthSelection.ItemsSource = monthsList;
        currentSelection = CalendarSelection.Month;
        headerLabel.Text = currentDate.Year.ToString();
    }

    private void SetYearSelectionLayout()
    {
        yearsList = new List<CalendarCell>();
        for (int i = 0; i < 16; i++)
        {
            // The highlight follows the committed SelectedDate's year, not the browsed year.
            yearsList.Add(new CalendarCell { Text = $"{startYear + i}", IsSelected = startYear + i == SelectedDate.Year });
        }

        yearMonthSelection.ItemsSource = yearsList;
        currentSelection = CalendarSelection.Year;
        headerLabel.Text = $"{startYear} - {startYear + 15}";
    }

    /// <summary>
    /// The empty parameter lets a listener tell a close apart from Done, which passes "DONE".
    /// </summary>
    private void OnCloseTapped(object sender, EventArgs e) => CloseCalendarTapped?.Invoke(sender, new TappedEventArgs(""));

    private void OnDoneTapped(object sender, EventArgs e)
    {
        // Copying the pending pick only here is what leaves the bound value unchanged when the
        // calendar is closed without Done.
        SelectedDate = currentSelectedDate;
        CloseCalendarTapped?.Invoke(sender, new TappedEventArgs("DONE"));
    }
    #endregion

    /// <summary>
    /// Names which grid is active. Day is the default value before any layout is drawn.
    /// </summary>
    private enum CalendarSelection
    {
        Day, Month, Year
    }
}
