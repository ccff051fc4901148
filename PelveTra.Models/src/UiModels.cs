/*
 * Two bindable models for the views: a feedback rating tile whose colours and width can change
 * after binding, and an inbox sort option whose selection can change. Each notifying setter stores
 * its field and then raises PropertyChanged through BaseModel's OnPropertyChanged.
 */
using Microsoft.Maui.Graphics;

namespace PelveTra.Models;

/// <summary>
/// One rating tile (1 to 5) of the feedback card.
/// </summary>
public class FeedbackRating : BaseModel
{
    private Color? backgroundColor;
    private Color? textColor;
    private double tileWidth;

    /// <summary>
    /// A plain property, so setting it after binding does not update the view, unlike the three
    /// properties below.
    /// </summary>
    public int Rating { get; set; }

    public Color? BackgroundColor
    {
        get => this.backgroundColor;
        set
        {
            this.backgroundColor = value;
            OnPropertyChanged(nameof(this.BackgroundColor));
        }
    }

    public Color? TextColor
    {
        get => this.textColor;
        set
        {
            this.textColor = value;
            OnPropertyChanged(nameof(this.TextColor));
        }
    }

    public double TileWidth
    {
        get => this.tileWidth;
        set
        {
            this.tileWidth = value;
            OnPropertyChanged(nameof(this.TileWidth));
        }
    }
}

/// <summary>
/// One sort order of the inbox.
/// </summary>
public class DateSort : BaseModel
{
    private bool isSelected;

    /// <summary>
    /// A plain property as well; only IsSelected notifies the view.
    /// </summary>
    public string? Name { get; set; }

    public bool IsSelected
    {
        get => this.isSelected;
        set
        {
            this.isSelected = value;
            OnPropertyChanged(nameof(this.IsSelected));
        }
    }
}
