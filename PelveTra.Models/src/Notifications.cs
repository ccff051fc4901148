/*
 * Holds one notification item with separate email and text choices, each raising a change
 * notification when set so bound toggles reflect it.
 */
namespace PelveTra.Models;

public class Notifications : BaseModel
{
	public int NotificationItemId { get; set; }

    public string? NotificationItem { get; set; }

    private bool emailSelected;
    public bool EmailSelected
    {
        get => emailSelected;
        set 
        { 
            emailSelected = value;
            OnPropertyChanged(nameof(EmailSelected));
        }
    }

    private bool textSelected;
    public bool TextSelected
    {
        get => textSelected;
        set
        {
            textSelected = value;
            OnPropertyChanged(nameof(TextSelected));
        }
    }
}
