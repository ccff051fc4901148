namespace PelveTra.Models;

/// <summary>
/// Defines the carousel item detail
/// </summary>
public class CarouselItemInfo : BaseModel
{
    public int Position { get; set; }

    public string? Title { get; set; }

    /// <summary>
    /// Holds a view instance, so the model is tied to the UI element it was created for.
    /// </summary>
    private Microsoft.Maui.Controls.ContentView? carouselItemTemplate;

    public Microsoft.Maui.Controls.ScrollView? ContentScrollView { get; set; }

    /// <summary>
    /// Not a notifying property; the scroll offset is stored for later reads and does not move the
    /// view itself.
    /// </summary>
    public double CurrentScrollY { get; set; }

    /// <summary>
    /// Gets or sets the carousel item template.
    /// </summary>
    public Microsoft.Maui.Controls.ContentView? CarouselItemTemplate
    {
        get => this.carouselItemTemplate;
        set 
        {  
            this.carouselItemTemplate = value; 
            OnPropertyChanged(nameof(this.CarouselItemTemplate));
        }
    }

    private double tabWidth;

    /// <summary>
    /// Gets or sets the width of the tab.
    /// </summary>
    public double TabWidth
    {
        get => this.tabWidth;
        set 
        { 
            this.tabWidth = value;
            OnPropertyChanged(nameof(this.TabWidth));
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

    private string? tabContentCount;

    /// <summary>
    /// Gets or sets the tab content count.
    /// </summary>
    /// <value>
    /// The tab content count.
    /// </value>
    public string? TabContentCount
    {
        get => this.tabContentCount;
        set
        { 
            this.tabContentCount = value;
            OnPropertyChanged(nameof(this.TabContentCount));
        }
    }

    /// <summary>
    /// The backing field and the public property are spelled differently; bindings have to use the
    /// property name.
    /// </summary>
    private string? accessibilityHelpText;

    /// <summary>
    /// Gets or sets the accessibility help text.
    /// </summary>
    public string? AcessibilityHelpText
    {
        get => this.accessibilityHelpText;
        set
        {
            this.accessibilityHelpText = value;
            OnPropertyChanged(nameof(this.AcessibilityHelpText));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the tab separator is visible.
    /// </summary>
    public bool IsTabSeparatorVisible { get; set; }
}
