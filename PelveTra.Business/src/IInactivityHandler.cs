namespace PelveTra.Business
{
    /// <summary>
    /// Marks the handler of user inactivity; the app registers AuthenticationManager under it.
    /// </summary>
    public interface IInactivityHandler
    {
    }
}
