/*
 * Switch that shifts its right edge on Android depending on whether it is on, reapplied at
 * construction and whenever IsToggled changes.
 */
using PelveTra.Models;
using System.Numerics;

namespace PelveTra.Controls;

public class CustomSwitch : Switch
{
    public CustomSwitch()
    {
        AdjustAlignment();
    }

    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(IsToggled))
        {
            AdjustAlignment();
        }
    }

    private void AdjustAlignment()
    {
        if (Device.RuntimePlatform == "Android")
        {
            // Off gets a -7 right margin, letting the control reach 7 units past its slot; on
            // restores zero.
            Margin = IsToggled ? new Thickness(0) : new Thickness(0, 0, -7, 0);
        }
    }
}
