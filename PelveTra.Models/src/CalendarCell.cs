namespace PelveTra.Models;

/// <summary>
/// Handles the common calendar cell details
/// </summary>
public class CalendarCell : BaseModel
{
    /// <summary>
    /// Every state flag raises a change notification so the calendar can restyle a cell without
    /// rebuilding it.
    /// </summary>
    private bool isSelected;
    private bool isDisabled;
    private bool isOutOfMonth;

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    public string? Text { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is selected.
    /// </summary>
    public bool IsSelected
    {
        get => this.isSelected;
        set 
        { 
            this.isSelected = value;
            OnPropertyChanged(nameof(this.IsSelected));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is disabled.
    /// </summary>
    public bool IsDisabled
    {
        get => this.isDisabled;
        set
        {
            this.isDisabled = value;
            OnPropertyChanged(nameof(this.IsDisabled));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is out of month.
    /// </summary>
    public bool IsOutOfMonth
    {
        get => this.isOutOfMonth;
        set
        {
            this.isOutOfMonth = value;
            OnPropertyChanged(nameof(this.IsOutOfMonth));
        }
    }
}
