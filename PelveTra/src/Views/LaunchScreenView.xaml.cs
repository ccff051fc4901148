using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelveTra.Views;

//==========================================
/// <summary>
/// 시작화면 (로딩화면)
/// </summary>
public partial class LaunchScreenView : BaseView
{
    //------------------------------
    /// <summary>
    ///  초기화
    /// </summary>
    public LaunchScreenView()
	{
		// Builds the green background and loading animation declared in the XAML.
		InitializeComponent();
	}
}
