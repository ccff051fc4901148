using PelveTra.Utilities;

namespace PelveTra.Utilities
{
    /// <summary>
    /// The app's timer service. It is registered at start (DependencyHelper.RegisterUtilities);
    /// no screen or manager calls a member of it.
    /// </summary>
    public interface IAppTimerService
    {
    }
}

namespace PelveTra.Framework
{
    /// <summary>
    /// App timer service; declares no members, as nothing calls one.
    /// </summary>
    public class AppTimerService : IAppTimerService
    {
    }
}
