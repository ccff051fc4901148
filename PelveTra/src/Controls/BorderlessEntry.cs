using CommunityToolkit.Maui.Core.Platform;
using PelveTra.Models;

namespace PelveTra.Controls
{
    /// <summary>
    /// An Entry that re-raises focus, text and completion through its own events, raised by calling
    /// the Notify methods.
    /// </summary>
    public class BorderlessEntry : Entry
    {
        /// <summary>
        /// Defaults to None. Nothing in this class reads this value.
        /// </summary>
        public static readonly BindableProperty AutofillTypeProperty = BindableProperty.Create(
            "AutofillType", typeof(AutofillContentType), typeof(BorderlessEntry), AutofillContentType.None);

        public AutofillContentType AutofillType
        {
            get { return (AutofillContentType)GetValue(AutofillTypeProperty); }
            set { SetValue(AutofillTypeProperty, value); }
        }

#if !ANDROID
        /// <summary>
        /// Off Android no native handler reports text, focus and completion through the Notify
        /// methods, so the entry's own events do.
        /// </summary>
        public BorderlessEntry()
        {
            TextChanged += (s, e) => NotifyEntryTextChanged(e);
            Focused += (s, e) => NotifyEntryFocused(e);
            Unfocused += (s, e) => NotifyEntryUnfocused(e);
            Completed += (s, e) => NotifyEntryCompleted();
        }
#endif

        public event EventHandler<TextChangedEventArgs> EntryTextChanged;
        public void NotifyEntryTextChanged(TextChangedEventArgs e)
        {
            EntryTextChanged?.Invoke(this, e);
        }

        public event EventHandler<FocusEventArgs> EntryFocused;
        public void NotifyEntryFocused(FocusEventArgs e)
        {
            EntryFocused?.Invoke(this, e);
        }

        public event EventHandler<FocusEventArgs> EntryUnfocused;
        public void NotifyEntryUnfocused(FocusEventArgs e)
        {
            EntryUnfocused?.Invoke(this, e);
        }

        public event EventHandler EntryCompleted;
        /// <summary>
        /// The keyboard hide is not awaited, so EntryCompleted may fire before the keyboard has
        /// closed. Handlers receive null event args.
        /// </summary>
        public void NotifyEntryCompleted()
        {
            this.HideKeyboardAsync(CancellationToken.None);
            this.EntryCompleted?.Invoke(this, null);
        }
    }
}
