/*
 * Code-behind for the inbox page, handling the edit mode where messages are picked for deletion or
 * marking as read, and a drop-down sort menu. Handlers flip IsEditMode and IsSelected on the view
 * model and its NotificationList items. They then bring the select-all icon and the disabled state
 * of the two action links in line with the selection, and leave deleting, marking, sorting and
 * navigation to the view model. AnimateSortMenu opens or closes the menu, whichever state it is
 * in.
 */
using PelveTra.Models;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class InboxView : LoggedInBaseView
{
    /// <summary>
    /// If BindingContext is not an InboxViewModel, each access builds a new instance, so nothing
    /// set through it is kept.
    /// </summary>
    private InboxViewModel InboxVM => BindingContext as InboxViewModel ?? new InboxViewModel();

    public InboxView()
    {
        InitializeComponent();
    }

    private void OnEditTapped(object sender, EventArgs e)
    {
        imageSelectAll.Source = "checkbox_circular_off.png";
        // Entering edit mode clears every selection, so both action links start disabled.
        deleteLink.IsDisabled = markAsReadTLink.IsDisabled = InboxVM.IsEditMode = true;
        InboxVM.NotificationList.ForEach(item =>
        {
            item.IsEditMode = true;
            item.IsSelected = false;
        });
    }

    private void OnCancelEditTapped(object sender, EventArgs e)
    {
        InboxVM.IsEditMode = false;
        InboxVM.NotificationList.ForEach(item =>
        {
            item.IsEditMode = item.IsSelected = false;
        });
    }

    private void OnSelectAllTapped(object sender, TappedEventArgs e)
    {
        // On an empty list All returns true, so a tap just resets the icon and disables the links.
        var isCurrentlyAllSelected = InboxVM.NotificationList.All(item => item.IsSelected);
        imageSelectAll.Source = isCurrentlyAllSelected ? "checkbox_circular_off.png" : "checkbox_circular_on.png";

        InboxVM.NotificationList.ForEach(item =>
        {
            item.IsSelected = !isCurrentlyAllSelected;
        });

        // Links end up enabled only when this tap selected everything.
        deleteLink.IsDisabled = markAsReadTLink.IsDisabled = isCurrentlyAllSelected;
    }

    private void OnDeleteTapped(object sender, EventArgs e)
    {
        InboxVM.DeleteMessages();
    }

    private void OnMarkAsReadTapped(object sender, EventArgs e)
    {
        InboxVM.MarkMessagesAsRead();
    }

    private async void OnMessageSelected(object sender, TappedEventArgs e)
    {
        if (e.Parameter is InboxMessageInfo item)
        {
            if (item.IsEditMode)
            {
                item.IsSelected = !item.IsSelected;
                // The icon shows on only when every item is selected after this toggle.
                imageSelectAll.Source = !InboxVM.NotificationList.All(item => item.IsSelected) ? "checkbox_circular_off.png" : "checkbox_circular_on.png";
                // The links stay enabled while at least one item is selected.
                deleteLink.IsDisabled = markAsReadTLink.IsDisabled = InboxVM.NotificationList.All(item => !item.IsSelected);
            }
            else
            {
                await InboxVM.NavigateToInboxMessage(item);
            }
        }
    }

    private void OnItemSwipeDeleteTapped(object sender, TappedEventArgs e)
    {
        if (e.Parameter is InboxMessageInfo item)
        {
            item.IsSelected = true;
            InboxVM.DeleteMessages();
        }
    }

    private async void OnSortIconTapped(object sender, TappedEventArgs e)
    {
        // Places the menu 220 points left of the screen's right edge, overlapping the sort link's
        // bottom by 10.
        sortMenu.TranslationX = App.ScreenWidth - 220;
        sortMenu.TranslationY = sortLink.Y + sortLink.Height - 10;
        await AnimateSortMenu();
    }

    private async void OnSortItemSelected(object sender, TappedEventArgs e)
    {
        // Closes the menu before sorting.
        await AnimateSortMenu();

        if (e.Parameter is DateSort sort)
        {
            InboxVM.SortInboxRecords(sort);
        }
    }


    private async void OnOverlayTapped(object sender, TappedEventArgs e) => await AnimateSortMenu();

    private async Task AnimateSortMenu()
    {
        if (sortMenu.IsVisible)
        {
            // Shrinks the menu to zero over 400 ms; the delay waits for this before hiding it and
            // the overlay.
            new Animation(f => sortMenu.HeightRequest = f, sortMenu.Height, 0).Commit(sortMenu, "SortMenu", 16, 400, Easing.Linear);
            await Task.Delay(400);
            sortMenu.IsVisible = overlay.IsVisible = false;
        }
        else
        {
            sortMenu.IsVisible = overlay.IsVisible = true;
            // One 45-point row per option plus one point per gap, e.g. 3 options give 3*45+2 =
            // 137.
            int sortMenuHeight = (InboxVM.SortingList.Count * 45) + (InboxVM.SortingList.Count - 1);
            new Animation(f => sortMenu.HeightRequest = f, 0, sortMenuHeight).Commit(sortMenu, "SortMenu", 16, 400, Easing.Linear);
        }
    }
}
