using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Resolves the services that MauiProgram registers (Framework/DependencyHelper.cs) from the
    /// built app's container, which the platform hands over as IPlatformApplication.Current.
    /// </summary>
    public class DependencyProvider
    {
        #region Singleton

        private static DependencyProvider instance;

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static DependencyProvider Instance => instance ??= new DependencyProvider();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a container to resolve from instead of the running app's; used where no
        /// platform application runs (tests).
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }

        private IServiceProvider Services => ServiceProvider ?? IPlatformApplication.Current?.Services;

        #endregion

        #region Methods

        /// <summary>
        /// Gets the registered instance of <typeparamref name="T"/>; default when nothing is
        /// registered for it or no app is running yet.
        /// </summary>
        public T GetInstance<T>()
        {
            var services = Services;
            return services is null ? default : services.GetService<T>();
        }

        #endregion
    }
}
