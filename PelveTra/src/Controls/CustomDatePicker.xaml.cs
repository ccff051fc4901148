/*
 * Shows a titled, tappable date field whose text comes from two bindable string properties, Title
 * and SelectedDate. OnPropertyChanged copies changes to either property into the labels. A tap
 * turns the current text into a date and passes it, with the title, to subscribers of
 * DatePickerTapped.
 */
using PelveTra.Models;
using static PelveTra.Utilities.Constants;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace PelveTra.Controls;

public partial class CustomDatePicker : ContentView
{
    #region Properties
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(
            nameof(Title),
            typeof(string),
            typeof(CustomDatePicker),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public static readonly BindableProperty SelectedDateProperty =
       BindableProperty.Create(
           nameof(SelectedDate),
           typeof(string),
           typeof(CustomDatePicker),
           defaultValue: string.Empty);

    public string SelectedDate
    {
        get => (string)GetValue(SelectedDateProperty);
        set => SetValue(SelectedDateProperty, value);
    }
    #endregion

    #region Constructor
    public CustomDatePicker()
    {
        InitializeComponent();
    }
    #endregion

    #region Event Handle
    /// <summary>
    /// Calling base first still raises PropertyChanged for bindings, and then each named property
    /// is mirrored into its label.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null!)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Title):
                titleLabel.Text = Title;
                // For example, a Title of "Birth date" is announced as "Select Birth date".
                SemanticProperties.SetDescription(this, $"Select {Title}");
                break;
            case nameof(SelectedDate):
                dateLabel.Text = SelectedDate;
                break;
            default:
                break;
        }
    }

    public event EventHandler<DateTimeEventArgs> DatePickerTapped;

    void OnDatePickerTapped(object sender, EventArgs e)
    {
        DateTime dateTimeCurrent;
        // Blank text, or text matching none of DateFormat.DATE_FORMATS under the fixed en-US
        // culture, falls back to today. This means the event always carries a date.
        if (!string.IsNullOrWhiteSpace(SelectedDate) &&
            DateTime.TryParseExact(SelectedDate, DateFormat.DATE_FORMATS, new CultureInfo("en-US"), DateTimeStyles.None, out DateTime parsedDate))
        {
            dateTimeCurrent = parsedDate.Date;
        }
        else
        {
            dateTimeCurrent = DateTime.Today.Date;
        }
        // The event carries the Title so one handler can tell several pickers apart. The null
        // check skips raising it when nothing has subscribed.
        DatePickerTapped?.Invoke(sender, new DateTimeEventArgs(Title, dateTimeCurrent));
    }
    #endregion
}
