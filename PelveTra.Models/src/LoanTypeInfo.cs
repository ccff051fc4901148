/*
 * Describes a selectable loan type whose IsSelected flag switches a radio-button image. Only
 * SelectedImageSource raises a change notification through OnPropertyChanged; IsSelected itself
 * raises none.
 */
using System.ComponentModel;

namespace PelveTra.Models;

public class LoanTypeInfo : BaseModel
{
    private bool isSelected;
    private string selectedImageSource;

    public string Title { get; set; }
    public string Description { get; set; }
    public decimal InterestRate { get; set; }

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            isSelected = value;
            SelectedImageSource = value ? "radio_on.png" : "radio_off.png";
        }
    }

    public string SelectedImageSource
    {
        get => selectedImageSource;
        set
        {
            selectedImageSource = value;
            OnPropertyChanged(nameof(SelectedImageSource));
        }
    }

    /// <summary>
    /// Starts on the off image to match IsSelected's default of false before any selection is made.
    /// </summary>
    public LoanTypeInfo()
    {
        SelectedImageSource = "radio_off.png"; // Default state
    }
}
