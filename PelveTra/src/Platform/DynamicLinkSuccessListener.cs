/*
 * Declares DynamicLinkSuccessListener, a class with no members or state of its own.
 */
using Java.Lang;
using PelveTra.Resx;
using PelveTra.Utilities;

namespace PelveTra.Platform
{
    public class DynamicLinkSuccessListener
    {
    }
}
