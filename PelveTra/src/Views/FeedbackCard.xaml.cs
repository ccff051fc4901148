/*
 * Hosts a content view whose tap handler passes the tapped rating's value to the bound home view
 * model.
 */
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class FeedbackCard : ContentView
{
    public FeedbackCard()
    {
        InitializeComponent();
    }
    private void OnFeedbackRatingSelected(object sender, TappedEventArgs e)
    {
        // Taps are ignored unless the binding context is a HomeViewModel and the tap parameter is
        // a FeedbackRating.
        if (BindingContext is HomeViewModel vm)
        {
            if (e.Parameter is FeedbackRating rating)
            {
                vm.OnFeedbackRatingSelected(rating.Rating);
            }
        }
    }

}
