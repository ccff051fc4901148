using CommunityToolkit.Maui;
using Microsoft.Extensions.Logging;
using PelveTra.Controls;
using PelveTra.Framework;
using PelveTra.Handlers;
using SkiaSharp.Views.Maui.Controls.Hosting;
#if ANDROID
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
#endif

namespace PelveTra;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
        MauiAppBuilder builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseSkiaSharp()
            .RegisterDependencies()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OSRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OSSemibold");
                fonts.AddFont("OpenSans-Italic.ttf", "OSItalic");
            })
            .ConfigureMauiHandlers(handlers =>
            {
                handlers.AddHandler(typeof(BorderlessEntry), typeof(BorderlessEntryHandler)); 
            });
        CustomWebViewHandler.InitializeCustomWebView();
#if ANDROID
        Microsoft.Maui.Handlers.ScrollViewHandler.Mapper.AppendToMapping("ScrollView", (handler, view) =>
        {
            if (view is Microsoft.Maui.Controls.ScrollView scrollView)
            {
                scrollView.HorizontalScrollBarVisibility =
                scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            }
        });
        Microsoft.Maui.Handlers.EditorHandler.Mapper.AppendToMapping("AppCompatEditText", (handler, view) =>
        {
            handler.PlatformView.Background = null;
            handler.PlatformView.LongClickable = false;
        });
        Microsoft.Maui.Handlers.PickerHandler.Mapper.AppendToMapping("Picker", (handler, view) =>
        {
            handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
        });
#endif
		return builder.Build();
	}
}
