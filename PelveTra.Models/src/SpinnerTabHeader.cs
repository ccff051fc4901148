namespace PelveTra.Models;

/// <summary>
/// One tab header; the separator is visible by default and every state change notifies bindings.
/// </summary>
public class SpinnerTabHeader : BaseModel
{
    public int Position { get; set; }

    public string? Title { get; set; }

    private string? titleColor;

    /// <summary>
    /// Gets or sets the color of the title text.
    /// </summary>
    public string? TitleColor
    {
        get => this.titleColor;
        set 
        { 
            this.titleColor = value;
            OnPropertyChanged(nameof(this.TitleColor));
        }
    }

    private string? selectedItemColor;

    /// <summary>
    /// Gets or sets the color of the selected item.
    /// </summary>
    public string? SelectedItemColor
    {
        get => this.selectedItemColor;
        set
        {
            this.selectedItemColor = value;
            OnPropertyChanged(nameof(this.SelectedItemColor));
        }
    }

    private bool isSelected;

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
    /// Holds the view shown for this tab, so the header keeps that page alive.
    /// </summary>
    private Microsoft.Maui.Controls.ContentView? carouselSubPage;

    /// <summary>
    /// Gets or sets the carousel sub page.
    /// </summary>
    public Microsoft.Maui.Controls.ContentView? CarouselSubPage
    {
        get => this.carouselSubPage;
        set 
        { 
            this.carouselSubPage = value;
            OnPropertyChanged(nameof(CarouselSubPage));
        }
    }

    private bool isSepratorVisible;
    public SpinnerTabHeader()
    {
        // Set through the property so the default goes through the same path as later changes.
        this.IsSepratorVisible = true;
    }

    /// <summary>
    /// Gets or sets a value indicating whether [is seprator visible].
    /// </summary>
    public bool IsSepratorVisible
    {
        get => this.isSepratorVisible;
        set
        { 
            this.isSepratorVisible = value;
            OnPropertyChanged(nameof(this.IsSepratorVisible));
        }
    }

    private bool isBadgeVisible;

    /// <summary>
    /// Gets or sets a value indicating whether this instance is badge visible.
    /// </summary>
    public bool IsBadgeVisible
    {
        get => this.isBadgeVisible;
        set
        { 
            this.isBadgeVisible = value;
            OnPropertyChanged(nameof(this.IsBadgeVisible));
        }
    }

    private int badgeCount;

    /// <summary>
    /// Gets or sets the badge count.
    /// </summary>
    public int BadgeCount
    {
        get => this.badgeCount;
        set
        { 
            this.badgeCount = value;
            OnPropertyChanged(nameof(this.BadgeCount));
        }
    }
}
