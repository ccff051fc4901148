/*
 * Holds display data for a policy activation card, including status images and formatted payment
 * text.
 */
using Microsoft.Maui.Controls;

namespace PelveTra.Models;

public class PolicyActivationCard
{
    public string? ProductClass { get; set; }

    /// <summary>
    /// A class of lifescope, in any case and with surrounding spaces, shows as Indexed Universal
    /// Life; null, empty and other values pass through.
    /// </summary>
    public string? ProductClassName => !string.IsNullOrEmpty(this.ProductClass) && this.ProductClass.Trim().ToLower() == "lifescope" ? "Indexed Universal Life" : this.ProductClass;

    public string? PolicyNumber { get; set; }

    public string? PolicyActivationNote { get; set; }
    
    public string? PaymentReceivedStatusImage { get; set; }
    
    public string? ReceivedPolicyStatusImage { get; set; }

    public FormattedString? PaymentReceivedStatusText { get; set; }

    public string? ActivateText { get; set; }
}
