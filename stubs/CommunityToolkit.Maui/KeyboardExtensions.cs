// Stand-in for CommunityToolkit.Maui.Core (not served here): the soft-keyboard call that the app makes.
namespace CommunityToolkit.Maui.Core.Platform
{
    /// <summary>
    /// Soft-keyboard helpers for text inputs.
    /// </summary>
    public static class KeyboardExtensions
    {
        /// <summary>
        /// Hides the soft keyboard of a text input. Off a phone there is no soft keyboard; the
        /// keyboard goes with the input's focus, so the input is unfocused. Returns whether it had
        /// the focus.
        /// </summary>
        public static Task<bool> HideKeyboardAsync(this ITextInput textInput, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (textInput is VisualElement element && element.IsFocused)
            {
                element.Unfocus();
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }
    }
}
