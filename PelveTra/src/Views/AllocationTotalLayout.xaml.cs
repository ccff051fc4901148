/*
 * Displays a percentage total in a chosen text color, along with an alert element and a bottom
 * edge that can each be shown or hidden. Four bindable properties hold these values. The
 * OnPropertyChanged override copies each changed value onto the matching named child element, so
 * bindings drive the visuals. The constructor sets the starting label text and color before any
 * value arrives.
 */
#pragma warning disable NETSDK1201
using Microsoft.Maui.Controls;
using System.Runtime.CompilerServices;

namespace PelveTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllocationTotalLayout : ContentView
    {
        /// <summary>
        /// No default is given, so the value starts at 0, which matches the "0%" the constructor
        /// shows.
        /// </summary>
        public static readonly BindableProperty TotalAllocationProperty = BindableProperty
            .Create(nameof(TotalAllocation), typeof(int), typeof(AllocationTotalLayout));

        /// <summary>
        /// This default matches the color the constructor applies, so the label and the property
        /// agree until a new value is set.
        /// </summary>
        public static readonly BindableProperty TotalColorProperty = BindableProperty
            .Create(nameof(TotalColor), typeof(string), typeof(AllocationTotalLayout), "#202020");

        public static readonly BindableProperty IsAlertVisibleProperty = BindableProperty
            .Create(nameof(IsAlertVisible), typeof(bool), typeof(AllocationTotalLayout));

        public static readonly BindableProperty IsBottomEdgeVisibleProperty = BindableProperty
            .Create(nameof(IsBottomEdgeVisible), typeof(bool), typeof(AllocationTotalLayout));


        #region Properties
        public int TotalAllocation
        {
            get => (int)GetValue(TotalAllocationProperty);
            set => SetValue(TotalAllocationProperty, value);
        }

        public string TotalColor
        {
            get => (string)GetValue(TotalColorProperty);
            set => SetValue(TotalColorProperty, value);
        }

        public bool IsAlertVisible
        {
            get => (bool)GetValue(IsAlertVisibleProperty);
            set => SetValue(IsAlertVisibleProperty, value);
        }

        public bool IsBottomEdgeVisible
        {
            get => (bool)GetValue(IsBottomEdgeVisibleProperty);
            set => SetValue(IsBottomEdgeVisibleProperty, value);
        }
        #endregion


        public AllocationTotalLayout()
        {
            InitializeComponent();
            // Setting a property to its current default raises no change, so the label is filled
            // in here directly.
            total.Text = "0%";
            total.TextColor = Color.FromArgb("#202020");
        }

        protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // The base call runs first so change notifications still reach bindings and other
            // listeners.
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(TotalAllocation))
            {
                // For example, a TotalAllocation of 75 shows as "75%".
                total.Text = TotalAllocation + "%";
            }
            else if (propertyName == nameof(TotalColor))
            {
                // The string is parsed as a hex color, such as "#FF0000".
                total.TextColor = Color.FromArgb(TotalColor);
            }
            else if (propertyName == nameof(IsAlertVisible))
            {
                alert.IsVisible = IsAlertVisible;
            }
            else if (propertyName == nameof(IsBottomEdgeVisible))
            {
                bottomEdge.IsVisible = IsBottomEdgeVisible;
            }
        }
    }
}
#pragma warning restore NETSDK1201
