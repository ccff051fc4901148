using PelveTra.Utilities;

namespace PelveTra.Utilities
{
    /// <summary>
    /// The app's permission service. It is registered at start (DependencyHelper.RegisterUtilities);
    /// no screen or manager calls a member of it.
    /// </summary>
    public interface IAppPermissionService
    {
    }
}

namespace PelveTra.Framework
{
    /// <summary>
    /// App permission service; declares no members, as nothing calls one.
    /// </summary>
    public class AppPermissionService : IAppPermissionService
    {
    }
}
