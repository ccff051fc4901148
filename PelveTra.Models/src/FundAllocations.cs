using Microsoft.Maui.Graphics;

namespace PelveTra.Models;

/// <summary>
/// One fund card of the allocations tab.
/// </summary>
public class FundAllocationInfo
{
    public int FundNumber { get; set; }

    public string? FundName { get; set; }

    public string? FundDescription { get; set; }

    public string? FundIndicator { get; set; }

    public string? FundValue { get; set; }

    /// <summary>
    /// Current allocation in percent, as text.
    /// </summary>
    public string? FundAllocation { get; set; }

    /// <summary>
    /// Future (requested) allocation in percent, as text.
    /// </summary>
    public string? RequestedAllocation { get; set; }

    public List<AdditionalFundInfo>? AdditionalFundDetails { get; set; }

    public bool IsBasicStrategyDescVisible { get; set; }

    public bool IsFundInfoDetailsVisible { get; set; }

    public string? AccessbilityFundStack { get; set; }

    public string? ExpandCollapseImageSource { get; set; }

    public Color? IdentifierColor { get; set; }

    public Color? FundInfoSummaryColor { get; set; }

    public Color? SeperatorColor { get; set; }
}

/// <summary>
/// One title/value row under a fund card.
/// </summary>
public class AdditionalFundInfo
{
    public AdditionalFundInfo(string title, string value, bool isAllocationDetail)
    {
        this.Title = title;
        this.Value = value;
        this.IsAllocationDetail = isAllocationDetail;
    }

    public string Title { get; set; }

    public string Value { get; set; }

    /// <summary>
    /// True for the value and allocation rows, false for the performance trigger rate.
    /// </summary>
    public bool IsAllocationDetail { get; set; }

    /// <summary>
    /// Set on the row(s) of the last line.
    /// </summary>
    public bool IsLastRow { get; set; }
}

/// <summary>
/// Editable allocation of one fund (strategy) when changing allocations: the entry and the slider
/// each have a value, kept in step by the item template.
/// </summary>
public class FundAllocationItem : BaseModel
{
    private int strategyValue;
    private int sliderStrategyValue;
    private int currentValue;
    private bool isSuppressedFund;

    public string? FundNumber { get; set; }

    public string? StrategyName { get; set; }

    /// <summary>
    /// Allocation the fund has now, in percent (the slider's threshold mark).
    /// </summary>
    public int CurrentValue
    {
        get => this.currentValue;
        set
        {
            this.currentValue = value;
            OnPropertyChanged(nameof(this.CurrentValue));
            OnPropertyChanged(nameof(this.HasThreshold));
        }
    }

    /// <summary>
    /// The slider marks the current allocation when there is one.
    /// </summary>
    public bool HasThreshold => this.CurrentValue > 0;

    /// <summary>
    /// Allocation typed by the customer, in percent.
    /// </summary>
    public int StrategyValue
    {
        get => this.strategyValue;
        set
        {
            this.strategyValue = value;
            OnPropertyChanged(nameof(this.StrategyValue));
        }
    }

    /// <summary>
    /// Allocation set with the slider, in percent.
    /// </summary>
    public int SliderStrategyValue
    {
        get => this.sliderStrategyValue;
        set
        {
            this.sliderStrategyValue = value;
            OnPropertyChanged(nameof(this.SliderStrategyValue));
        }
    }

    public bool IsSuppressedFund
    {
        get => this.isSuppressedFund;
        set
        {
            this.isSuppressedFund = value;
            OnPropertyChanged(nameof(this.IsSuppressedFund));
        }
    }

    public bool IsSuppressedFundWithExistingAllocation { get; set; }
}

/// <summary>
/// Editable share of one beneficiary when changing beneficiaries: the entry and the slider each
/// have a value, kept in step by the item template.
/// </summary>
public class BeneficiaryAllocationItem : BaseModel
{
    private int allocationValue;
    private int sliderAllocationValue;

    public string? BeneficiaryName { get; set; }

    /// <summary>
    /// Share the beneficiary has now, in percent.
    /// </summary>
    public int CurrentValue { get; set; }

    /// <summary>
    /// Share typed by the customer, in percent.
    /// </summary>
    public int AllocationValue
    {
        get => this.allocationValue;
        set
        {
            this.allocationValue = value;
            OnPropertyChanged(nameof(this.AllocationValue));
        }
    }

    /// <summary>
    /// Share set with the slider, in percent.
    /// </summary>
    public int SliderAllocationValue
    {
        get => this.sliderAllocationValue;
        set
        {
            this.sliderAllocationValue = value;
            OnPropertyChanged(nameof(this.SliderAllocationValue));
        }
    }
}
