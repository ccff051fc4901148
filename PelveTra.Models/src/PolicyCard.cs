/*
 * Holds the display state of one policy card: two header and value pairs, next payment details,
 * inactive and reinstatement messages, document and feature badges and returned payments.
 * Properties with backing fields raise change notifications through the base model; plain
 * auto-properties raise none, so changing them after binding does not refresh a bound view.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelveTra.Models;

public class PolicyCard : BaseModel
{
    public string? ProductClass { get; set; }

    /// <summary>
    /// Same mapping as the activation card: lifescope, ignoring case and spaces, becomes Indexed
    /// Universal Life; any other value, empty included, is returned as is.
    /// </summary>
    public string? ProductClassName => this.ProductClass != null &&
            this.ProductClass.Trim().ToLower() == "lifescope" ? "Indexed Universal Life" : this.ProductClass;

    public string? PolicyNumber { get; set; }

    public string? ValueHeader1 { get; set; }

    public string? Value1 { get; set; }

    public string? ValueHeader2 { get; set; }

    public string? Value2 { get; set; }

    public bool IsValue2Visible { get; set; }

    public bool IsAnnuity { get; set; }

    /// <summary>
    /// Holds DateTime.MinValue until assigned, since DateTime is a value type.
    /// </summary>
    public DateTime PaymentDate { get; set; }

    public string? NextPaymentDue { get; set; }

    public string? NextPaymentDueDate { get; set; }

    public string? NextPaymentDueText { get; set; }

    public bool IsPaymentDueLayoutVisible { get; set; }

    public bool IsPolicyFullyPaid { get; set; }

    /// <summary>
    /// Raises a change notification so a bound view picks up a newly assigned color.
    /// </summary>
    private Color? cardColor;
    public Color? CardColor
    {
        get => cardColor;
        set
        {
            cardColor = value;
            OnPropertyChanged(nameof(CardColor));
        }
    }

    public Color? NextPaymentDueColor { get; set; }
    public bool IsInactivePolicy { get; set; }

    public bool IsContactInfoVisible { get; set; }
    private FormattedString? inactiveMessage;
    public FormattedString? InactiveMessage
    {
        get => inactiveMessage;
        set
        {
            inactiveMessage = value;
            OnPropertyChanged(nameof(InactiveMessage));
        }
    }

    public bool IsWithinReinstatementPeriod { get; set; }

    private bool isPaymentProcessing;
    public bool IsPaymentProcessing
    {
        get => isPaymentProcessing;
        set
        {
            isPaymentProcessing = value;
            OnPropertyChanged(nameof(IsPaymentProcessing));
        }
    }

    private bool isNewFeatureAvailable;
    public bool IsNewFeatureAvailable
    {
        get => isNewFeatureAvailable; set
        {
            isNewFeatureAvailable = value;
            OnPropertyChanged(nameof(IsNewFeatureAvailable));
        }
    }

    private bool hasNewDocument;
    public bool HasNewDocument
    {
        get => hasNewDocument;
        set
        {
            hasNewDocument = value;
            OnPropertyChanged(nameof(HasNewDocument));
        }
    }

    private int newDocumentCount;
    public int NewDocumentCount
    {
        get => newDocumentCount;
        set
        {
            newDocumentCount = value;
            OnPropertyChanged(nameof(NewDocumentCount));
        }
    }

    /// <summary>
    /// Builds a spoken link label from the display name and policy number, and is empty if either
    /// is null or empty. It is computed on each read and raises no notification, so a bound view
    /// shows new values only when it rereads the property.
    /// </summary>
    public string AccessibilityProductName => string.IsNullOrEmpty(ProductClassName) || string.IsNullOrEmpty(PolicyNumber) ? string.Empty : $"{ProductClassName} with policy nuymber {PolicyNumber} link, double tap to view summary.";

    public string? AccessibilityValueHeader1 { get; set; }

    public string? AccessibilityValueHeader2 { get; set; }

    private string? returnedPaymentType;
    public string? ReturnedPaymentType
    {
        get => returnedPaymentType;
        set
        {
            returnedPaymentType = value;
            OnPropertyChanged(nameof(ReturnedPaymentType));
        }
    }

    private bool hasReturnedPayment;
    public bool HasReturnedPayment
    {
        get => hasReturnedPayment;
        set
        {
            hasReturnedPayment = value;
            OnPropertyChanged(nameof(HasReturnedPayment));
        }
    }
}
