/*
 * Backs one inbox message row, raising change notifications for read, edit-mode and selection
 * state. Selection drives the row's background color and checkbox image, and both getters derive
 * their value from IsSelected on every read.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelveTra.Models;

public class InboxMessageInfo : BaseModel
{
    public string? QueueId { get; set; }

    public string? PolicyNumber { get; set; }

    public string? Title { get; set; }

    public string? Message { get; set; }

    public FormattedString? FormattedMessage { get; set; }

    public DateTime NotificationDate { get; set; }

    public string? NotificationDateString { get; set; }

    private bool isRead;
    public bool IsRead
    {
        get => isRead;
        set
        {
            isRead = value;
            OnPropertyChanged(nameof(IsRead));
        }
    }

    private bool isEditMode;
    public bool IsEditMode
    {
        get => isEditMode;
        set
        {
            isEditMode = value;
            OnPropertyChanged(nameof(IsEditMode));
        }
    }

    private bool isSelected;
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            isSelected = value;
            // Both setters raise their own notifications, so bound views refresh the background
            // and checkbox together with the selection.
            MessageColor = Color.FromArgb(value ? "#F5F5F6" : "#FFFFFF");
            SelectedImage = value ? "checkbox_circular_on.png" : "checkbox_circular_off.png";
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    private Color? messageColor;
    public Color? MessageColor
    {
        get
        {
            // Recomputed on every read, so a directly assigned color is replaced: selected gives
            // #F5F5F6, otherwise #FFFFFF.
            messageColor = Color.FromArgb(IsSelected ? "#F5F5F6" : "#FFFFFF");
            return messageColor;
        }
        set
        {
            messageColor = value;
            OnPropertyChanged(nameof(MessageColor));
        }
    }

    private string? selectedImage;
    public string? SelectedImage
    {
        get
        {
            // Also recomputed on every read, so only IsSelected decides which checkbox image is
            // shown.
            selectedImage = IsSelected ? "checkbox_circular_on.png" : "checkbox_circular_off.png";
            return selectedImage;
        }
        set
        {
            selectedImage = value;
            OnPropertyChanged(nameof(SelectedImage));
        }
    }

    public string? AccessibilityInbox { get; set; }
}
