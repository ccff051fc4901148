/*
 * WebView whose owner can raise a scroll event carrying only a vertical offset, horizontal fixed
 * at zero.
 */
using PelveTra.Models;

namespace PelveTra.Controls;

public class CustomWebView : WebView
{
    public event EventHandler<ScrolledEventArgs>? ContentScrolled;

    public void NotifyContentScrolled(double scrollY)
    {
        ContentScrolled?.Invoke(this, new ScrolledEventArgs(0, scrollY));
    }
}
