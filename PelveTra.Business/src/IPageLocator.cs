using Microsoft.Maui.Controls;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Finds the view of a view model and binds the two (implemented by Framework/PageLocator.cs).
    /// </summary>
    public interface IPageLocator
    {
        /// <summary>
        /// Gets the page of the view model, initialised with the arguments.
        /// </summary>
        Page ResolvePage(IViewModel viewModel, params object[] args);

        /// <summary>
        /// Gets the page of a new view model of the type, initialised with the arguments.
        /// </summary>
        Page ResolvePage(Type viewModelType, params object[] args);
    }

    /// <summary>
    /// A view model that PageLocator binds to its view (BaseViewModel implements it).
    /// </summary>
    public interface IViewModel
    {
        /// <summary>
        /// Loads the view model with the navigation arguments, once it is bound.
        /// </summary>
        void Init(params object[] args);
    }
}
