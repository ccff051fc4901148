#if ANDROID
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using PelveTra.Controls;
using PelveTra.Utilities;

namespace PelveTra.Handlers
{
    public class BorderlessEntryHandler : EntryHandler
    {
        /// <summary>
        /// Starts from ViewMapper rather than EntryHandler.Mapper, so only the keys listed here are
        /// mapped for this control.
        /// </summary>
        public static IPropertyMapper<BorderlessEntry, BorderlessEntryHandler> PropertyMapper = new PropertyMapper<BorderlessEntry, BorderlessEntryHandler>(ViewMapper)
        {
            [nameof(BorderlessEntry.Text)] = MapText,
            [nameof(BorderlessEntry.TextColor)] = MapTextColor,
            [nameof(BorderlessEntry.Placeholder)] = MapPlaceholder,
            [nameof(BorderlessEntry.PlaceholderColor)] = MapPlaceholderColor,
            [nameof(BorderlessEntry.MaxLength)] = MapMaxLength,
            [nameof(BorderlessEntry.IsPassword)] = MapIsPassword,
            [nameof(BorderlessEntry.IsReadOnly)] = MapIsReadOnly,
            [nameof(BorderlessEntry.Keyboard)] = MapKeyboard,
            [nameof(BorderlessEntry.ReturnType)] = MapReturnType,
            [nameof(BorderlessEntry.FontFamily)] = MapFontFamily,
            [nameof(BorderlessEntry.FontSize)] = MapFontSize,
            [nameof(BorderlessEntry.AutofillType)] = MapAutofillType,
        };

        /// <summary>
        /// Constructor for entry handler
        /// </summary>
        public BorderlessEntryHandler() : base(PropertyMapper)
        {

        }

        /// <summary>
        /// create entry control
        /// </summary>
        /// <returns></returns>
        protected override AppCompatEditText CreatePlatformView()
        {
            AppCompatEditText entry = new AppCompatEditText(Context);
            
            // Removing padding and the background drops the platform underline and inset, which
            // gives the borderless look.
            entry.SetPadding(0, 0, 0, 0);
            entry.SetBackgroundColor(Microsoft.Maui.Graphics.Colors.Transparent.ToPlatform());
            entry.Background = null;
            // Disabling long-click removes the text selection and copy-paste menu.
            entry.LongClickable = false;
            entry.EmojiCompatEnabled = false;

            return entry;
        }

        /// <summary>
        /// Connect to handler
        /// </summary>
        /// <param name="platformView"></param>
        protected override void ConnectHandler(AppCompatEditText platformView)
        {
            // Every handler attached here must be detached in DisconnectHandler, or the view keeps
            // the handler alive.
            platformView.TextChanged += OnTextChanged;
            platformView.FocusChange += OnFocusChanged;
            platformView.EditorAction += OnEditCompleted;
        }

        /// <summary>
        /// Disconnect to handler
        /// </summary>
        /// <param name="platformView"></param>
        protected override void DisconnectHandler(AppCompatEditText platformView)
        {
            platformView.TextChanged -= OnTextChanged;
            platformView.FocusChange -= OnFocusChanged;
            platformView.EditorAction -= OnEditCompleted;

            // The native view is disposed here, so it cannot be reused after disconnection.
            platformView.Dispose();
        }

        /// <summary>
        /// Control When text Changed
        /// </summary>
        void OnTextChanged(object? sender, TextChangedEventArgs e)
        {
            if (VirtualView is BorderlessEntry borderlessEntry)
            {
                if (sender is AppCompatEditText platformView)
                {
                    // Skips the notification when both old and new text are blank, so clearing
                    // whitespace does not raise an event.
                    if (!string.IsNullOrWhiteSpace(borderlessEntry.Text) || !string.IsNullOrWhiteSpace(platformView.Text))
                    {
                        borderlessEntry.NotifyEntryTextChanged(new Microsoft.Maui.Controls.TextChangedEventArgs(borderlessEntry.Text, platformView.Text));
                    }
                }
            }
        }
        /// <summary>
        /// Control when focus changed
        /// </summary>
        void OnFocusChanged(object? sender, global::Android.Views.View.FocusChangeEventArgs e)
        {
            if (VirtualView is BorderlessEntry borderlessEntry)
            {
                if (e.HasFocus)
                {
                    borderlessEntry.NotifyEntryFocused(new Microsoft.Maui.Controls.FocusEventArgs(borderlessEntry, true));
                }
                else
                {
                    borderlessEntry.NotifyEntryUnfocused(new Microsoft.Maui.Controls.FocusEventArgs(borderlessEntry, false));
                }
            }
        }

        /// <summary>
        /// Control when edit is completed
        /// </summary>
        void OnEditCompleted(object? sender, Android.Widget.TextView.EditorActionEventArgs e)
        {
            if (VirtualView is BorderlessEntry borderlessEntry)
            {
                // With ReturnType.Next, focus is kept so it can move on; any other return type
                // dismisses it.
                if (borderlessEntry.ReturnType != ReturnType.Next)
                {
                    borderlessEntry.Unfocus();
                }
                borderlessEntry.NotifyEntryCompleted();
            }
        }

        /// <summary>
        /// To adjust font in control
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="entry"></param>
        public static void MapFontFamily(BorderlessEntryHandler handler, BorderlessEntry entry)
        {
            // The font name is resolved to an asset file path; CreateFromAsset throws if that
            // asset is missing.
            string fontFamily = Helpers.GetFontName(entry.FontFamily, true);
            handler.PlatformView.Typeface = Typeface.CreateFromAsset(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Assets, fontFamily);
        }

        /// <summary>
        /// To adjust font Size in control
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="entry"></param>
        public static void MapFontSize(BorderlessEntryHandler handler, BorderlessEntry entry)
        {
            // TextSize is interpreted in scaled pixels, matching how MAUI sizes fonts.
            handler.PlatformView.TextSize = (float)entry.FontSize;
        }

        /// <summary>
        /// To adjust AutofillType in control
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="entry"></param>
        public static void MapAutofillType(BorderlessEntryHandler handler, BorderlessEntry entry)
        {
        }
    }
}
#else
using Microsoft.Maui.Handlers;

namespace PelveTra.Handlers
{
    /// <summary>
    /// Off Android the borderless look needs no native view of its own: the platform's entry
    /// handler draws it, and BorderlessEntry raises its events from the entry's own.
    /// </summary>
    public class BorderlessEntryHandler : EntryHandler
    {
    }
}
#endif
