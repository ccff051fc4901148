using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace PelveTra.Models;

/// <summary>
/// Handles the new feature card
/// </summary>
public class NewFeatureCard : BaseModel
{
    private bool isVisible;
    public bool IsVisible
    {
        get => isVisible;
        set
        {
            isVisible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }

    private string? featureDescription;
    public string? FeatureDescription
    {
        get => featureDescription;
        set
        {
            featureDescription = value;
            OnPropertyChanged(nameof(FeatureDescription));
        }
    }

    /// <summary>
    /// Event called when the card is closed
    /// </summary>
    public event EventHandler? CloseCard;

    private ICommand? closeNewFeatureCommand;
    /// <summary>
    /// To hide the new feature card
    /// </summary>
    public ICommand CloseNewFeatureCommand => closeNewFeatureCommand ?? (closeNewFeatureCommand = new Command(ExecuteCloseNewFeatureCommand));

    /// <summary>
    /// Close the new feature card
    /// </summary>
    /// <param name="mode">The mode.</param>
    private void ExecuteCloseNewFeatureCommand(object mode)
    {
        // Hidden before the event fires so handlers already see the card as closed.
        IsVisible = false;
        // The command parameter is passed on as the event sender, so handlers receive whatever the
        // view bound, which may be null.
        CloseCard?.Invoke(mode, new EventArgs());
    }
}
