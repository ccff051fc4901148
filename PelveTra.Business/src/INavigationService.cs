using Microsoft.Maui.Controls;
using PelveTra.Models;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Navigates between the screens (implemented by Framework/NavigationService.cs).
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Gets or sets whether a navigation is running.
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Gets or sets the screen shown.
        /// </summary>
        PageName CurrentPage { get; set; }

        /// <summary>
        /// Gets the navigation of the root page.
        /// </summary>
        INavigation Navigation { get; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        IAppLogService Logger { get; }

        /// <summary>
        /// Shows the screen, passing the arguments to its view model.
        /// </summary>
        Task NavigateTo(PageName page, params object[] args);

        /// <summary>
        /// Goes back one screen.
        /// </summary>
        Task<Page> NavigateBack();

        /// <summary>
        /// Goes back to the first screen.
        /// </summary>
        Task NavigateBackToRootView();

        /// <summary>
        /// Makes the screen shown the root.
        /// </summary>
        void ResetRootView();
    }
}
