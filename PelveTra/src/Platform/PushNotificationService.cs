/*
 * Declares PushNotificationService, a class with no members, so it holds no state.
 */
using Android.App;

namespace PelveTra.Platform
{
    public class PushNotificationService
    {
    }
}
