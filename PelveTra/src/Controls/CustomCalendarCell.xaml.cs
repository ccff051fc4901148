/*
 * A calendar day cell that displays its text in two XAML-defined labels, an active one and a
 * disabled one, and restyles them whenever one of its bindable properties changes. The
 * OnPropertyChanged override is where every property change gets applied to the labels. The
 * OnCellSelected handler marks the cell selected and then raises CellSelected.
 */
using System;

namespace PelveTra.Controls
{
    public partial class CustomCalendarCell : ContentView
    {
        public static readonly BindableProperty CellTextProperty = BindableProperty.Create(
            nameof(CellText),
            typeof(string),
            typeof(CustomCalendarCell),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty CellDiameterProperty = BindableProperty.Create(
            nameof(CellDiameter),
            typeof(double),
            typeof(CustomCalendarCell),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty IsOutOfMonthProperty = BindableProperty.Create(
            nameof(IsOutOfMonth),
            typeof(bool),
            typeof(CustomCalendarCell),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty IsDisabledProperty = BindableProperty.Create(
            nameof(IsDisabled),
            typeof(bool),
            typeof(CustomCalendarCell),
            null,
            BindingMode.OneWay);

        /// <summary>
        /// Two-way, so when the cell sets IsSelected itself, the new value flows back to a bound
        /// source.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected),
            typeof(bool),
            typeof(CustomCalendarCell),
            false,
            BindingMode.TwoWay);

        public string CellText
        {
            get => (string)GetValue(CellTextProperty);
            set => SetValue(CellTextProperty, value);
        }

        public double CellDiameter
        {
            get => (double)GetValue(CellDiameterProperty);
            set => SetValue(CellDiameterProperty, value);
        }

        public bool IsOutOfMonth
        {
            get => (bool)GetValue(IsOutOfMonthProperty);
            set => SetValue(IsOutOfMonthProperty, value);
        }

        public bool IsDisabled
        {
            get => (bool)GetValue(IsDisabledProperty);
            set => SetValue(IsDisabledProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public CustomCalendarCell()
        {
            InitializeComponent();

            // Set after InitializeComponent because the change handler writes to the labels that
            // call creates.
            CellDiameter = 50;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(CellText))
            {
                // Both labels carry the same text, so switching which one is visible never changes
                // what the cell shows.
                cellLabel.Text = cellLabelDisabled.Text = CellText;
            }
            else if (propertyName == nameof(CellDiameter))
            {
                cellLabel.HeightRequest = cellLabel.WidthRequest = cellLabelDisabled.HeightRequest = cellLabelDisabled.WidthRequest = CellDiameter;
            }
            else if (propertyName == nameof(IsOutOfMonth) || propertyName == nameof(IsDisabled))
            {
                // Both flags are re-read whichever one changed, so exactly one label is visible;
                // for example, out of month but not disabled hides cellLabel and shows
                // cellLabelDisabled.
                cellLabel.IsVisible = !IsOutOfMonth && !IsDisabled;
                cellLabelDisabled.IsVisible = IsOutOfMonth || IsDisabled;
            }
            else if (propertyName == nameof(IsSelected))
            {
                // Only the active label is recolored; the disabled label keeps its styling
                // whatever the selection.
                cellLabel.BackgroundColor = IsSelected ? Color.FromArgb("#3D9B35") : Colors.White;
                cellLabel.TextColor = IsSelected ? Colors.White : Color.FromArgb("#202020");
            }
        }

        public event EventHandler CellSelected;

        private void OnCellSelected(object sender, EventArgs e)
        {
            // Selection is set before the event fires, so handlers already see the cell selected;
            // nothing here ever clears it.
            IsSelected = true;
            CellSelected?.Invoke(this, e);
        }
    }
}
