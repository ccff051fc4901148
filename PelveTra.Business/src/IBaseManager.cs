namespace PelveTra.Business
{
    /// <summary>
    /// Common contract of every manager; the managers' own interfaces extend it.
    /// </summary>
    public interface IBaseManager
    {
    }
}
