// The host's platform layer for MAUI: element handlers with no native view, the stack
// navigation that a phone's NavigationPage handler completes, a ticker for a phone with
// animations turned off, and the alert seam (MAUI's keyed DisplayAlert service) that hands
// DisplayAlert to the host.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace PelveTra.Host;

/// <summary>Handler for the application and the window: connects them to the host's MAUI context.</summary>
public sealed class HostElementHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement>(), new CommandMapper<IElement>())
{
    protected override object CreatePlatformElement() => new();
}

/// <summary>
/// Handler for pages. For a NavigationPage it completes each navigation request as a phone's
/// handler does, once the new stack is "shown", giving each page in it a handler of its own.
/// </summary>
public sealed class HostPageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView>(), Commands)
{
    private static readonly CommandMapper<IView, HostPageHandler> Commands = new()
    {
        ["RequestNavigation"] = (handler, view, args) =>
        {
            var request = (NavigationRequest)args;
            foreach (var page in request.NavigationStack)
            {
                PhoneHost.Attach((Element)page, handler.MauiContext);
            }
            PhoneHost.Loop.Dispatch(() => ((IStackNavigation)view).NavigationFinished(request.NavigationStack));
        }
    };

    protected override object CreatePlatformView() => new();
}

/// <summary>
/// The ticker of a phone whose animations are switched off: each animation jumps to its end.
/// </summary>
public sealed class HostTicker : Ticker
{
    public HostTicker()
    {
        SystemEnabled = false;
    }
}

/// <summary>
/// The app's services, with the platform's own on top: the ticker and animation manager, and
/// the keyed DisplayAlert / DisplayActionSheet / DisplayPrompt services that MAUI's AlertManager
/// looks for before its platform dialogs.
/// </summary>
public sealed class HostServices(IServiceProvider inner, PhoneHost host) : IServiceProvider, IKeyedServiceProvider
{
    private readonly IAnimationManager animations = new AnimationManager(new HostTicker());

    public object GetService(Type serviceType)
    {
        if (serviceType == typeof(IAnimationManager)) return animations;
        if (serviceType == typeof(ITicker)) return animations.Ticker;
        return inner.GetService(serviceType);
    }

    public object GetKeyedService(Type serviceType, object serviceKey)
    {
        return serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" when serviceType == typeof(Func<Page, AlertArguments, Task<bool>>) =>
                new Func<Page, AlertArguments, Task<bool>>((page, a) => host.ShowDialog(a.Title, a.Message, [a.Accept, a.Cancel]).ContinueWith(t => t.Result == a.Accept && a.Accept != null)),
            "Microsoft.Maui.Controls.DisplayActionSheet" when serviceType == typeof(Func<Page, ActionSheetArguments, Task<string>>) =>
                new Func<Page, ActionSheetArguments, Task<string>>((page, a) => host.ShowDialog(a.Title, null, [.. a.Buttons ?? [], a.Destruction, a.Cancel])),
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };
    }

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType} ({serviceKey}).");
}
